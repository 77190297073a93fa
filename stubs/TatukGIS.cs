// Plain stand-in for the TatukGIS NDK (a GIS engine and map renderer that can't be had here).
// It holds only the types and members the program calls: layers keep their names, fields, shapes
// and drawing parameters, coordinate systems convert between EPSG:4326 and spherical Web Mercator,
// and the viewer paints its vector layers plainly. No file is read and no raster is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TatukGIS.NDK
{
    public enum TGIS_FieldType { String }
    public enum TGIS_ShapeType { Point, Arc }
    public enum TGIS_Lock { Extent }
    public enum TGIS_BrushStyle { Solid, Clear }
    public enum TGIS_PenStyle { Solid }
    public enum TGIS_MarkerStyle { Box, Circle, TriangleUp }

    [Flags]
    public enum TGIS_LabelPositions
    {
        MiddleCenter = 1,
        Follow = 2,
        DownCenter = 4,
        UpCenter = 8,
        MiddleLeft = 16,
        MiddleRight = 32
    }

    public struct TGIS_Point
    {
        public double X;
        public double Y;

        public TGIS_Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct TGIS_Extent
    {
        public double XMin;
        public double YMin;
        public double XMax;
        public double YMax;
    }

    // ---- coordinate systems ----

    public class TGIS_CSCoordinateSystem
    {
        public readonly int EPSG;
        public readonly string WKT;
        public TGIS_CSCoordinateSystem(int epsg, string wkt) { EPSG = epsg; WKT = wkt; }

        // Converts p, given in the system cs, into this system.
        public TGIS_Point FromCS(TGIS_CSCoordinateSystem cs, TGIS_Point p)
        {
            if (cs == null || cs.EPSG == EPSG)
                return p;
            if (cs.EPSG == 4326 && IsWebMercator(EPSG))
            {
                double lon = p.X * Math.PI / 180.0;
                double lat = p.Y * Math.PI / 180.0;
                return new TGIS_Point(EarthRadius * lon, EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + lat / 2)));
            }
            if (IsWebMercator(cs.EPSG) && EPSG == 4326)
            {
                double lon = p.X / EarthRadius;
                double lat = 2 * Math.Atan(Math.Exp(p.Y / EarthRadius)) - Math.PI / 2;
                return new TGIS_Point(lon * 180.0 / Math.PI, lat * 180.0 / Math.PI);
            }
            // Only EPSG:4326 and spherical Web Mercator (3785 or 3857) convert into each other
            // here, and any other pair throws NotSupportedException, while the TatukGIS
            // coordinate-system classes convert between the many systems they support.
            throw new NotSupportedException("No conversion from EPSG:" + cs.EPSG + " to EPSG:" + EPSG);
        }

        private const double EarthRadius = 6378137.0;

        private static bool IsWebMercator(int epsg)
        {
            return epsg == 3785 || epsg == 3857;
        }
    }

    public class TGIS_CSGeographicCoordinateSystem : TGIS_CSCoordinateSystem
    {
        public TGIS_CSGeographicCoordinateSystem(int epsg, string wkt) : base(epsg, wkt) { }
    }

    public class TGIS_CSProjectedCoordinateSystem : TGIS_CSCoordinateSystem
    {
        public readonly int Geocs, Units, Projection;
        public readonly TGIS_CSProjParameters Parameters;

        public TGIS_CSProjectedCoordinateSystem(int epsg, string wkt, int geocs, int units, int projection,
            TGIS_CSProjParameters parameters) : base(epsg, wkt)
        {
            Geocs = geocs;
            Units = units;
            Projection = projection;
            Parameters = parameters;
        }
    }

    public class TGIS_CSUnits
    {
        public readonly int EPSG;
        public readonly string WKT;
        public TGIS_CSUnits(int epsg, string wkt) { EPSG = epsg; WKT = wkt; }
    }

    public class TGIS_CSProjAbstract
    {
        public readonly int EPSG;
        public readonly string WKT;
        public TGIS_CSProjAbstract(int epsg, string wkt) { EPSG = epsg; WKT = wkt; }
    }

    // Default parameters of a projection; carries only the projection code.
    public class TGIS_CSProjParameters
    {
        public readonly int Projection;
        public TGIS_CSProjParameters(int projection) { Projection = projection; }
    }

    public static class TGIS_CSFactory
    {
        public static TGIS_CSCoordinateSystem ByEPSG(int epsg)
        {
            if (epsg == 4326)
                return new TGIS_CSGeographicCoordinateSystem(epsg, "EPSG:" + epsg);
            return new TGIS_CSCoordinateSystem(epsg, "EPSG:" + epsg);
        }
    }

    public class TGIS_CSGeographicCoordinateSystemList
    {
        public TGIS_CSGeographicCoordinateSystem ByEPSG(int epsg)
        {
            return new TGIS_CSGeographicCoordinateSystem(epsg, "EPSG:" + epsg);
        }
    }

    // Knows only the metre; any other WKT gives null.
    public class TGIS_CSUnitsList
    {
        public TGIS_CSUnits ByWKT(string wkt)
        {
            string w = (wkt ?? string.Empty).Trim().ToUpperInvariant();
            if (w == "METER" || w == "METRE")
                return new TGIS_CSUnits(9001, wkt);
            return null;
        }
    }

    // Knows only Mercator; any other WKT gives null.
    public class TGIS_CSProjList
    {
        public TGIS_CSProjAbstract ByWKT(string wkt)
        {
            string w = (wkt ?? string.Empty).Trim().ToUpperInvariant();
            if (w == "MERCATOR" || w == "MERCATOR_1SP")
                return new TGIS_CSProjAbstract(9804, wkt);
            return null;
        }
    }

    public class TGIS_CSProjectedCoordinateSystemList
    {
        public TGIS_CSProjParameters DefaultParams(int projection)
        {
            return new TGIS_CSProjParameters(projection);
        }
    }

    // ---- symbols and utilities ----

    // A prepared symbol; only the path is kept, nothing is loaded.
    public class TGIS_SymbolAbstract
    {
        public readonly string Path;
        public TGIS_SymbolAbstract(string path) { Path = path; }
    }

    public class TGIS_SymbolList
    {
        public TGIS_SymbolAbstract Prepare(string path)
        {
            return new TGIS_SymbolAbstract(path);
        }
    }

    public static class TGIS_Utils
    {
        public static readonly TGIS_CSGeographicCoordinateSystemList CSGeographicCoordinateSystemList = new TGIS_CSGeographicCoordinateSystemList();
        public static readonly TGIS_CSUnitsList CSUnitsList = new TGIS_CSUnitsList();
        public static readonly TGIS_CSProjList CSProjList = new TGIS_CSProjList();
        public static readonly TGIS_CSProjectedCoordinateSystemList CSProjectedCoordinateSystemList = new TGIS_CSProjectedCoordinateSystemList();
        public static readonly TGIS_SymbolList SymbolList = new TGIS_SymbolList();

        // Returns an empty vector layer with the given name and path; the file is not read.
        public static TGIS_LayerAbstract GisCreateLayer(string name, string path)
        {
            TGIS_LayerVector layer = new TGIS_LayerVector();
            layer.Name = name;
            layer.Path = path;
            return layer;
        }
    }

    // ---- drawing parameters ----

    public class TGIS_ParamsLine
    {
        internal TGIS_ParamsLine Copy() { return (TGIS_ParamsLine)MemberwiseClone(); }

        public Color Color = Color.Black;
        public int Width = 1;
        public TGIS_BrushStyle Pattern = TGIS_BrushStyle.Solid;
    }

    public class TGIS_ParamsArea
    {
        internal TGIS_ParamsArea Copy() { return (TGIS_ParamsArea)MemberwiseClone(); }

        public Color Color = Color.Gray;
        public Color OutlineColor = Color.Black;
        public int OutlineWidth = 1;
        public TGIS_BrushStyle Pattern = TGIS_BrushStyle.Solid;
        public TGIS_BrushStyle OutlinePattern = TGIS_BrushStyle.Solid;
    }

    public class TGIS_ParamsMarker
    {
        internal TGIS_ParamsMarker Copy() { return (TGIS_ParamsMarker)MemberwiseClone(); }

        public TGIS_MarkerStyle Style = TGIS_MarkerStyle.Box;
        public Color Color = Color.Black;
        public int Size = -5;
        public TGIS_SymbolAbstract Symbol;
        public double SymbolRotate;
        public Color OutlineColor = Color.Black;
    }

    public class TGIS_ParamsLabel
    {
        internal TGIS_ParamsLabel Copy() { return (TGIS_ParamsLabel)MemberwiseClone(); }

        public bool Duplicates;
        public Color FontColor = Color.Black;
        public Color Color = Color.White;
        public TGIS_BrushStyle Pattern = TGIS_BrushStyle.Clear;
        public Color OutlineBackcolor = Color.White;
        public TGIS_PenStyle OutlineStyle = TGIS_PenStyle.Solid;
        public Color OutlineColor = Color.Empty;
        public TGIS_LabelPositions Position = TGIS_LabelPositions.UpCenter;
        public Font Font;
        public bool Allocator = true;
        public int SmartSize;
        public string Value;
    }

    public class TGIS_ParamsSection
    {
        public TGIS_ParamsLine Line = new TGIS_ParamsLine();
        public TGIS_ParamsArea Area = new TGIS_ParamsArea();
        public TGIS_ParamsMarker Marker = new TGIS_ParamsMarker();
        public TGIS_ParamsLabel Labels = new TGIS_ParamsLabel();

        // Copy used as a new shape's own parameters.
        internal TGIS_ParamsSection Copy()
        {
            TGIS_ParamsSection p = (TGIS_ParamsSection)MemberwiseClone();
            p.Line = Line.Copy();
            p.Area = Area.Copy();
            p.Marker = Marker.Copy();
            p.Labels = Labels.Copy();
            return p;
        }
    }

    // ---- layers ----

    public class TGIS_LayerAbstract
    {
        public string Name;
        public string Path;
        public bool Active = true;
        public bool CachedPaint;
        public bool IncrementalPaint;
        public TGIS_CSCoordinateSystem CS;
        /// <summary>
        /// Extent is a plain field here that shapes never update, so it keeps whatever the caller
        /// last set (all zero otherwise), whereas a TatukGIS vector layer's extent follows the
        /// shapes it holds.
        /// </summary>
        public TGIS_Extent Extent;

        // The viewer the layer was added to, repainted when a shape of the layer moves.
        internal Control Viewer;

        // Configuration files are not read.
        public void ReadConfig() { }
    }

    public class TGIS_PaintShapeEventArgs : EventArgs
    {
        public readonly TGIS_Shape Shape;
        public TGIS_PaintShapeEventArgs(TGIS_Shape shape) { Shape = shape; }
    }

    public delegate void TGIS_PaintShapeEvent(object sender, TGIS_PaintShapeEventArgs e);

    public class TGIS_LayerVector : TGIS_LayerAbstract
    {
        public TGIS_ParamsSection Params = new TGIS_ParamsSection();
        public int Transparency = 100;
        public bool UseRTree;
        public event TGIS_PaintShapeEvent PaintShapeLabel;

        internal readonly List<string> Fields = new List<string>();
        internal readonly List<TGIS_Shape> Shapes = new List<TGIS_Shape>();
        private int cursor = -1;

        // Set by the viewer while it paints this layer, so DrawLabel knows where to draw.
        internal Graphics PaintGraphics;
        internal Func<TGIS_Point, PointF> PaintMap;

        /// <summary>
        /// Only the name is kept and type, width and decimals are ignored, unlike TatukGIS, which
        /// creates the field with that type and size.
        /// </summary>
        public void AddField(string name, TGIS_FieldType type, int width, int decimals)
        {
            Fields.Add(name);
        }

        public TGIS_Shape CreateShape(TGIS_ShapeType type)
        {
            TGIS_Shape shape = new TGIS_Shape(this, type);
            Shapes.Add(shape);
            return shape;
        }

        public TGIS_Shape FindFirst()
        {
            cursor = 0;
            return cursor < Shapes.Count ? Shapes[cursor] : null;
        }

        public TGIS_Shape FindNext()
        {
            cursor++;
            return cursor >= 0 && cursor < Shapes.Count ? Shapes[cursor] : null;
        }

        internal void Remove(TGIS_Shape shape)
        {
            int index = Shapes.IndexOf(shape);
            if (index < 0)
                return;
            Shapes.RemoveAt(index);
            if (index <= cursor)
                cursor--;
        }

        internal bool HasLabelHandler => PaintShapeLabel != null;
        internal void RaisePaintShapeLabel(TGIS_Shape shape) => PaintShapeLabel?.Invoke(this, new TGIS_PaintShapeEventArgs(shape));
    }

    public class TGIS_LayerSHP : TGIS_LayerVector { }

    public class TGIS_LayerTIFF : TGIS_LayerAbstract { }

    public class TGIS_LayerPixelStoreSqlite2 : TGIS_LayerAbstract { }

    // ---- shapes ----

    // A shape's Params start as a copy of its layer's Params at CreateShape; changes on either side
    // afterwards stay separate.

    public class TGIS_Shape
    {
        internal readonly TGIS_ShapeType ShapeType;
        public TGIS_LayerVector Layer { get; private set; }
        public TGIS_ParamsSection Params { get; private set; }

        internal readonly List<List<TGIS_Point>> Parts = new List<List<TGIS_Point>>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal TGIS_Shape(TGIS_LayerVector layer, TGIS_ShapeType type)
        {
            Layer = layer;
            ShapeType = type;
            Params = layer.Params.Copy();
        }

        // Extents are not kept, so locking a shape changes nothing.
        public void Lock(TGIS_Lock level) { }
        public void Unlock() { }

        public void AddPart()
        {
            Parts.Add(new List<TGIS_Point>());
        }

        public void AddPoint(TGIS_Point point)
        {
            if (Parts.Count == 0)
                AddPart();
            Parts[Parts.Count - 1].Add(point);
        }

        public TGIS_Point GetPoint(int part, int index) => Parts[part][index];

        // Moves the whole shape so that its first point lands on point, and repaints its viewer.
        public void SetPosition(TGIS_Point point, object reference, int precision)
        {
            if (Parts.Count == 0 || Parts[0].Count == 0)
                return;
            double dx = point.X - Parts[0][0].X;
            double dy = point.Y - Parts[0][0].Y;
            foreach (List<TGIS_Point> part in Parts)
                for (int i = 0; i < part.Count; i++)
                    part[i] = new TGIS_Point(part[i].X + dx, part[i].Y + dy);
            Layer.Viewer?.Invalidate();
        }

        public void SetField(string name, object value) => values[name] = value;

        // Returns the stored value, or null when the field was never set.
        public object GetField(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? value : null;
        }

        public TGIS_Shape MakeEditable() => this;
        public void Delete() => Layer.Remove(this);

        // Draws the layer's current label text (Params.Labels.Value) at the shape. Works only while
        // the viewer paints the layer; otherwise it does nothing.
        public void DrawLabel()
        {
            DrawLabelText(Layer.Params.Labels.Value);
        }

        internal void DrawLabelText(string text)
        {
            Graphics g = Layer.PaintGraphics;
            if (g == null || string.IsNullOrEmpty(text) || Parts.Count == 0 || Parts[0].Count == 0)
                return;
            TGIS_ParamsLabel lp = Layer.Params.Labels;
            List<TGIS_Point> part = Parts[0];
            PointF at = Layer.PaintMap(part[part.Count / 2]);
            Font font = lp.Font ?? Control.DefaultFont;
            SizeF size = g.MeasureString(text, font);
            float gap = Math.Abs(Params.Marker.Size) / 2f + 2f;
            float x = at.X - size.Width / 2, y = at.Y - size.Height / 2;
            TGIS_LabelPositions pos = lp.Position;
            if ((pos & TGIS_LabelPositions.UpCenter) != 0) y = at.Y - gap - size.Height;
            else if ((pos & TGIS_LabelPositions.DownCenter) != 0) y = at.Y + gap;
            else if ((pos & TGIS_LabelPositions.MiddleRight) != 0) x = at.X + gap;
            else if ((pos & TGIS_LabelPositions.MiddleLeft) != 0) x = at.X - gap - size.Width;
            RectangleF box = new RectangleF(x, y, size.Width, size.Height);
            if (lp.Pattern == TGIS_BrushStyle.Solid)
                using (Brush b = new SolidBrush(lp.Color))
                    g.FillRectangle(b, box);
            if (lp.Pattern == TGIS_BrushStyle.Solid && !lp.OutlineColor.IsEmpty)
                using (Pen p = new Pen(lp.OutlineColor))
                    g.DrawRectangle(p, box.X, box.Y, box.Width, box.Height);
            using (Brush b = new SolidBrush(lp.FontColor))
                g.DrawString(text, font, b, x, y);
        }
    }

    // ---- viewer ----

    // Layer list of a viewer, in add order; deleting from it removes the layer from the viewer.
    public class TGIS_List
    {
        private readonly List<object> items = new List<object>();

        public object this[int index] => items[index];
        public int Count => items.Count;
        public void Delete(int index) => items.RemoveAt(index);
        internal void Add(object item) => items.Add(item);
        internal void Remove(object item) => items.Remove(item);
    }

    public interface TGIS_Viewer
    {
        TGIS_List Items { get; }
        TGIS_CSCoordinateSystem CS { get; set; }
        TGIS_Extent Extent { get; }
        void Add(TGIS_LayerAbstract layer);
        TGIS_LayerAbstract Get(string name);
        void Delete(string name);
        void Update();
    }
}

