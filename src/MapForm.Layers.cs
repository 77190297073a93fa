/*
 * Builds and removes the map viewer's layers and holds small text-formatting helpers and command
 * handlers for the form. SetLayersActive(true) loads an optional per-user layer file from the
 * application data folder. It then loads each file in LayerFiles, chosen by extension (styled
 * shape layers, TIFF images or SQLite pixel stores), and draws the frame. SetLayersActive(false)
 * deletes the tracked vector layers, the file layers named in LayerNames and the user layer, then
 * refreshes the viewer. Each Create method builds one empty vector layer in the viewer's
 * coordinate system and DefaultExtent and stores it in a form field. SetLayersActive(false)
 * deletes a layer only when that field is non-null, then nulls the field.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using TatukGIS.NDK;

public sealed partial class MapForm : Form {
/// <summary>
/// Every RunAction ignores its index argument and passes CurrentView with a fixed command text.
/// </summary>
public void RunAction01(int index) {
// The 22 handlers below differ only in the number passed to CallerCheck.az; the second argument to
// HandleCommand is always empty.
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695260));}
public void RunAction02(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695266));}
public void RunAction03(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695280));}
public void RunAction04(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695174));}
public void RunAction05(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695188));}
public void RunAction06(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695194));}
public void RunAction07(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695211));}
public void RunAction08(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695224));}
public void RunAction09(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695113));}
public void RunAction10(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695134));}
public void RunAction11(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695151));}
public void RunAction12(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695164));}
public void RunAction13(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695053));}
public void RunAction14(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695058));}
public void RunAction15(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695075));}
public void RunAction16(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968695088));}
public void RunAction17(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968693345));}
public void RunAction18(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968693373));}
public void RunAction19(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968693286));}
public void RunAction20(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968693256));}
public void RunAction21(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968693707));}
public void RunAction22(int index) {
HandleCommand(CurrentView,string.Empty,CallerCheck.az(968693309));}
/// <summary>
/// double.ToString() with no format uses the current culture, so the decimal separator and digits
/// can differ between machines.
/// </summary>
private string FormatValue(double value) {
return value.ToString();}
/// <summary>
/// Pads short results by prepending fixed text: a value of 5 gives "5" (one character) and gets the
/// second prefix, 12 gives "12" and gets the first, and 123 is returned unchanged.
/// </summary>
private string FormatPaddedValue(double value) {
string text=value.ToString();
// The two-character test runs before the one-character test, so the second test sees the text
// after any first prefix was added.
if(text.Length ==2){
text=CallerCheck.az(968689865)+text;}
if(text.Length ==1){
text=CallerCheck.az(968696307)+text;}
return text;}
/// <summary>
/// Removes two fixed values from the culture-formatted number, then appends fixed text when the
/// rest is four or three characters long; other lengths are returned as they are.
/// </summary>
private string FormatCompactValue(double value) {
string text=value.ToString();
text=text.Replace(CallerCheck.az(968691532),string.Empty);
text=text.Replace(CallerCheck.az(968695783),string.Empty);
if(text.Length ==4){
text+=CallerCheck.az(968689865);}
if(text.Length ==3){
text+=CallerCheck.az(968696307);}
return text;}
private void OnCheckChanged(object sender,System.EventArgs e) {
// The setting is written to the INI file before the in-memory flag changes, so a write failure
// leaves PositionLocked unchanged.
WriteIniValue(CallerCheck.az(968695681),CallerCheck.az(968695732),LockMenuItem.Checked.ToString(),IniPath);
PositionLocked=LockMenuItem.Checked;}
/// <summary>
/// Adding layers depends on LayerFiles, UserLayerName and the home position; removing them depends
/// on which layer fields are still non-null.
/// </summary>
private void SetLayersActive(bool active) {
// RebuildingLayers stays true only while the layers load and the frame is drawn, then is cleared again
// before the zoom and view are set.
if(active){
RebuildingLayers=true;
LoadUserLayer(UserLayerName);
// The name actually loaded is kept so teardown also passes it to RemoveUserLayer, even if
// UserLayerName has changed since.
LoadedUserLayerName=UserLayerName;
// LoadLayerFiles refills LayerNames, and the teardown branch later hands that same list to
// RemoveLayers.
this.LoadLayerFiles(LayerFiles);
this.DrawFrame(HomeLatitude,HomeLongitude,Heading,false,true);
// The rotation and pitch label are set only when the map is track up.
if(!NorthUp){this.RotateView(HomeLatitude,HomeLongitude,Heading,true);
PitchLabel.Text=CallerCheck.az(968692435);}
RebuildingLayers=false;
SetZoomLevel(DisplayMode);
SetActiveView(CallerCheck.az(968690489));}
else{
// Each block deletes the layer under the name it was created with, then nulls the field so a
// second teardown skips it.
if(OverlayLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968696478));
OverlayLayer=null;
}
if(BaseLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968696493));
BaseLayer=null;
}
if(GridLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968696496));
GridLayer=null;
}
if(ContoursLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968696390));
ContoursLayer=null;
}
// LabelLayer and RouteLayer are deleted by their current Name property rather than by a fixed
// name.
if(LabelLayer !=null){
((TGIS_Viewer)MapViewer).Delete(LabelLayer.Name);
LabelLayer=null;
}
if(RouteLayer !=null){
((TGIS_Viewer)MapViewer).Delete(RouteLayer.Name);
RouteLayer=null;
}
if(ParcelLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968691390));
ParcelLayer=null;
}
if(BuildingsLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968696436));
BuildingsLayer=null;
}
if(MarkerLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968696442));
MarkerLayer=null;
}
if(PointsLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968691264));
PointsLayer=null;
}
if(BoundaryLayer !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968691274));
BoundaryLayer=null;
}
if(GridLayer2 !=null){
((TGIS_Viewer)MapViewer).Delete(CallerCheck.az(968692466));
GridLayer2=null;
}
// LayerNames is not cleared here; only the next LoadLayerFiles resets it, so repeated teardowns
// try the same names again.
this.RemoveLayers(LayerNames);
// Both calls pass the name check on their own, and each one that passes removes the item at index
// 1 of the viewer's list again.
RemoveUserLayer(UserLayerName);
RemoveUserLayer(LoadedUserLayerName);
RefreshViewer();}
// LayersOn follows the requested state in both branches.
LayersOn=active;}
/// <summary>
/// Loads nothing and reports no error when the name equals the fixed value or the file is absent.
/// </summary>
private void LoadUserLayer(string name) {
// The path is the roaming application data folder, then fixed text, the layer name, then more
// fixed text.
string path=System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)+CallerCheck.az(968691459)+name+CallerCheck.az(968696331);
// RemoveUserLayer skips the same fixed name, so loading and removal are switched off together.
if(name != CallerCheck.az(968691580)&& System.IO.File.Exists(path)){
LoadLayerFromFile(name,path);}}
/// <summary>
/// Only the three recognised extension groups add a layer to the viewer; every file's base name is
/// still recorded in LayerNames.
/// </summary>
private void LoadLayerFiles(ArrayList files) {
// Cleared first so LayerNames reflects only the current list of files.
LayerNames.Clear();
string extension,layerName;
string fullPath=string.Empty;
extension=string.Empty;
layerName=string.Empty;
// index counts every entry, not only shape files, so the INI section number is the file's position
// in the list: a shape file at the third position reads the section ending in "2".
int index=0;
foreach(object file in files){
// GetFullPath resolves a relative entry against the process's current directory.
fullPath=System.IO.Path.GetFullPath(file.ToString());
extension=System.IO.Path.GetExtension(file.ToString());
layerName=System.IO.Path.GetFileNameWithoutExtension(file.ToString());
if(string.Compare(extension,CallerCheck.az(968687807),StringComparison.OrdinalIgnoreCase)==0){
Color lineColor=Color.White;
Color areaColor=Color.White;
int width=1;
int transparency=100;
bool noFill=false;
bool noOutline=false;
// Each key is read twice, once to test for null and once to parse. A missing key keeps the
// default: white line and area, width 1, transparency 100, fill and outline shown. int.Parse and
// bool.Parse throw on malformed text, and nothing in this loop catches that.
if(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968689783),IniPath) !=null){
// Color.FromArgb(int) reads the number as packed ARGB, so -1 (0xFFFFFFFF) is opaque white and
// -16777216 (0xFF000000) is opaque black.
lineColor=Color.FromArgb(int.Parse(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968689783),IniPath)));}
if(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968689671),IniPath) !=null){
areaColor=Color.FromArgb(int.Parse(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968689671),IniPath)));}
if(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968689738),IniPath) !=null){
width=int.Parse(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968689738),IniPath));}
if(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968689754),IniPath) !=null){
transparency=int.Parse(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968689754),IniPath));}
if(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968690152),IniPath) !=null){
noFill=bool.Parse(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968690152),IniPath));}
if(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968690175),IniPath) !=null){
noOutline=bool.Parse(ReadIniValue(CallerCheck.az(968689734)+index.ToString(),CallerCheck.az(968690175),IniPath));}
this.AddShapeLayer(layerName,fullPath,lineColor,areaColor,width,transparency,noFill,noOutline);}
else if(string.Compare(extension,CallerCheck.az(968696350),StringComparison.OrdinalIgnoreCase)==0 ||string.Compare(extension,CallerCheck.az(968696355),StringComparison.OrdinalIgnoreCase)==0){
AddTiffLayer(layerName,fullPath);}
else if(string.Compare(extension,CallerCheck.az(968696375),StringComparison.OrdinalIgnoreCase)==0){
AddSqliteTileLayer(layerName,fullPath);}LayerNames.Add(layerName);
index++;}}
private void RemoveLayers(ArrayList names) {
foreach(object name in names){
// Errors are swallowed because LayerNames can hold names that were never added to the viewer.
try{((TGIS_Viewer)MapViewer).Delete(name.ToString());}
catch {}}}
/// <summary>
/// Removes by position, not by name: the entry at index 1 of the viewer's item list is deleted,
/// whatever layer it is. The error is ignored when the list has no such entry.
/// </summary>
private void RemoveUserLayer(string name) {
if(name != CallerCheck.az(968691580)){
try{((TGIS_List)((TGIS_Viewer)MapViewer).Items).Delete(1);}
catch {}}}
/// <summary>
/// The layer takes the viewer's current coordinate system and extent before it is added.
/// </summary>
private void AddTiffLayer(string name,string path) {
TGIS_LayerTIFF layer=new TGIS_LayerTIFF();
layer.Path=path;
layer.Name=name;
// Raster layers here use cached painting, while the vector layers in this file set CachedPaint to
// false.
layer.CachedPaint=true;
layer.CS=((TGIS_Viewer)MapViewer).CS;
layer.Extent=((TGIS_Viewer)MapViewer).Extent;
((TGIS_Viewer)MapViewer).Add(layer);}
private void AddSqliteTileLayer(string name,string path) {
TGIS_LayerPixelStoreSqlite2 layer=new TGIS_LayerPixelStoreSqlite2();
layer.Path=path;
layer.Name=name;
layer.CachedPaint=true;
// Incremental painting is also turned off for the SQLite tile layer.
layer.IncrementalPaint=false;
layer.CS=((TGIS_Viewer)MapViewer).CS;
layer.Extent=((TGIS_Viewer)MapViewer).Extent;
((TGIS_Viewer)MapViewer).Add(layer);}
/// <summary>
/// Any failure while creating or adding the layer is swallowed, so an unreadable user file just
/// leaves the map without it.
/// </summary>
private void LoadLayerFromFile(string name,string path) {
try{
// GisCreateLayer returns null when it cannot make a layer for the path; that case is skipped
// without error.
TGIS_LayerAbstract layer=TGIS_Utils.GisCreateLayer(name,path);
if(layer !=null){
// ReadConfig runs before the overrides below, so the fixed name, paint mode, coordinate system and
// extent replace anything read from the configuration.
layer.ReadConfig();
layer.Name=CallerCheck.az(968696378);
layer.CachedPaint=false;
layer.CS=((TGIS_Viewer)MapViewer).CS;
layer.Extent=((TGIS_Viewer)MapViewer).Extent;
((TGIS_Viewer)MapViewer).Add(layer);}}
catch {}}
/// <summary>
/// Builds a shape-file layer styled from the INI values read in LoadLayerFiles.
/// </summary>
private void AddShapeLayer(string name,string path,Color lineColor,Color areaColor,int width,int transparency,bool noFill,bool noOutline) {
TGIS_LayerSHP layer=new TGIS_LayerSHP();
layer.Path=path;
layer.Name=name;
// Sizes are negated before they are stored: an INI width of 2 becomes -2 for both line width and
// area outline width. Every size set in this file is negated the same way.
layer.Params.Line.Width=width*-1;
layer.Params.Line.Color=lineColor;
layer.Params.Area.Color=areaColor;
layer.Params.Area.OutlineColor=lineColor;
layer.Params.Area.OutlineWidth=width*-1;
if(noFill){
layer.Params.Area.Pattern=TGIS_BrushStyle.Clear;
}
// noOutline clears both the line pattern and the area outline pattern, while noFill clears only
// the area fill.
if(noOutline){
layer.Params.Line.Pattern=TGIS_BrushStyle.Clear;
layer.Params.Area.OutlinePattern=TGIS_BrushStyle.Clear;
}
layer.CachedPaint=false;
layer.CS=((TGIS_Viewer)MapViewer).CS;
layer.Extent=((TGIS_Viewer)MapViewer).Extent;
// Transparency defaults to 100 when the INI has no value.
layer.Transparency=transparency;
((TGIS_Viewer)MapViewer).Add(layer);
layer.UseRTree=true;}
/// <summary>
/// Stored in RoadLayer; SetLayersActive(false) does not delete this layer.
/// </summary>
private void CreateBaseLayer() {
RoadLayer=new TGIS_LayerVector();
RoadLayer.Name=CallerCheck.az(968696777);
RoadLayer.CachedPaint=false;
RoadLayer.Extent=DefaultExtent;
RoadLayer.CS=((TGIS_Viewer)MapViewer).CS;
((TGIS_Viewer)MapViewer).Add(RoadLayer);}
/// <summary>
/// Creates OverlayLayer and a red point shape at the home position, kept in SelectedShape.
/// </summary>
private void CreateMarkerLayer() {
OverlayLayer=new TGIS_LayerVector();
OverlayLayer.Name=CallerCheck.az(968696478);
// The marker symbol is prepared from the file at AppDataFolder followed by ExportFolder.
OverlayLayer.Params.Marker.Symbol=TGIS_Utils.SymbolList.Prepare(AppDataFolder+ExportFolder);
// Math.PI/2 is a quarter turn; the selected shape below sets its own rotation back to 0.
OverlayLayer.Params.Marker.SymbolRotate=Math.PI/2;
OverlayLayer.Params.Marker.Size=PrimaryBorderWidth*-1;
OverlayLayer.CachedPaint=false;
OverlayLayer.CS=((TGIS_Viewer)MapViewer).CS;
OverlayLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(OverlayLayer);
// The layer is fetched back from the viewer by the name just assigned and used to create the
// shape.
TGIS_LayerVector layer=(TGIS_LayerVector)((TGIS_Viewer)MapViewer).Get(CallerCheck.az(968696478));
SelectedShape=layer.CreateShape(TGIS_ShapeType.Point);
SelectedShape.Params.Marker.SymbolRotate=0;
SelectedShape.Params.Marker.Color=Color.Red;
SelectedShape.Params.Marker.OutlineColor=SelectedShape.Params.Marker.Color;
// The point is added between Lock and Unlock so the geometry edit is completed as one change.
SelectedShape.Lock(TGIS_Lock.Extent);
SelectedShape.AddPart();
// ConvertToViewerPoint is given longitude first, then latitude, the reverse of the order used by
// DrawFrame and RotateView.
SelectedShape.AddPoint(ConvertToViewerPoint(HomeLongitude,HomeLatitude));
SelectedShape.Unlock();}
/// <summary>
/// Stored in BaseLayer and added without styling or fields.
/// </summary>
private void CreateOverlayLayer() {
BaseLayer=new TGIS_LayerVector();
BaseLayer.Name=CallerCheck.az(968696493);
BaseLayer.CachedPaint=false;
BaseLayer.CS=((TGIS_Viewer)MapViewer).CS;
BaseLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(BaseLayer);}
/// <summary>
/// Stored in GridLayer; a line layer with two 100-character string fields, colored from the error
/// colors, whose labels are centred and follow the line.
/// </summary>
private void CreateLabeledLineLayer() {
GridLayer=new TGIS_LayerVector();
GridLayer.Name=CallerCheck.az(968696496);
// The same two field names are added to ContoursLayer, and the first is added to every labelled
// layer below.
GridLayer.AddField(CallerCheck.az(968692513),TGIS_FieldType.String,100,0);
GridLayer.AddField(CallerCheck.az(968696797),TGIS_FieldType.String,100,0);
GridLayer.Params.Line.Color=ErrorForeColor;
GridLayer.Params.Line.Width=CautionBorderWidth*-1;
GridLayer.Params.Marker.Style=TGIS_MarkerStyle.Box;
GridLayer.Params.Marker.Color=ErrorBackColor;
GridLayer.Params.Marker.Size=StatusBorderWidth*-1;
// Duplicates is true only on this layer and ContoursLayer; the other labelled layers set it to
// false.
GridLayer.Params.Labels.Duplicates=true;
GridLayer.Params.Labels.FontColor=Color.White;
GridLayer.Params.Labels.Color=ErrorBackColor;
GridLayer.Params.Labels.Pattern=TGIS_BrushStyle.Solid;
GridLayer.Params.Labels.OutlineBackcolor=ErrorBackColor;
GridLayer.Params.Labels.OutlineStyle=TGIS_PenStyle.Solid;
GridLayer.Params.Labels.OutlineColor=ErrorBackColor;
GridLayer.Params.Labels.Position=TGIS_LabelPositions.MiddleCenter | TGIS_LabelPositions.Follow;
GridLayer.Params.Labels.Font=new Font(LabelFontFamily,StatusRadiusX);
GridLayer.Params.Labels.Allocator=false;
GridLayer.Params.Labels.SmartSize=0;
GridLayer.CachedPaint=false;
GridLayer.CS=((TGIS_Viewer)MapViewer).CS;
// Every labelled layer in this file routes label painting through the same OnPaintShapeLabel
// handler.
GridLayer.PaintShapeLabel += OnPaintShapeLabel;
GridLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(GridLayer);}
/// <summary>
/// Stored in ContoursLayer; it matches GridLayer field for field but takes the caution colors.
/// </summary>
private void CreateSecondaryLineLayer() {
ContoursLayer=new TGIS_LayerVector();
ContoursLayer.Name=CallerCheck.az(968696390);
ContoursLayer.AddField(CallerCheck.az(968692513),TGIS_FieldType.String,100,0);
ContoursLayer.AddField(CallerCheck.az(968696797),TGIS_FieldType.String,100,0);
ContoursLayer.Params.Line.Color=CautionForeColor;
ContoursLayer.Params.Line.Width=CautionBorderWidth*-1;
ContoursLayer.Params.Marker.Style=TGIS_MarkerStyle.Box;
ContoursLayer.Params.Marker.Color=CautionBackColor;
ContoursLayer.Params.Marker.Size=StatusBorderWidth*-1;
ContoursLayer.Params.Labels.Duplicates=true;
ContoursLayer.Params.Labels.FontColor=Color.White;
ContoursLayer.Params.Labels.Color=CautionBackColor;
ContoursLayer.Params.Labels.Pattern=TGIS_BrushStyle.Solid;
ContoursLayer.Params.Labels.OutlineBackcolor=CautionBackColor;
ContoursLayer.Params.Labels.OutlineStyle=TGIS_PenStyle.Solid;
ContoursLayer.Params.Labels.OutlineColor=CautionBackColor;
ContoursLayer.Params.Labels.Position=TGIS_LabelPositions.MiddleCenter | TGIS_LabelPositions.Follow;
ContoursLayer.Params.Labels.Font=new Font(LabelFontFamily,StatusRadiusX);
ContoursLayer.Params.Labels.Allocator=false;
ContoursLayer.Params.Labels.SmartSize=0;
ContoursLayer.CachedPaint=false;
ContoursLayer.CS=((TGIS_Viewer)MapViewer).CS;
ContoursLayer.PaintShapeLabel += OnPaintShapeLabel;
ContoursLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(ContoursLayer);}
/// <summary>
/// Stored in ParcelLayer; a line layer with one field, labels drawn below the shape, line width
/// taken from PrimaryPaddingX.
/// </summary>
private void CreateLineLabelLayer() {
ParcelLayer=new TGIS_LayerVector();
ParcelLayer.Name=CallerCheck.az(968691390);
ParcelLayer.AddField(CallerCheck.az(968692513),TGIS_FieldType.String,100,0);
ParcelLayer.Params.Line.Color=FillColor;
ParcelLayer.Params.Line.Width=PrimaryPaddingX*-1;
ParcelLayer.Params.Labels.Duplicates=false;
ParcelLayer.Params.Labels.FontColor=BorderColor;
ParcelLayer.Params.Labels.Color=BorderColor;
ParcelLayer.Params.Labels.Position=TGIS_LabelPositions.DownCenter;
ParcelLayer.Params.Labels.Font=new Font(LabelFontFamily,PrimaryRadiusX);
ParcelLayer.Params.Labels.Allocator=false;
ParcelLayer.Params.Labels.SmartSize=0;
ParcelLayer.CachedPaint=false;
ParcelLayer.CS=((TGIS_Viewer)MapViewer).CS;
ParcelLayer.PaintShapeLabel += OnPaintShapeLabel;
ParcelLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(ParcelLayer);}
/// <summary>
/// Stored in BuildingsLayer; default-style markers in MarkerColor, labelled above, sized from
/// SecondaryBorderWidth.
/// </summary>
private void CreateMarkerLabelLayer() {
BuildingsLayer=new TGIS_LayerVector();
BuildingsLayer.Name=CallerCheck.az(968696436);
BuildingsLayer.AddField(CallerCheck.az(968692513),TGIS_FieldType.String,100,0);
BuildingsLayer.Params.Marker.Color=MarkerColor;
BuildingsLayer.Params.Marker.Size=SecondaryBorderWidth*-1;
BuildingsLayer.Params.Labels.Duplicates=false;
BuildingsLayer.Params.Labels.FontColor=MarkerColor;
BuildingsLayer.Params.Labels.Color=MarkerColor;
BuildingsLayer.Params.Labels.Position=TGIS_LabelPositions.UpCenter;
BuildingsLayer.Params.Labels.Font=new Font(LabelFontFamily,SecondaryRadiusX);
BuildingsLayer.Params.Labels.Allocator=false;
BuildingsLayer.Params.Labels.SmartSize=0;
BuildingsLayer.CachedPaint=false;
BuildingsLayer.CS=((TGIS_Viewer)MapViewer).CS;
BuildingsLayer.PaintShapeLabel += OnPaintShapeLabel;
BuildingsLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(BuildingsLayer);}
/// <summary>
/// Stored in MarkerLayer, a line layer despite its name; alert colors, labels above the shape.
/// </summary>
private void CreateThinLineLayer() {
MarkerLayer=new TGIS_LayerVector();
MarkerLayer.Name=CallerCheck.az(968696442);
MarkerLayer.AddField(CallerCheck.az(968692513),TGIS_FieldType.String,100,0);
MarkerLayer.Params.Line.Color=AlertBackColor;
MarkerLayer.Params.Line.Width=WarningBorderWidth*-1;
MarkerLayer.Params.Labels.Duplicates=false;
MarkerLayer.Params.Labels.FontColor=AlertForeColor;
MarkerLayer.Params.Labels.Color=AlertForeColor;
MarkerLayer.Params.Labels.Position=TGIS_LabelPositions.UpCenter;
MarkerLayer.Params.Labels.Font=new Font(LabelFontFamily,WarningRadiusX);
MarkerLayer.Params.Labels.Allocator=false;
MarkerLayer.Params.Labels.SmartSize=0;
MarkerLayer.CachedPaint=false;
MarkerLayer.CS=((TGIS_Viewer)MapViewer).CS;
MarkerLayer.PaintShapeLabel += OnPaintShapeLabel;
MarkerLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(MarkerLayer);}
/// <summary>
/// Stored in PointsLayer; box markers in ShadowColor with labels above.
/// </summary>
private void CreatePointLabelLayer() {
PointsLayer=new TGIS_LayerVector();
PointsLayer.Name=CallerCheck.az(968691264);
PointsLayer.AddField(CallerCheck.az(968692513),TGIS_FieldType.String,100,0);
// This second field name differs from the second field used by GridLayer, ContoursLayer and
// BoundaryLayer.
PointsLayer.AddField(CallerCheck.az(968696803),TGIS_FieldType.String,100,0);
PointsLayer.Params.Marker.Style=TGIS_MarkerStyle.Box;
PointsLayer.Params.Marker.Color=ShadowColor;
PointsLayer.Params.Marker.Size=AlertBorderWidth*-1;
PointsLayer.Params.Labels.Duplicates=false;
PointsLayer.Params.Labels.FontColor=ShadowColor;
PointsLayer.Params.Labels.Color=ShadowColor;
PointsLayer.Params.Labels.Position=TGIS_LabelPositions.UpCenter;
PointsLayer.Params.Labels.Font=new Font(LabelFontFamily,AlertRadiusX);
PointsLayer.Params.Labels.Allocator=false;
PointsLayer.Params.Labels.SmartSize=0;
PointsLayer.CachedPaint=false;
PointsLayer.CS=((TGIS_Viewer)MapViewer).CS;
PointsLayer.PaintShapeLabel += OnPaintShapeLabel;
PointsLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(PointsLayer);}
/// <summary>
/// Stored in BoundaryLayer; circle markers in GridColor, with marker size taken from
/// CautionPaddingY.
/// </summary>
private void CreateSymbolLabelLayer() {
BoundaryLayer=new TGIS_LayerVector();
BoundaryLayer.Name=CallerCheck.az(968691274);
BoundaryLayer.AddField(CallerCheck.az(968692513),TGIS_FieldType.String,100,0);
BoundaryLayer.AddField(CallerCheck.az(968696817),TGIS_FieldType.String,100,0);
BoundaryLayer.Params.Marker.Style=TGIS_MarkerStyle.Circle;
BoundaryLayer.Params.Marker.Color=GridColor;
BoundaryLayer.Params.Marker.Size=CautionPaddingY*-1;
BoundaryLayer.Params.Labels.Duplicates=false;
BoundaryLayer.Params.Labels.FontColor=GridColor;
BoundaryLayer.Params.Labels.Color=GridColor;
BoundaryLayer.Params.Labels.Position=TGIS_LabelPositions.UpCenter;
BoundaryLayer.Params.Labels.Font=new Font(LabelFontFamily,CautionRadiusX);
BoundaryLayer.Params.Labels.Allocator=false;
BoundaryLayer.Params.Labels.SmartSize=0;
BoundaryLayer.CachedPaint=false;
BoundaryLayer.CS=((TGIS_Viewer)MapViewer).CS;
BoundaryLayer.PaintShapeLabel += OnPaintShapeLabel;
BoundaryLayer.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(BoundaryLayer);}
/// <summary>
/// Stored in GridLayer2; triangle markers in OkBackColor with a single field and labels above.
/// </summary>
private void CreateCircleLabelLayer() {
GridLayer2=new TGIS_LayerVector();
GridLayer2.Name=CallerCheck.az(968692466);
GridLayer2.AddField(CallerCheck.az(968692513),TGIS_FieldType.String,100,0);
GridLayer2.Params.Marker.Style=TGIS_MarkerStyle.TriangleUp;
GridLayer2.Params.Marker.Color=OkBackColor;
GridLayer2.Params.Marker.Size=NormalBorderWidth*-1;
GridLayer2.Params.Labels.Duplicates=false;
GridLayer2.Params.Labels.FontColor=OkBackColor;
GridLayer2.Params.Labels.Color=OkBackColor;
GridLayer2.Params.Labels.Position=TGIS_LabelPositions.UpCenter;
GridLayer2.Params.Labels.Font=new Font(LabelFontFamily,NormalRadiusX);
GridLayer2.Params.Labels.Allocator=false;
GridLayer2.Params.Labels.SmartSize=0;
GridLayer2.CachedPaint=false;
GridLayer2.CS=((TGIS_Viewer)MapViewer).CS;
GridLayer2.PaintShapeLabel += OnPaintShapeLabel;
GridLayer2.Extent=DefaultExtent;
((TGIS_Viewer)MapViewer).Add(GridLayer2);}}
