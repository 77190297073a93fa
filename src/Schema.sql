-- The user's route file, created empty at AppDataFolder on first start.
CREATE TABLE Route (Name INTEGER, Icon TEXT, Note TEXT);
CREATE TABLE Place (Icon TEXT, Order_Num NUMERIC, Name TEXT, Lat_Loc REAL, Long_Loc REAL, Checked INTEGER, Edit_Log INTEGER, Note_Place TEXT);
CREATE TABLE Itineraire (ORDRE INTEGER PRIMARY KEY, Parent_Route TEXT, Nom TEXT, DISTANCE TEXT, BEARING TEXT, TOTAL_DIFF TEXT);
-- Route_Plan is the plan seen through its first three columns.
CREATE VIEW Route_Plan AS SELECT ORDRE, Parent_Route, Nom FROM Itineraire;
CREATE TRIGGER Route_Plan_Insert INSTEAD OF INSERT ON Route_Plan
BEGIN INSERT INTO Itineraire (ORDRE, Parent_Route, Nom) VALUES (NEW.ORDRE, NEW.Parent_Route, NEW.Nom); END;
CREATE TRIGGER Route_Plan_Update INSTEAD OF UPDATE ON Route_Plan
BEGIN UPDATE Itineraire SET Parent_Route = NEW.Parent_Route, Nom = NEW.Nom WHERE ORDRE = OLD.ORDRE; END;
CREATE TRIGGER Route_Plan_Delete INSTEAD OF DELETE ON Route_Plan
BEGIN DELETE FROM Itineraire WHERE ORDRE = OLD.ORDRE; END;
CREATE TABLE WayPoint_Real (Parent_Route TEXT, Nom TEXT, Position TEXT, PRIMARY KEY (Parent_Route, Nom));
CREATE TABLE Leg_Limit (Parent_Route TEXT PRIMARY KEY, Lat_Max TEXT, Long_Max TEXT);
-- The legs of each route (sid = route, tid = leg number), written by UpdateEntryFile.
CREATE TABLE segment (pid NUMERIC, sid TEXT, tid TEXT, lat REAL, lng REAL, n TEXT);