namespace TatukGIS.NDK.WinForms
{
    // Map window. Zoom is pixels per map unit; Center is the map point shown in the middle of the
    // control. The map is drawn turned by -RotationAngle (radians) about RotationPoint, so an angle
    // of minus the heading puts the heading up.
    public class TGIS_ViewerWnd : Control, TGIS_Viewer
    {
        private readonly TGIS_List items = new TGIS_List();
        private int lockLevel;

        public TGIS_CSCoordinateSystem CS { get; set; }
        public BorderStyle BorderStyle { get; set; }
        public bool CachedPaint { get; set; }
        public bool IncrementalPaint { get; set; }
        public TGIS_Point Center { get; set; }
        public TGIS_Point RotationPoint { get; set; }
        public double RotationAngle { get; set; }

        public TGIS_ViewerWnd()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        public TGIS_List Items => items;

        public double Zoom { get; set; } = 1.0;

        // Union of the layers' extents (all zero with no layers).
        public TGIS_Extent Extent
        {
            get
            {
                TGIS_Extent e = new TGIS_Extent();
                for (int i = 0; i < items.Count; i++)
                {
                    TGIS_Extent l = ((TGIS_LayerAbstract)items[i]).Extent;
                    if (i == 0) { e = l; continue; }
                    e.XMin = Math.Min(e.XMin, l.XMin);
                    e.YMin = Math.Min(e.YMin, l.YMin);
                    e.XMax = Math.Max(e.XMax, l.XMax);
                    e.YMax = Math.Max(e.YMax, l.YMax);
                }
                return e;
            }
        }

