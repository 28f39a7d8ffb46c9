using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Gis.Map;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The Map 3D tools (object data and shapefiles), run through their commands on example/map.json.</summary>
    public class Map3DToolsTests : Drawing
    {
        public Map3DToolsTests() { Host.Load(typeof(CydeVio.Map3DTools.XMLManager).Assembly); OpenExample("map.json"); }

        private ObjectId Id(string handle) => Db.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0);

        /// <summary>The values of the object's record of the Parcels table.</summary>
        private string[] Parcel(string handle) =>
            HostMapApplicationServices.Application.ActiveProject.ODTables["Parcels"]
                .GetObjectTableRecords(0, Id(handle), Autodesk.Gis.Map.Constants.OpenMode.OpenForRead, true).Single().Select(v => v.StrValue).ToArray();

        private string Attr(string handle, string tag) => Attribute((BlockReference)Id(handle).GetObject(OpenMode.ForRead), tag);

        [Fact]
        public void EnclosedText_WritesEachPolygonsTextIntoItsRecord()
        {
            var output = Run("LP_EnclosedText", "click PickPolyBtn", "A1", "TxtLayerCB=LABELS", "ODTListCB=Parcels", "ODPropCB=NAME", "click ProcessBtn", "OK");
            Assert.Contains("The process is done!", output);
            Assert.Equal(new[] { "Lot 1", "R1", "100" }, Parcel("A1"));
            Assert.Equal(new[] { "Lot 2", "C2", "100" }, Parcel("A2"));
        }

        [Fact]
        public void EnclosedText_CountsTextsThatDoNotFitARealFieldAndRefusesLayer0()
        {
            var output = Run("LP_EnclosedText", "click PickPolyBtn", "A1", "TxtLayerCB=0", "click ProcessBtn", "OK",
                "TxtLayerCB=LABELS", "ODTListCB=Parcels", "ODPropCB=AREA", "click ProcessBtn", "OK");
            Assert.Contains("Please select a text layer name", output);
            Assert.Contains("The data types of 2 fields in this project do not match the values of the selected text.", output);
            Assert.Equal(new[] { "P-1", "R1", "100" }, Parcel("A1"));
        }

        [Fact]
        public void UpdateBlockUsingOData_CopiesTheEnclosingPolygonsRecordIntoTheAttributes()
        {
            var output = Run("LP_UpdateBlockUsingOData", "click PickPolygonBtn", "A1", "click PickBLockBtn", "C1", "OdtListCB=Parcels", "click ProcessBtn", "OK");
            Assert.Contains("The process is done!", output);
            Assert.Equal(("P-1", "R1"), (Attr("C1", "NAME"), Attr("C1", "ZONE")));
            Assert.Equal(("P-2", "C2"), (Attr("C2", "NAME"), Attr("C2", "ZONE")));
        }

        [Fact]
        public void UpdateBlockUsingOData_RefusesAnOpenPolyline()
        {
            var output = Run("LP_UpdateBlockUsingOData", "click PickPolygonBtn", "A3", "OK");
            Assert.Contains("The selected polyline is not closed. Please select a closed polyline.", output);
        }

        [Fact]
        public void EnclosedBlock_WritesTheAttributesIntoTheEnclosingPolygonsRecord()
        {
            var output = Run("LP_EnclosedBlock", "click PickPolygonBtn", "A2", "click PickBLockBtn", "C1", "OdtListCB=Parcels", "click ProcessBtn", "OK");
            Assert.Contains("The process is done!", output);
            Assert.Equal(new[] { "North lot", "R5", "100" }, Parcel("A1"));
            Assert.Equal(new[] { "South lot", "C7", "100" }, Parcel("A2"));
        }

        [Fact]
        public void EnclosedBlock_StopsAtABlockWithoutAttributes()
        {
            var output = Run("LP_EnclosedBlock", "click PickPolygonBtn", "A1", "click PickBLockBtn", "C3", "OdtListCB=Parcels", "click ProcessBtn", "OK", "OK");
            Assert.Contains("The selected block does not contain any attributes. Please choose a different block.", output);
            Assert.Contains("Something went wrong. Please try again.", output);
            Assert.Equal(new[] { "P-1", "R1", "100" }, Parcel("A1"));
        }

        [Fact]
        public void AssetManager_SavesTheAssetAndExportsItsPolygonsWithTheirObjectData()
        {
            var output = Run("LP_AssetManager", "AssetTypeCB=Polygon", "ObjTypeCB=Polygon", "click PickBtn", "A1", "ObjectTableCBL=Parcels",
                "AssetNameTB=Parcels", "click AddAssetBtn", "click SaveAssetBTN", InFolder("assets.xml"), "OK", "AssetLayerListCBL=Parcels",
                "EastingOffsetTB=500", "NorthingOffsetTB=1000", "click SetExportPathBtn", Folder, "click ProcessBTN", "OK");
            Assert.Contains("The shape files have been successfully saved.", output);
            var xml = System.Xml.Linq.XDocument.Load(InFolder("assets.xml"));
            Assert.Equal(new[] { "Area", "Elevation", "Parcel name", "Zoning" }, xml.Descendants("Attributes").First().Elements().Select(e => e.Value));
            Assert.Equal(("Polygon", "PARCELS"), (xml.Descendants("Type").First().Value, xml.Descendants("LayerName").First().Value));
            var features = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(Path.Combine(Folder, "ShapeFiles", "Parcels_Polygon.shp"));
            Assert.Equal(2, features.Length);
            Assert.Equal(new[] { "100", "0", "P-2", "C2" }, features[1].Attributes.GetValues().Select(v => v.ToString().Trim()));
            var ring = features[1].Geometry.Coordinates;
            Assert.Equal((520.0, 1000.0, 5), (ring[0].X, ring[0].Y, ring.Length));
        }

        /// <summary>An asset file as the asset manager saves it.</summary>
        private string AssetFile(string name, params CydeVio.Model.AssetModel[] assets)
        {
            var path = InFolder(name);
            using (var writer = new StreamWriter(path))
                new System.Xml.Serialization.XmlSerializer(typeof(System.Collections.Generic.List<CydeVio.Model.AssetModel>)).Serialize(writer, assets.ToList());
            return path;
        }

        private static CydeVio.Model.AssetModel Asset(string name, string assetType, string type, string layer, string block, params string[] attributes) =>
            new CydeVio.Model.AssetModel { Name = name, AssetType = assetType, assetObj = new CydeVio.Model.AssetObj { Type = type, LayerName = layer, BlockName = block, Attributes = attributes.ToList() } };

        [Fact]
        public void ExportAssets_WritesEveryAssetOfTheCheckedFiles()
        {
            var file = AssetFile("lots.xml", Asset("Lots", "Point", "BlockReference", "LOTS", "LOT", "BlockName", "Position", "NAME", "ZONE"),
                Asset("Parcels", "Polygon", "Polygon", "PARCELS", "", "Area", "Elevation", "Zoning"));
            var output = Run("LP_ExportAssets", "click AddFileBtn", file, "ExportPathTB=" + InFolder("out"), "click ExportBtn", "OK");
            Assert.Contains("The shape files have been successfully saved.", output);
            var lots = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("out/Lots_BlockReference.shp"));
            Assert.Equal(new[] { (25.0, 3.0, "LOT", "South lot", "C7") }, lots.Skip(1).Select(f => (f.Geometry.Coordinate.X, f.Geometry.Coordinate.Y,
                f.Attributes["BlockName"].ToString(), f.Attributes["NAME"].ToString(), f.Attributes["ZONE"].ToString())));
            var parcels = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(InFolder("out/Parcels_Polygon.shp"));
            Assert.Equal(new[] { "R1", "C2" }, parcels.Select(f => f.Attributes["Zoning"].ToString()));
        }

        [Fact]
        public void ExportAssets_NeedsAFileAndReportsAnAssetWithNothingToExport()
        {
            var file = AssetFile("roads.xml", Asset("Roads", "Polyline", "Line", "ROADS", "", "Length"));
            var output = Run("LP_ExportAssets", "click ExportBtn", "OK", "click AddFileBtn", file, "ExportPathTB=" + InFolder("out"), "click ExportBtn", "OK");
            Assert.Contains("Please add the asset files for exporting shapefiles.", output);
            Assert.Contains("0 shape files saved. Not exported:\nRoads: Features list is empty or null.", output);
            Assert.False(File.Exists(InFolder("out/Roads_Line.shp")));
        }
    }
}
