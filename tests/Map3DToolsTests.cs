/*
 * Drives the Map 3D commands on a copy of map.json through scripted lines: "click X" presses a
 * control, "Name=value" sets one, and bare values answer picks and paths. The tests check object
 * data records through Parcel, block attributes through Attr, and exported shapefiles read back
 * with NetTopologySuite. AssetFile and Asset write asset lists with XmlSerializer so that export
 * can start from a prepared file. The C3D test builds its own drawing from pipes.json and reopens
 * it in the host.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Gis.Map;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The Map 3D tools (object data and shapefiles), run through their commands on example/map.json.</summary>
    public class Map3DToolsTests : Drawing
    {
        public Map3DToolsTests() { OpenExample("map.json"); }

        /// <summary>
        /// Handles in the scripts are hex strings, so "A1" parses to 161. The false argument means
        /// no object is created for an unknown handle.
        /// </summary>
        private ObjectId Id(string handle) => Db.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0);

        /// <summary>The values of the object's record of the Parcels table.</summary>
        private string[] Parcel(string handle)
        {
            // Single throws unless the object has exactly one Parcels record.
            var record = HostMapApplicationServices.Application.ActiveProject.ODTables["Parcels"]
                .GetObjectTableRecords(0, Id(handle), Autodesk.Gis.Map.Constants.OpenMode.OpenForRead, true).Single();
            // Every field is read as its string value, in the table's field order.
            return Enumerable.Range(0, record.Count).Select(i => record[i].StrValue).ToArray();
        }

        private string Attr(string handle, string tag) => Attribute((BlockReference)Id(handle).GetObject(OpenMode.ForRead), tag);

        [Fact]
        public void EnclosedText_WritesEachPolygonsTextIntoItsRecord()
        {
            // A2's record is filled as well, although only A1 was picked.
            var output = Run("LP_EnclosedText", "click PickPolyBtn", "A1", "TxtLayerCB=LABELS", "ODTListCB=Parcels", "ODPropCB=NAME", "click ProcessBtn", "OK");
            Assert.Contains("The process is done!", output);
            Assert.Equal(new[] { "Lot 1", "R1", "100" }, Parcel("A1"));
            Assert.Equal(new[] { "Lot 2", "C2", "100" }, Parcel("A2"));
        }

        [Fact]
        public void EnclosedText_CountsTextsThatDoNotFitARealFieldAndRefusesLayer0()
        {
            // The first run uses layer 0 and is refused. The second targets the AREA field, whose
            // type the texts do not match.
            var output = Run("LP_EnclosedText", "click PickPolyBtn", "A1", "TxtLayerCB=0", "click ProcessBtn", "OK",
                "TxtLayerCB=LABELS", "ODTListCB=Parcels", "ODPropCB=AREA", "click ProcessBtn", "OK");
            Assert.Contains("Please select a text layer name", output);
            Assert.Contains("The data types of 2 fields in this project do not match the values of the selected text.", output);
            // A1's record keeps its original name P-1.
            Assert.Equal(new[] { "P-1", "R1", "100" }, Parcel("A1"));
        }

        [Fact]
        public void UpdateBlockUsingOData_CopiesTheEnclosingPolygonsRecordIntoTheAttributes()
        {
            // C1 and C2 each take the name and zone of the polygon that encloses them.
            var output = Run("LP_UpdateBlockUsingOData", "click PickPolygonBtn", "A1", "click PickBLockBtn", "C1", "OdtListCB=Parcels", "click ProcessBtn", "OK");
            Assert.Contains("The process is done!", output);
            Assert.Equal(("P-1", "R1"), (Attr("C1", "NAME"), Attr("C1", "ZONE")));
            Assert.Equal(("P-2", "C2"), (Attr("C2", "NAME"), Attr("C2", "ZONE")));
        }

        [Fact]
        public void UpdateBlockUsingOData_RefusesAnOpenPolyline()
        {
            // A3 is an open polyline, so the command stops at the pick.
            var output = Run("LP_UpdateBlockUsingOData", "click PickPolygonBtn", "A3", "OK");
            Assert.Contains("The selected polyline is not closed. Please select a closed polyline.", output);

            // An open outline on the layer gives C1 nothing; C2, moved into A2's arc bulge, takes A2's record.
            ((Polyline)Id("A1").GetObject(OpenMode.ForWrite)).Closed = false;
            ((Polyline)Id("A2").GetObject(OpenMode.ForWrite)).SetBulgeAt(1, 1);
            ((BlockReference)Id("C2").GetObject(OpenMode.ForWrite)).Position = new Point3d(33, 5, 0);
            // A2 is picked this time; A1 is now open, so C1 finds no enclosing polygon.
            Run("LP_UpdateBlockUsingOData", "click PickPolygonBtn", "A2", "click PickBLockBtn", "C1", "OdtListCB=Parcels", "click ProcessBtn", "OK");
            // C1 keeps its own name, North lot, while C2 takes P-2 from A2's record.
            Assert.Equal(("North lot", "P-2"), (Attr("C1", "NAME"), Attr("C2", "NAME")));
        }

        [Fact]
        public void EnclosedBlock_WritesTheAttributesIntoTheEnclosingPolygonsRecord()
        {
            // The blocks' attributes go into the records of the polygons that enclose them; the
            // third field stays 100.
            var output = Run("LP_EnclosedBlock", "click PickPolygonBtn", "A2", "click PickBLockBtn", "C1", "OdtListCB=Parcels", "click ProcessBtn", "OK");
            Assert.Contains("The process is done!", output);
            Assert.Equal(new[] { "North lot", "R5", "100" }, Parcel("A1"));
            Assert.Equal(new[] { "South lot", "C7", "100" }, Parcel("A2"));
        }

        [Fact]
        public void EnclosedBlock_StopsAtABlockWithoutAttributes()
        {
            // Each of the two messages is answered by its own OK.
            var output = Run("LP_EnclosedBlock", "click PickPolygonBtn", "A1", "click PickBLockBtn", "C3", "OdtListCB=Parcels", "click ProcessBtn", "OK", "OK");
            Assert.Contains("The selected block does not contain any attributes. Please choose a different block.", output);
            Assert.Contains("Something went wrong. Please try again.", output);
            // A1's record is left as it was before the run.
            Assert.Equal(new[] { "P-1", "R1", "100" }, Parcel("A1"));
        }

        [Fact]
        public void AssetManager_SavesTheAssetAndExportsItsPolygonsWithTheirObjectData()
        {
            // The asset is saved to assets.xml, and the export shifts coordinates by an easting
            // offset of 500 and a northing offset of 1000.
            var output = Run("LP_AssetManager", "AssetTypeCB=Polygon", "ObjTypeCB=Polygon", "click PickBtn", "A1", "ObjectTableCBL=Parcels",
                "AssetNameTB=Parcels", "click AddAssetBtn", "click AddAssetBtn", "click SaveAssetBTN", InFolder("assets.xml"), "OK", "AssetLayerListCBL=Parcels",
                "EastingOffsetTB=500", "NorthingOffsetTB=1000", "click SetExportPathBtn", Folder, "click ProcessBTN", "OK");
            Assert.Contains("The shape files have been successfully saved.", output);
            var xml = System.Xml.Linq.XDocument.Load(InFolder("assets.xml"));
            // These are the Parcels table's fields as listed in the saved file.
            Assert.Equal(new[] { "Area", "Elevation", "Parcel name", "Zoning" }, xml.Descendants("Attributes").First().Elements().Select(e => e.Value));
            Assert.Equal(("Polygon", "PARCELS"), (xml.Descendants("Type").First().Value, xml.Descendants("LayerName").First().Value));
            Assert.Equal(new[] { "Parcels" }, xml.Descendants("ODTNameList").Single().Elements().Select(e => e.Value));
            var features = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(Folder, "ShapeFiles", "Parcels_Polygon.shp"));
            Assert.Equal(2, features.Length);
            // The second feature carries A2's values, in the order of the attributes.
            Assert.Equal(new[] { "100", "0", "P-2", "C2" }, features[1].Attributes.GetValues().Select(v => v.ToString().Trim()));
            var ring = features[1].Geometry.Coordinates;
            // The ring starts at 520,1000, which is 20,0 shifted by the offsets. Its 5 points are
            // four corners plus the closing repeat.
            Assert.Equal((520.0, 1000.0, 5), (ring[0].X, ring[0].Y, ring.Length));
            // Each checked asset is exported as its own kind, whichever asset is shown.
            Add(new Circle(new Point3d(5, 5, 0), Vector3d.ZAxis, 1) { Layer = "TREES" });
            // Trees comes first in the file, so the check below covers an asset other than the one
            // shown.
            var file = AssetFile("two.xml", Asset("Trees", "Point", "Circle", "TREES", ""), Asset("Parcels", "Polygon", "Polygon", "PARCELS", ""));
            Run("LP_AssetManager", "click LoadAssetListBTN", file, "AssetLayerListCBL=Trees|Parcels", "click SetExportPathBtn", Folder, "click ProcessBTN", "OK");
            var tree = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(Folder, "ShapeFiles", "Trees_Circle.shp")).Single();
            // A circle is exported as a point.
            Assert.IsType<NetTopologySuite.Geometries.Point>(tree.Geometry);
            // A cancelled load keeps the loaded file, Clear empties what it saves, and an asset
            // whose layer holds nothing isn't kept, so its name added again is listed.
            Run("LP_AssetManager", "click LoadAssetListBTN", file, "click LoadAssetListBTN", "", "click ClearAssetListBTN",
                "AssetTypeCB=Polygon", "ObjTypeCB=Polygon", "LayerCB=LABELS", "AssetNameTB=Lots", "click AddAssetBtn",
                "click PickBtn", "A1", "AssetNameTB=Lots", "click AddAssetBtn", "AssetLayerListCBL=Lots", "click SetExportPathBtn", Folder, "click ProcessBTN", "OK");
            // After the clear, two.xml, the file loaded before the cancelled load, lists only
            // Lots.
            Assert.Equal(new[] { "Lots" }, System.Xml.Linq.XDocument.Load(file).Root.Elements().Select(a => a.Element("Name").Value));
            // Lots is exported after the A1 pick gave it a layer with polygons on it.
            Assert.True(File.Exists(Path.Combine(Folder, "ShapeFiles", "Lots_Polygon.shp")));
            // A point and a 3D polyline are picked as the Point and 3D Polyline the lists offer.
            var point = Add(new DBPoint(new Point3d(5, 5, 0)));
            var pline = Add(new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(new[] { Point3d.Origin, new Point3d(10, 0, 1) }), false));
            output = Run("LP_AssetManager", "AssetTypeCB=Point", "click PickBtn", point, "AssetTypeCB=Polyline", "click PickBtn", pline);
            // Neither pick reports an unsupported type.
            Assert.DoesNotContain("is not supported", output);
        }

        /// <summary>An asset file as the asset manager saves it.</summary>
        private string AssetFile(string name, params CydeVio.Model.AssetModel[] assets)
        {
            // The file is written in the test folder and its path is returned for a load or file
            // pick.
            var path = InFolder(name);
            using (var writer = new StreamWriter(path))
                new System.Xml.Serialization.XmlSerializer(typeof(System.Collections.Generic.List<CydeVio.Model.AssetModel>)).Serialize(writer, assets.ToList());
            return path;
        }

        /// <summary>
        /// Attributes go into the asset object as a list, in the order given.
        /// </summary>
        private static CydeVio.Model.AssetModel Asset(string name, string assetType, string type, string layer, string block, params string[] attributes) =>
            new CydeVio.Model.AssetModel { Name = name, AssetType = assetType, assetObj = new CydeVio.Model.AssetObj { Type = type, LayerName = layer, BlockName = block, Attributes = attributes.ToList() } };

        [Fact]
        public void ExportAssets_WritesEveryAssetOfTheCheckedFiles()
        {
            // An open road, as a polyline and as a 3D polyline.
            var road = new[] { new Point3d(1180, 180, 10), new Point3d(1320, 180, 11), new Point3d(1480, 160, 12) };
            var pl = new Polyline { Layer = "ROADS" };
            // Each vertex keeps zero bulge and width, so the polyline stays straight and open.
            for (int i = 0; i < road.Length; i++) pl.AddVertexAt(i, new Point2d(road[i].X, road[i].Y), 0, 0, 0);
            Add(pl);
            Add(new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(road), false) { Layer = "ROADS" });
            // A closed pond whose closing segment, from (0,10) back to (0,0), is a half circle.
            var pond = new Polyline { Layer = "PONDS", Closed = true };
            // Bulge 1 makes a half circle with radius 5 around 0,5 from 0,10 to 0,0, which reaches
            // x = -5.
            foreach (var (x, y, i) in new[] { (0.0, 0.0, 0), (10, 0, 1), (10, 10, 2), (0, 10, 3) }) pond.AddVertexAt(i, new Point2d(x, y), i == 3 ? 1 : 0, 0, 0);
            Add(pond);
            // One file holds five assets of different kinds, and they are exported in one run.
            var file = AssetFile("lots.xml", Asset("Lots", "Point", "BlockReference", "LOTS", "LOT", "BlockName", "Position", "NAME", "ZONE"),
                Asset("Parcels", "Polygon", "Polygon", "PARCELS", "", "Area", "Elevation", "Zoning"),
                Asset("Roads", "Polyline", "Polyline", "ROADS", "", "Length"), Asset("Roads3D", "Polyline", "3D Polyline", "ROADS", "", "Length"),
                Asset("Ponds", "Polygon", "Polygon", "PONDS", ""));
            // The output folder is typed in rather than picked.
            var output = Run("LP_ExportAssets", "click AddFileBtn", file, "ExportPathTB=" + InFolder("out"), "click ExportBtn", "OK");
            Assert.Contains("The shape files have been successfully saved.", output);
            // Each file is named after the asset and its object type.
            var lots = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("out/Lots_BlockReference.shp"));
            // Features after the first are checked; there is one, at 25,3, with its block name and
            // attributes.
            Assert.Equal(new[] { (25.0, 3.0, "LOT", "South lot", "C7") }, lots.Skip(1).Select(f => (f.Geometry.Coordinate.X, f.Geometry.Coordinate.Y,
                f.Attributes["BlockName"].ToString(), f.Attributes["NAME"].ToString(), f.Attributes["ZONE"].ToString())));
            var parcels = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("out/Parcels_Polygon.shp"));
            Assert.Equal(new[] { "R1", "C2" }, parcels.Select(f => f.Attributes["Zoning"].ToString()));
            // The open road keeps its vertices in their order and stays open.
            var roads = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("out/Roads_Polyline.shp"));
            // The added road is the second feature, and its XY points match the vertices.
            Assert.Equal(road.Select(p => (p.X, p.Y)), roads[1].Geometry.Coordinates.Select(c => (c.X, c.Y)));
            var roads3D = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("out/Roads3D_3D Polyline.shp")).Single();
            // The 3D export keeps each vertex's Z of 10, 11 and 12.
            Assert.Equal(road.Select(p => (p.X, p.Y, p.Z)), roads3D.Geometry.Coordinates.Select(c => (c.X, c.Y, c.Z)));
            var pondRing = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("out/Ponds_Polygon.shp")).Single().Geometry.Coordinates;
            // A minimum X near -5 shows the arc was followed rather than cut by a chord; precision
            // 1 allows for the arc being split into points.
            Assert.Equal(-5, pondRing.Min(c => c.X), 1);
        }

        [Fact]
        public void ExportAssets_NeedsAFileAndReportsAnAssetWithNothingToExport()
        {
            // Nothing in the drawing is a Line on ROADS, so this asset has no features.
            var file = AssetFile("roads.xml", Asset("Roads", "Polyline", "Line", "ROADS", "", "Length"));
            // The first export, run before any file is added, is refused.
            var output = Run("LP_ExportAssets", "click ExportBtn", "OK", "click AddFileBtn", file, "ExportPathTB=" + InFolder("out"), "click ExportBtn", "OK");
            Assert.Contains("Please add the asset files for exporting shapefiles.", output);
            Assert.Contains("0 shape files saved. Not exported:\nRoads: Features list is empty or null.", output);
            // No shapefile is written for an asset without features.
            Assert.False(File.Exists(InFolder("out/Roads_Line.shp")));
        }

        [Fact]
        public void C3DExport_WritesTheAlignmentNetworkAndPointGroupShapefiles()
        {
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(ExampleFile("pipes.json")));
            var objects = (Newtonsoft.Json.Linq.JArray)json["objects"];
            ((Newtonsoft.Json.Linq.JArray)objects.First(o => (string)o["type"] == "DBDictionary")["children"]).Add(Newtonsoft.Json.Linq.JObject.Parse(
                @"{ ""type"": ""DBDictionary"", ""key"": ""AECC_POINT_GROUPS"", ""children"": [ { ""type"": ""PointGroup"", ""key"": ""Trees"", ""Name"": ""Trees"", ""IncludeNumbers"": ""1-2"" } ] }"));
            var modelSpace = (Newtonsoft.Json.Linq.JArray)objects.First(o => (string)o["type"] == "BlockTable")["children"][0]["children"];
            foreach (var o in Newtonsoft.Json.Linq.JArray.Parse(@"[
  { ""type"": ""Alignment"", ""handle"": ""600"", ""Name"": ""CL"", ""StartingStation"": 0, ""vertices"": [[0, 0], [100, 0]] },
  { ""type"": ""Profile"", ""handle"": ""601"", ""Name"": ""FG"", ""AlignmentId"": ""600"", ""ProfileType"": ""FG"", ""pvis"": [[0, 100], [50, 104], [100, 102]] },
  { ""type"": ""CogoPoint"", ""handle"": ""500"", ""PointNumber"": 1, ""RawDescription"": ""OAK"", ""Easting"": 10, ""Northing"": 5, ""Elevation"": 100 },
  { ""type"": ""CogoPoint"", ""handle"": ""501"", ""PointNumber"": 2, ""RawDescription"": ""ASH"", ""Easting"": 20, ""Northing"": 5, ""Elevation"": 101 },
  { ""type"": ""CogoPoint"", ""handle"": ""502"", ""PointNumber"": 3, ""RawDescription"": ""EP"", ""Easting"": 30, ""Northing"": 5, ""Elevation"": 102 }]")) modelSpace.Add(o);
            // Closes the drawing opened by the constructor before the built drawing is written and
            // opened.
            Host.Reset();
            File.WriteAllText(InFolder("c3d.json"), json.ToString());
            Db = Host.Open(InFolder("c3d.json")).Database;

            // The location shown, the drawing's folder, is accepted.
            var output = Run("LP_C3DEXPORT", "FileNameTB=Site", "AlignCGB=CL", "NtCGB=Storm Network", "PtGroupCGB=Trees",
                "XOffsetTB=100", "IntervalTB=25", "click ProcessBTN", "OK");
            Assert.Contains("The files have been successfully generated.", output);
            var align = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("Site Alignment - CL.shp")).Single();
            // X is station + 100, and Z comes from the profile: station 25 lies halfway from 100
            // to 104, giving 102, and station 75 gives 103.
            Assert.Equal(new[] { (100.0, 100.0), (125, 102), (150, 104), (175, 103), (200, 102) }, align.Geometry.Coordinates.Select(c => (c.X, c.Z)));
            // Field names are cut to the 10 characters that shapefile attribute names allow, so
            // Street Name becomes Street Nam.
            Assert.Equal(("CL", "100"), (align.Attributes["Street Nam"].ToString(), align.Attributes["Length"].ToString()));
            var pipes = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("Site Storm Network Pipe.shp"));
            // Both pipes have slope 0.01, rounded to 9 places to absorb floating error.
            Assert.Equal(new[] { ("P1", "MH1", "MH2", "98", 0.01), ("P2", "MH2", "MH3", "97.4", 0.01) }, pipes.Select(f => (f.Attributes["PipeName"].ToString(),
                f.Attributes["From MH"].ToString(), f.Attributes["To MH"].ToString(), f.Attributes["StartInver"].ToString(), Math.Round(double.Parse(f.Attributes["Slope"].ToString()), 9))));
            var structures = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("Site Storm Network Structure.shp"));
            Assert.Equal(new[] { ("MH1", 100.0), ("MH2", 150), ("MH3", 150) }, structures.Select(f => (f.Attributes["Str Name"].ToString(), f.Geometry.Coordinate.X)));
            var trees = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("Site - CogoPoint - Trees.shp"));
            // Point 3 is left out because it is not in the group. X is easting + 100, so 10
            // becomes 110.
            Assert.Equal(new[] { ("1", "OAK", 110.0), ("2", "ASH", 120) }, trees.Select(f => (f.Attributes["Number"].ToString(), f.Attributes["Descriptio"].ToString(), f.Geometry.Coordinate.X)));
        }

        [Fact]
        public void AssetManagerAndC3DExport_AskForWhatIsMissing()
        {
            // Picking with no asset type, processing with no layers checked and exporting with no
            // file name are each refused with their own message.
            var output = Run("LP_AssetManager", "click PickBtn", "OK", "click ProcessBTN", "OK", "LP_C3DEXPORT", "click ProcessBTN", "OK");
            Assert.Contains("Please select the Asset Type", output);
            Assert.Contains("Please select the asset layers for exporting shapefiles.", output);
            Assert.Contains("Please enter your file name.", output);
        }
    }
}