        // Map area covered by the control at the current centre and zoom (rotation ignored).
        public TGIS_Extent VisibleExtent
        {
            get
            {
                TGIS_Extent e = new TGIS_Extent();
                double hw = ClientSize.Width / 2.0 / Zoom, hh = ClientSize.Height / 2.0 / Zoom;
                e.XMin = Center.X - hw;
                e.XMax = Center.X + hw;
                e.YMin = Center.Y - hh;
                e.YMax = Center.Y + hh;
                return e;
            }
        }

        public void Add(TGIS_LayerAbstract layer)
        {
            items.Add(layer);
            layer.Viewer = this;
        }

        // The first layer with this name (case ignored), or null.
        public TGIS_LayerAbstract Get(string name)
        {
            for (int i = 0; i < items.Count; i++)
            {
                TGIS_LayerAbstract layer = (TGIS_LayerAbstract)items[i];
                if (string.Equals(layer.Name, name, StringComparison.OrdinalIgnoreCase))
                    return layer;
            }
            return null;
        }

        // Removes the named layer; nothing happens when there is none.
        public void Delete(string name)
        {
            TGIS_LayerAbstract layer = Get(name);
            if (layer != null)
                items.Remove(layer);
        }

        public void Lock()
        {
            lockLevel++;
        }

