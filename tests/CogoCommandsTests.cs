using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The COGO point commands, on a copy of example/alignment.json: alignment A0 through (0,0),
    /// (100,0), (100,50); COGO points C1 (#1, 10,0 at 100) and C2 (#2, 60,0 at 101); text D1 "12.5"
    /// with xdata; node D2 at (30,5,7.25). Settings: layer COGO, DESC EP, grade in 2, grade out -3.
    /// </summary>
    public class CogoCommandsTests : Drawing
    {
        public CogoCommandsTests()
        {
            OpenExample("alignment.json");
            WriteSettings("COGO,EP,2,-3");
        }

        /// <summary>The COGO points added by the command (numbers 3 and up), as "E,N,Z,DESC".</summary>
        private string[] NewPoints() =>
            ModelSpace().OfType<CogoPoint>().Where(p => p.PointNumber > 2)
                .Select(p => FormattableString.Invariant($"{Math.Round(p.Easting, 3)},{Math.Round(p.Northing, 3)},{p.Elevation},{p.RawDescription}")).ToArray();

        /// <summary>Moves C1 to (100,100) at 10 and C2 to (140,130) at 15: a 10 % grade over 50 in plan.</summary>
        private void SlopeC1AndC2()
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var c = ModelSpace().OfType<CogoPoint>().Select(p => (CogoPoint)tr.GetObject(p.ObjectId, OpenMode.ForWrite)).ToArray();
                c[0].Easting = 100; c[0].Northing = 100; c[0].Elevation = 10;
                c[1].Easting = 140; c[1].Northing = 130; c[1].Elevation = 15;
                tr.Commit();
            }
        }

        private void MoveC2(double easting, double northing)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var c2 = (CogoPoint)tr.GetObject(ModelSpace().OfType<CogoPoint>().ElementAt(1).ObjectId, OpenMode.ForWrite);
                (c2.Easting, c2.Northing) = (easting, northing);
                tr.Commit();
            }
        }

        [Fact]
        public void AddCOGOPtNumbersPointsAndKeepsTheLastAnswers()
        {
            // Escape at a later DESC prompt ends the command without a point.
            Run("AddCOGOPt", "5,6", "TOP OF BANK", "12.5", "7,8", "", "", "9,9", "*Cancel*");
            Assert.Equal(new[] { "5,6,12.5,TOP OF BANK", "7,8,12.5,TOP OF BANK" }, NewPoints());
            var pts = ModelSpace().OfType<CogoPoint>().Skip(2).ToArray();
            Assert.Equal(new uint[] { 3, 4 }, pts.Select(p => p.PointNumber));
            Assert.All(pts, p => Assert.Equal("COGO", p.Layer));
        }

        [Fact]
        public void ImportThenExportSurveyCOGOPointsRoundTrips()
        {
            File.WriteAllLines(InFolder("in.csv"), new[] { "P,E,N,Z,D", "# skipped", "7,100.5,200.25,12.5,EP", "8,110,210,13,\"MH, top\"" });
            // The second export to the same file replaces it.
            Run("ImportSurveyCOGOPoints", InFolder("in.csv"), "ExportSurveyCOGOPoints", InFolder("out.csv"), "ExportSurveyCOGOPoints", InFolder("out.csv"));
            Assert.Equal(new[] { "PTNUM,EASTING,NORTHING,ELEV,DESC", "1,10,0,100,EP", "2,60,0,101,EP", "7,100.5,200.25,12.5,EP", "8,110,210,13,MH, top" },
                File.ReadAllLines(InFolder("out.csv")));
        }

        [Fact]
        public void ExportSurveyCOGOPointsWritesNothingWhenTheSaveIsCancelled()
        {
            Run("ExportSurveyCOGOPoints", "");
            Assert.Empty(Directory.GetFiles(Folder, "*.csv"));
        }

        [Fact]
        public void GetDistanceBetweenCOGOPtsLabelsTheMidpoint()
        {
            Run("GetDistanceBetweenCOGOPts", "C1", "C2");
            var m = ModelSpace().OfType<MText>().Single();
            Assert.Equal("50.01m @ 0\u00B0", m.Contents);
            Assert.Equal(new Autodesk.AutoCAD.Geometry.Point3d(35, 0, 100.5), m.Location);
        }

        [Fact]
        public void AddCOGOPtDistGradeRisesByTheGradeOverThePlanDistance()
        {
            Run("AddCOGOPtDistGrade", "C1", "", "30,0", "TOE", "*Cancel*");
            Assert.Equal(new[] { "30,0,100.4,TOE" }, NewPoints());
            Assert.Equal("Dist = 20m \nGrade = 2%", ModelSpace().OfType<MText>().Single().Contents);
            Assert.Single(ModelSpace().OfType<Line>());
            // Escape at the point prompt adds nothing at the origin.
            Run("AddCOGOPtDistGrade", "C1", "", "*Cancel*", "*Cancel*");
            Assert.Single(NewPoints());
            // A grade that is not a number ends the command, and the round before it keeps its line.
            Run("AddCOGOPtDistGrade", "C1", "", "40,0", "TOE", "C1", "x");
            Assert.Equal(2, ModelSpace().OfType<Line>().Count());
        }

        [Fact]
        public void AddCOGOPtDistGradeAlignmentMeasuresAlongTheAlignment()
        {
            Run("AddCOGOPtDistGradeAlignment", "A0", "C1", "100,20", "5", "EOA");
            Assert.Equal(new[] { "100,20,105.5,EOA" }, NewPoints());
            // A base point beside the alignment takes the station square to it: C2 moved to (60,5).
            MoveC2(60, 5);
            Run("AddCOGOPtDistGradeAlignment", "A0", "C2", "100,20", "", "");
            Assert.Equal("100,20,102.2,EP", NewPoints()[1]);
        }

        [Fact]
        public void InfoBetween2COGOPtsShowsGradeAndDistance()
        {
            var output = Run("InfoBetween2COGOPts", "C1", "C2", "InfoBetween2COGOPtsAlignment", "C1", "C2", "A0");
            Assert.Contains("[Info] Pt1 ELEV = 100\n Pt2 ELEV = 101\n delta = 1\n distance = 50.01\n grade = 2\n", output);
            Assert.Contains("[Info] Pt1 ELEV 100\n Pt2 ELEV = 101\n delta = 1\n distance between points on polyline = 50\n grade = 2\n", output);
            // The grade is over the plan distance; the distance shown stays the 3D one.
            SlopeC1AndC2();
            Assert.Contains("[Info] Pt1 ELEV = 10\n Pt2 ELEV = 15\n delta = 5\n distance = 50.249\n grade = 10\n", Run("InfoBetween2COGOPts", "C1", "C2"));
        }

        [Fact]
        public void AddCOGOPtAtVertexAlignmentAsksOnceForEachVertex()
        {
            // One point a vertex: the inner vertex is asked once, as the second tangent's start.
            Run("AddCOGOPtAtVertexAlignment", "A0", "50", "V1", "51", "", "", "V4");
            Assert.Equal(new[] { "0,0,50,V1", "100,0,51,V1", "100,50,0,V4" }, NewPoints());
            // Text that is not a number ends the command and keeps the points placed.
            Run("AddCOGOPtAtVertexAlignment", "A0", "53", "V5", "5O");
            Assert.Equal(new[] { "0,0,53,V5" }, NewPoints().Skip(3));
        }

        [Fact]
        public void InterpolateCOGOPtBetween2COGOPtsFollowsTheGrade()
        {
            Run("InterpolateCOGOPtBetween2COGOPts", "C1", "C2", "35,0", "*Cancel*",
                "InterpolateCOGOPtBetween2PtsAlignment", "A0", "C1", "C2", "35,0", "*Cancel*");
            Assert.Empty(NewPoints());
            Run("InterpolateCOGOPtBetween2COGOPts", "C1", "C2", "35,0", "MID", "*Cancel*");
            Assert.Equal(new[] { "35,0,100.5,MID" }, NewPoints());
            SlopeC1AndC2();
            Run("InterpolateCOGOPtBetween2COGOPts", "C1", "C2", "140,130", "END", "120,115", "MID", "*Cancel*");
            Assert.Equal(new[] { "140,130,15,END", "120,115,12.5,MID" }, NewPoints().Skip(1));
        }

        [Fact]
        public void InterpolateCOGOPtBetween2PtsAlignmentFollowsTheStations()
        {
            Run("InterpolateCOGOPtBetween2PtsAlignment", "A0", "C1", "C2", "35,0", "", "100,10", "RISE", "*Cancel*");
            Assert.Equal(new[] { "35,0,100.5,EP", "100,10,102,RISE" }, NewPoints());
            // A COGO point beside the alignment is taken at its closest station.
            MoveC2(60, 5);
            Run("InterpolateCOGOPtBetween2PtsAlignment", "A0", "C1", "C2", "35,0", "", "*Cancel*");
            Assert.Equal("35,0,100.5,EP", NewPoints()[2]);
        }

        [Fact]
        public void SetOffsetCOGOPtAddsAPointSquareToTheLine()
        {
            Run("SetOffsetCOGOPt", "C1", "C2", "35,0", "CL", "4", "0.5", "EDGE", "*Cancel*");
            Assert.Equal(new[] { "35,0,100.5,CL", "35,4,101,EDGE" }, NewPoints());
            SlopeC1AndC2();
            Run("SetOffsetCOGOPt", "C1", "C2", "120,115", "CL", "4", "0.25", "EDGE", "140,130", "", "", "", "", "*Cancel*");
            Assert.Equal(new[] { "120,115,12.5,CL", "117.6,118.2,12.75,EDGE", "140,130,15,CL", "137.6,133.2,15.25,EDGE" }, NewPoints().Skip(2));
            // A pick behind the first point extrapolates backwards; an offset that is not a number keeps the points.
            Run("SetOffsetCOGOPt", "C1", "C2", "92,94", "BK", "", "", "", "140,130", "TOP", "x");
            Assert.Equal(new[] { "92,94,9,BK", "92,94,9,EP", "140,130,15,TOP" }, NewPoints().Skip(6));
        }

        [Fact]
        public void SetOffsetCOGOPtAlignmentOffsetsSquareToTheTangent()
        {
            Run("SetOffsetCOGOPtAlignment", "A0", "C1", "C2", "100,20", "CL", "4", "0.5", "EDGE", "*Cancel*");
            Assert.Equal(new[] { "100,20,102.2,CL", "96,20,102.7,EDGE" }, NewPoints());
            // A pick off the alignment takes the station of its closest point; one at the very end gets its offset point too.
            Run("SetOffsetCOGOPtAlignment", "A0", "C1", "C2", "104,30", "OFF", "4", "0", "", "100,50", "END", "", "", "", "*Cancel*");
            Assert.Equal(new[] { "104,30,102.4,OFF", "100,30,102.4,EP", "100,50,102.8,END", "96,50,102.8,EP" }, NewPoints().Skip(2));
        }

        [Fact]
        public void SetCLCOGOPtPutsAPointOnTheLineAndOneAtThePick()
        {
            Run("SetCLCOGOPt", "C1", "C2", "35,4", "CL", "g", "2", "EDGE", "*Cancel*");
            Assert.Equal(new[] { "35,0,100.5,CL", "35,4,100.58,EDGE" }, NewPoints());
            // A grade that is not a number ends the command but keeps the point already placed.
            Run("SetCLCOGOPt", "C1", "C2", "35,4", "MID", "g", "x");
            Assert.Equal(new[] { "35,0,100.5,MID" }, NewPoints().Skip(2));
        }

        [Fact]
        public void SetCLCOGOPtAlignmentPutsAPointOnTheAlignmentAndOneAtThePick()
        {
            Run("SetCLCOGOPtAlignment", "A0", "C1", "C2", "104,20", "CL", "d", "0.25", "EDGE", "*Cancel*");
            Assert.Equal(new[] { "100,20,102.2,CL", "104,20,102.45,EDGE" }, NewPoints());
            // A delta that is not a number ends the command but keeps the point already placed.
            Run("SetCLCOGOPtAlignment", "A0", "A0", "C1", "A0", "C2", "104,30", "MID", "d", "x"); // the alignment is refused where a COGO point is asked
            Assert.Equal(new[] { "100,30,102.4,MID" }, NewPoints().Skip(2));
        }

        [Fact]
        public void ImportStaElevCOGOCSVNumbersThePointsFromTheFile()
        {
            File.WriteAllLines(InFolder("sta.csv"), new[] { "PTNUM,STA,ELEV,OFF,X,Y", "21,0,99.5,0,5,0", "22,0,98.25,0,100,30" });
            Run("ImportStaElevCOGOCSV", InFolder("sta.csv"));
            Assert.Equal(new[] { "5,0,99.5,Survey Point", "100,30,98.25,Survey Point" }, NewPoints());
            Assert.Equal(new uint[] { 21, 22 }, ModelSpace().OfType<CogoPoint>().Skip(2).Select(p => p.PointNumber));
        }

        [Fact]
        public void ExportStaElevCOGOCSVWritesTheSelectedPoints()
        {
            Run("ExportStaElevCOGOCSV", "C2 C1", "A0", InFolder("sta.csv"));
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "2,60,101,0,60,0", "1,10,100,0,10,0" }, File.ReadAllLines(InFolder("sta.csv")));
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "1, 10,100,0,10,0", "2, 60,101,0,60,0" }, File.ReadAllLines(InFolder("sta-Sorted.csv")));
            // Exporting again to the same file replaces it and its sorted copy.
            Run("ExportStaElevCOGOCSV", "C1", "A0", InFolder("sta.csv"));
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "1,10,100,0,10,0" }, File.ReadAllLines(InFolder("sta.csv")));
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "1, 10,100,0,10,0" }, File.ReadAllLines(InFolder("sta-Sorted.csv")));
            // From a starting station of 1000, with C3 5 off the alignment at 110 along it and C4 5 before its start.
            File.WriteAllText(InFolder("a1000.json"), File.ReadAllText(ExampleFile("alignment.json")).Replace("\"StartingStation\": 0", "\"StartingStation\": 1000")
                .Replace("{ \"type\": \"DBText\"", "{ \"type\": \"CogoPoint\", \"handle\": \"C3\", \"PointNumber\": 3, \"Easting\": 105, \"Northing\": 10, \"Elevation\": 102 },\n{ \"type\": \"CogoPoint\", \"handle\": \"C4\", \"PointNumber\": 4, \"Easting\": -4, \"Northing\": 3, \"Elevation\": 99 },\n{ \"type\": \"DBText\""));
            Host.Reset();
            Db = Host.Open(InFolder("a1000.json")).Database;
            Run("ExportStaElevCOGOCSV", "C4 C3 C2 C1", "A0", InFolder("sta1000.csv"));
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "4,1000,99,5,-4,3", "3,1110,102,5,105,10", "2,1060,101,0,60,0", "1,1010,100,0,10,0" }, File.ReadAllLines(InFolder("sta1000.csv")));
        }

        [Fact]
        public void InterpElevCOGOPtPlacesTheElevationOrSaysItIsOutside()
        {
            var output = Run("InterpElevCOGOPt", "C1", "C2", "100.25", "INT", "105", "*Cancel*");
            Assert.Equal(new[] { "22.5,0,100.25,INT" }, NewPoints());
            Assert.Contains("Elevation was not between points.", output);
            // Esc at the description places no point.
            Run("InterpElevCOGOPt", "C1", "C2", "100.5", "*Cancel*");
            Assert.Equal(new[] { "22.5,0,100.25,INT" }, NewPoints());
            // An elevation that is not a number ends the command and keeps the points placed before it.
            output = Run("InterpElevCOGOPt", "C1", "C2", "100.5", "MID", "x");
            Assert.Equal(new[] { "22.5,0,100.25,INT", "35,0,100.5,MID" }, NewPoints());
            Assert.Contains("Value is not a number.", output);
        }

        [Fact]
        public void InterpElevAlignmentCOGOPtPlacesTheElevationAtItsStation()
        {
            Run("InterpElevAlignmentCOGOPt", "C1", "C2", "A0", "100.25", "INTA", "*Cancel*");
            Assert.Equal(new[] { "22.5,0,100.25,INTA" }, NewPoints());
            // A point off the alignment is measured at its closest point on it.
            MoveC2(60, 5);
            Run("InterpElevAlignmentCOGOPt", "C1", "C2", "A0", "100.75", "OFF", "x");
            Assert.Equal(new[] { "22.5,0,100.25,INTA", "47.5,0,100.75,OFF" }, NewPoints());
        }

        [Fact]
        public void AddStatCOGOPtsStepsBetweenTheTwoPoints()
        {
            Run("AddStatCOGOPts", "C1", "C2", "20", "S1", "",
                "AddStatCOGOPtsAlignment", "A0", "C1", "C2", "0", "20", "T1", "");
            Assert.Equal(new[] { "30,0,100.4,S1", "50,0,100.8,S1", "30,0,100.4,T1", "50,0,100.8,T1" }, NewPoints());
            // An end point off the alignment is stationed at its closest point on it.
            MoveC2(60, 5);
            Run("AddStatCOGOPtsAlignment", "A0", "C1", "C2", "20", "T2", "");
            Assert.Equal(new[] { "30,0,100.4,T2", "50,0,100.8,T2" }, NewPoints().Skip(4));
            SlopeC1AndC2();
            Run("AddStatCOGOPts", "C1", "C2", "10", "S2", "", "", "", "");
            Assert.Equal(new[] { "108,106,11,S2", "116,112,12,S2", "124,118,13,S2", "132,124,14,S2", "140,130,15,S2" }, NewPoints().Skip(6));
        }

        [Fact]
        public void Text2COGOPointTakesTheTextsElevation()
        {
            Run("Text2COGOPoint", "D1", "I", "SPOT");
            Assert.Equal(new[] { "20,5,12.5,SPOT" }, NewPoints());
            Assert.Equal("0-Block", ModelSpace().OfType<CogoPoint>().Last().Layer);
            // Text that is not a number is skipped; left-baseline text has no alignment point.
            Run("Text2COGOPoint", Add(new DBText { Position = new Autodesk.AutoCAD.Geometry.Point3d(40, 5, 0), TextString = "EL" }) + " D1", "A", "SPOT");
            Assert.Equal(new[] { "20,5,12.5,SPOT", "20,5,12.5,SPOT" }, NewPoints());
        }

        [Fact]
        public void Node2COGOPointTakesTheNodesElevation()
        {
            Run("Node2COGOPoint", "ALL", "*Cancel*");
            Assert.Empty(NewPoints());
            Run("Node2COGOPoint", "ALL", "NODE");
            Assert.Equal(new[] { "30,5,7.25,NODE" }, NewPoints());
        }

        [Fact]
        public void AddCOGOPtHLLineFindsWhereTheGradesMeet()
        {
            Run("AddCOGOPtHLLine", "C1", "C2", "4", "2", "*Cancel*");
            Assert.Empty(NewPoints());
            Assert.Contains("Grade out must be a number.", Run("AddCOGOPtHLLine", "C1", "C2", "4", "x"));
            Run("AddCOGOPtHLLine", "C1", "C2", "4", "2", "HP");
            Assert.Equal(new[] { "43.333,0,101.33,HP" }, NewPoints());
            // 10 + 12% s = 15 + 2% (50 - s) gives s = 42.857 along the plan line.
            SlopeC1AndC2();
            Run("AddCOGOPtHLLine", "C1", "C2", "12", "2", "HP");
            Assert.Equal(new[] { "134.286,125.714,15.14,HP" }, NewPoints().Skip(1));
        }

        [Fact]
        public void AddCOGOPtHLLineAlignmentFindsWhereTheGradesMeet()
        {
            var output = Run("AddCOGOPtHLLineAlignment", "A0", "C1", "C2", "4", "2", "HP");
            Assert.Contains("33.3333333333333", output);
            var point = ModelSpace().OfType<CogoPoint>().Last();
            Assert.Equal(101.33, point.Elevation);
            Assert.Equal(43.333333, point.Easting, 5);
            // Esc at the description places no point.
            Run("AddCOGOPtHLLineAlignment", "A0", "C1", "C2", "4", "2", "*Cancel*");
            Assert.Single(NewPoints());
            // A grade out that is not a number ends the command with a message.
            Assert.Contains("Grade out must be a number.", Run("AddCOGOPtHLLineAlignment", "A0", "C1", "C2", "4", "x"));
            Assert.Single(NewPoints());
            // A point off the alignment is measured at its closest point on it.
            MoveC2(60, 5);
            Run("AddCOGOPtHLLineAlignment", "A0", "C1", "C2", "4", "2", "HP");
            Assert.Equal(2, NewPoints().Length);
            Assert.Equal(43.333333, ModelSpace().OfType<CogoPoint>().Last().Easting, 5);
        }

        [Fact]
        public void GXDListsTheXDataOrSaysThereIsNone()
        {
            var output = Run("GXD", "D1", "GXD", "C1");
            Assert.Contains("TypedValue 0 - type: 1001, value: LPPointLink\nTypedValue 1 - type: 1000, value: Object", output);
            Assert.Contains("Entity does not have XData attached.", output);
        }
    }
}
