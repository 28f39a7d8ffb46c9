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
    }
}