        public void Unlock()
        {
            if (lockLevel > 0)
                lockLevel--;
            if (lockLevel == 0)
                Update();
        }

        // Repaints now unless the viewer is locked.
        public new void Update()
        {
            if (lockLevel > 0)
                return;
            Invalidate();
            base.Update();
        }

        private PointF ToScreen(TGIS_Point p)
        {
            double cos = Math.Cos(-RotationAngle), sin = Math.Sin(-RotationAngle);
            double dx = p.X - RotationPoint.X, dy = p.Y - RotationPoint.Y;
            double x = RotationPoint.X + dx * cos - dy * sin;
            double y = RotationPoint.Y + dx * sin + dy * cos;
            double px = ClientSize.Width / 2.0 + (x - Center.X) * Zoom;
            double py = ClientSize.Height / 2.0 - (y - Center.Y) * Zoom;
            const double limit = 1e5;
            return new PointF((float)Math.Max(-limit, Math.Min(limit, px)), (float)Math.Max(-limit, Math.Min(limit, py)));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            for (int i = 0; i < items.Count; i++)
            {
                TGIS_LayerVector layer = items[i] as TGIS_LayerVector;
                if (layer == null || !layer.Active)
                    continue;
                layer.PaintGraphics = g;
                layer.PaintMap = ToScreen;
                try
                {
                    foreach (TGIS_Shape shape in layer.Shapes.ToArray())
                    {
                        PaintShape(g, shape);
                        if (layer.HasLabelHandler)
                            layer.RaisePaintShapeLabel(shape);
                        else
                            shape.DrawLabelText(DefaultLabel(shape));
                    }
                }
                finally
                {
                    layer.PaintGraphics = null;
                    layer.PaintMap = null;
                }
            }
            if (BorderStyle != BorderStyle.None)
                ControlPaint.DrawBorder(g, ClientRectangle, ForeColor, ButtonBorderStyle.Solid);
            base.OnPaint(e);
        }

