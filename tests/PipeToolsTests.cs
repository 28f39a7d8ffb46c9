/*
 * Drives the pipe-network dialogs against a fresh copy of the pipes example and checks the parts
 * they change. Each test queues scripted lines with Host.Feed (control values, button clicks,
 * replies to the messages that follow), so the queue must be filled before ShowDialog plays it
 * against the form. Parts are then looked up by name in model space. The layer ini file lives
 * outside the test folder, so it is saved on construction and restored or removed on disposal.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using CydeVio.Forms;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The pipe-network tools, each form driven directly on a copy of example/pipes.json.</summary>
    public class PipeToolsTests : Drawing, IDisposable
    {
        /// <summary>Where ResetPipeNetworkLayers keeps its rows: in Settings when that folder exists.</summary>
        private readonly string layersIni = Path.Combine(Common.GlobalVariables.FennetiaQuavirenDirectory,
            Directory.Exists(Path.Combine(Common.GlobalVariables.FennetiaQuavirenDirectory, "Settings")) ? "Settings" : "", "PipeLayers.ini");
        /// <summary>
        /// Null when no ini existed before the test, which tells Dispose to delete the file instead
        /// of restoring it.
        /// </summary>
        private readonly string savedIni;

        public PipeToolsTests()
        {
            // The base constructor already opened points.json; this opens the pipe drawing in its
            // place.
            OpenExample("pipes.json");
            savedIni = File.Exists(layersIni) ? File.ReadAllText(layersIni) : null;
        }

        /// <summary>
        /// Hides the base Dispose; because the class lists IDisposable again, calls through the
        /// interface reach this method, which restores the ini before the base resets the host and
        /// deletes the folder.
        /// </summary>
        public new void Dispose()
        {
            if (savedIni != null) File.WriteAllText(layersIni, savedIni); else File.Delete(layersIni);
            base.Dispose();
        }

        /// <summary>
        /// Single throws when no part, or more than one, of type T has the name.
        /// </summary>
        private T Part<T>(string name) where T : Part => ModelSpace().OfType<T>().Single(p => p.Name == name);

        [Fact]
        public void GlobalInvertEdit_LowersCheckedPipesAndRefitsTheirStructures()
        {
            Host.Feed("NetworkCB=Storm Network", "PipeListCB=P1", "InvertAdjTB=-0.2", "click ProcessBtn", "OK");
            Host.ShowDialog(new GlobalInvertEdit());
            var p1 = Part<Pipe>("P1");
            // P1's start falls by the 0.2 adjustment from 98.15 to 97.95.
            Assert.Equal(97.95, p1.StartPoint.Z, 6);
            Assert.Equal(97.45, p1.EndPoint.Z, 6);
            Assert.Equal(97.625, Part<Pipe>("P2").StartPoint.Z, 6);
            Assert.Equal(97.8, Part<Structure>("MH1").SumpElevation, 6);
            Assert.Equal(97.3, Part<Structure>("MH2").SumpElevation, 6);
            Assert.Contains("Process is completed.", Host.Output);

            // A checked pipe with no structure at its start is lowered as well.
            OpenExample("pipes.json");
            // Detaching P1 from its start structure leaves only its end structure to refit.
            Part<Pipe>("P1").StartStructureId = ObjectId.Null;
            Host.Feed("NetworkCB=Storm Network", "PipeListCB=P1", "InvertAdjTB=-0.2", "click ProcessBtn", "OK");
            Host.ShowDialog(new GlobalInvertEdit());
            Assert.Equal(97.45, Part<Pipe>("P1").EndPoint.Z, 6);
            Assert.Equal(97.3, Part<Structure>("MH2").SumpElevation, 6);
        }

        [Fact]
        public void GlobalInvertEdit_AnAdjustmentThatIsNoNumberMovesNoPipe()
        {
            Host.Feed("NetworkCB=Storm Network", "PipeListCB=P1", "InvertAdjTB=-", "click ProcessBtn", "OK");
            Host.ShowDialog(new GlobalInvertEdit());
            // "-" does not parse as a number, so P1 keeps its invert of 98.15.
            Assert.Equal(98.15, Part<Pipe>("P1").StartPoint.Z, 6);
        }

        [Fact]
        public void FindReplacePipeParts_SwapsTheMatchingPipesFamilyAndSize()
        {
            Host.Feed("FindFamilyCB=Concrete Pipe", "FindPartCB=300 mm Concrete Pipe", "ReplaceFamilyCB=PVC Pipe", "ReplacePartCB=300 mm PVC Pipe", "click ProcessBtn", "done");
            Host.ShowDialog(new FindReplacePipeParts());
            var p1 = Part<Pipe>("P1");
            // The tuple checks family, size, material and wall thickness in one assertion.
            Assert.Equal(("PVC Pipe", "300 mm PVC Pipe", "PVC", 0.01), (p1.PartFamilyName, p1.PartSizeName, p1.Material, p1.WallThickness));
            Assert.Equal(("Concrete Pipe", "450 mm Concrete Pipe"), (Part<Pipe>("P2").PartFamilyName, Part<Pipe>("P2").PartSizeName));
            // Structures of the family but not of the find size stay as they are.
            OpenExample("pipes.json");
            Host.Feed("StrRB=true", "FindFamilyCB=Concentric Manhole", "FindPartCB=1200 mm Manhole", "ReplaceFamilyCB=Concentric Manhole", "ReplacePartCB=1200 mm Manhole", "click ProcessBtn", "done");
            Host.ShowDialog(new FindReplacePipeParts());
            // The 1200 mm find size matches none of the 1050 mm manholes, so every structure keeps
            // its size.
            Assert.All(ModelSpace().OfType<Structure>(), s => Assert.Equal("1050 mm Manhole", s.PartSizeName));
        }

        [Fact]
        public void ResetPipeNetworkLayers_MovesPartsAndSavesTheLayers()
        {
            Host.Feed("NetworkCB=Storm Network", "PipeCB=NEW-PIPE", "StructureCB=NEW-STR", "click RelayerPipeButton", "OK", "done");
            Host.ShowDialog(new ResetPipeNetworkLayers());
            Assert.All(ModelSpace().OfType<Pipe>(), p => Assert.Equal("NEW-PIPE", p.Layer));
            Assert.All(ModelSpace().OfType<Structure>(), s => Assert.Equal("NEW-STR", s.Layer));
            var net = ModelSpace().OfType<Network>().Single();
            Assert.Equal(("NEW-PIPE", "NEW-STR"), (net.PipePlanLayerName, net.StructurePlanLayerName));
            // The saved row joins network name, pipe layer and structure layer with commas.
            Assert.Contains("Storm Network,NEW-PIPE,NEW-STR", File.ReadAllText(layersIni));

            // In a drawing without pipe networks the dialog still opens.
            OpenExample("points.json");
            Host.Feed("done");
            Host.ShowDialog(new ResetPipeNetworkLayers());
            // With no network to pick, only the closing reply is fed.
            Assert.DoesNotContain("error", Host.Output);
        }
    }
}