        // Field "f", else the layer's first field.
        private static string DefaultLabel(TGIS_Shape shape)
        {
            object value = shape.GetField("f");
            if (value == null && shape.Layer.Fields.Count > 0)
                value = shape.GetField(shape.Layer.Fields[0]);
            return value == null ? null : value.ToString();
        }

        private void PaintShape(Graphics g, TGIS_Shape shape)
        {
            TGIS_ParamsSection p = shape.Params;
            if (shape.ShapeType == TGIS_ShapeType.Arc)
            {
                if (p.Line.Pattern == TGIS_BrushStyle.Clear)
                    return;
                using (Pen pen = new Pen(p.Line.Color, Math.Max(1, Math.Abs(p.Line.Width))))
                {
                    foreach (List<TGIS_Point> part in shape.Parts)
                    {
                        if (part.Count < 2)
                            continue;
                        PointF[] pts = new PointF[part.Count];
                        for (int k = 0; k < part.Count; k++)
                            pts[k] = ToScreen(part[k]);
                        g.DrawLines(pen, pts);
                    }
                }
                return;
            }
            foreach (List<TGIS_Point> part in shape.Parts)
                foreach (TGIS_Point point in part)
                    PaintMarker(g, p.Marker, ToScreen(point));
        }

        // A symbol marker is drawn as an arrow turned clockwise on screen by SymbolRotate.
        private static void PaintMarker(Graphics g, TGIS_ParamsMarker m, PointF at)
        {
            float r = Math.Max(1, Math.Abs(m.Size)) / 2f;
            PointF[] tri = { new PointF(0, -r), new PointF(r * 0.87f, r / 2), new PointF(-r * 0.87f, r / 2) };
            using (Brush fill = new SolidBrush(m.Color))
            using (Pen outline = new Pen(m.OutlineColor))
            {
                if (m.Symbol != null || m.Style == TGIS_MarkerStyle.TriangleUp)
                {
                    double a = m.Symbol != null ? m.SymbolRotate : 0;
                    float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
                    for (int k = 0; k < tri.Length; k++)
                        tri[k] = new PointF(at.X + tri[k].X * cos - tri[k].Y * sin, at.Y + tri[k].X * sin + tri[k].Y * cos);
                    g.FillPolygon(fill, tri);
                    g.DrawPolygon(outline, tri);
                }
                else if (m.Style == TGIS_MarkerStyle.Circle)
                {
                    g.FillEllipse(fill, at.X - r, at.Y - r, 2 * r, 2 * r);
                    g.DrawEllipse(outline, at.X - r, at.Y - r, 2 * r, 2 * r);
                }
                else
                {
                    g.FillRectangle(fill, at.X - r, at.Y - r, 2 * r, 2 * r);
                    g.DrawRectangle(outline, at.X - r, at.Y - r, 2 * r, 2 * r);
                }
            }
        }
    }
}
