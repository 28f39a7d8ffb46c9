/*
 * Drives the view models of two pipe-data editors on the pipes example: NorriLix's PipeDataEditor
 * (under the Editor alias) and CydeVio's PipeDataManager. Each test selects a network or group,
 * calls the view model's commands in order (CreateNewGroup, AddObjects, SaveGroup, RemoveGroup),
 * then reads the drawing back. A fresh view model is built from a fresh Model each time so the
 * saved state is read. A group's first list holds its pipes and its second its structures. Part
 * picks are fed as handles and end with an empty answer.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using CydeVio.PipeDataManager;
using StandIn;
using Xunit;
using Editor = NorriLix.PipeDataEditor;

namespace Tests
{
    /// <summary>
    /// The pipe data editors' view models (NorriLix's PipeDataEditor palette, CydeVio's
    /// PipeDataManager view) driven on example/pipes.json: its Storm Network holds the group
    /// Trunk (P1, P2); P1 runs MH1 to MH2 (300 mm), P2 MH2 to MH3 (450 mm).
    /// </summary>
    public class PipeDataEditorTests : Drawing
    {
        /// <summary>
        /// Each test starts from its own copy of the example.
        /// </summary>
        public PipeDataEditorTests() { OpenExample("pipes.json"); }

        /// <summary>
        /// Finds a part by name and throws unless exactly one part of that type has it.
        /// </summary>
        private T Part<T>(string name) where T : Part => ModelSpace().OfType<T>().Single(p => p.Name == name);

        /// <summary>
        /// Index 0 gives the group's pipe rows and index 1 its structure rows.
        /// </summary>
        private static List<ComponentViewModel> Rows(GroupViewModel group, int list) => ((ComponentGroupViewModel)group.Items[list]).Components.ToList();

        /// <summary>
        /// Reads the group names as keys of the GROUPS dictionary in the network's extension
        /// dictionary, so it checks what was written to the drawing, not the view model.
        /// </summary>
        private string[] Groups() =>
            ((DBDictionary)((DBDictionary)ModelSpace().OfType<Network>().Single().ExtensionDictionary.GetObject(OpenMode.ForRead)).GetAt("GROUPS").GetObject(OpenMode.ForRead))
            .Cast<DBDictionaryEntry>().Select(e => e.Key).ToArray();

        [Fact]
        public void PipeDataEditor_GroupsARunEditsItAndWritesTheDrawing()
        {
            // P1 and P2 are queued for the AddObjects call below.
            Host.Feed("211", "212", "");
            var vm = new Editor.MainViewModel(new Editor.Model());
            var network = vm.Items.Single();
            // Nothing is selected yet, so Trunk is still the network's only group afterwards.
            vm.RemoveGroup();
            Assert.Equal("Trunk", network.Items.Single().Name);
            // CreateNewGroup works on the selected network, so the network is selected first.
            network.IsSelected = true;
            vm.CreateNewGroup();
            var group = (GroupViewModel)network.Items.Last();
            group.IsSelected = true;
            // Adding P1 and P2 also lists their structures, MH1 to MH3, in flow order.
            vm.AddObjects();
            Assert.Equal(new[] { "P1", "P2" }, Rows(group, 0).Select(r => r.Name.Value));
            Assert.Equal(new[] { "MH1", "MH2", "MH3" }, Rows(group, 1).Select(r => r.Name.Value));
            // The size is in millimetres. After saving, P1's part size becomes 450 mm.
            Rows(group, 0)[0].Size.Value = 450;
            // After saving, P2's end point lies at 96.9 + 0.225 = 97.125, half of its 450 mm
            // height above the invert.
            Rows(group, 0)[1].EndInvert.Value = 96.9;
            group.Name = "Outfall";
            vm.SaveGroup();
            // A structure's own surface is written, with no pipe changed.
            TinSurface.Create(Db, "EG");
            Rows(group, 1)[2].Surface.Value = "EG";
            // Only MH3's surface row changed in this second save.
            vm.SaveGroup();
            Assert.Equal("EG", Part<Structure>("MH3").RefSurfaceName);
            Rows(group, 1)[2].Rim.Value = 98.8;
            // A rim edit after the save marks the group unsaved again, and it is not written.
            Assert.True(group.SaveNeeded);
            // The drawing is saved and reopened, so the checks below read only what was written.
            Db.SaveAs(InFolder("saved.json"), DwgVersion.Current);
            Host.Reset();
            Db = Host.Open(InFolder("saved.json")).Database;

            var read = new Editor.MainViewModel(new Editor.Model());
            var saved = (GroupViewModel)read.Items.Single().Items.Single(g => g.Name == "Outfall");
            // The renamed group and its two pipes survive the reopen.
            Assert.Equal(new[] { "P1", "P2" }, Rows(saved, 0).Select(r => r.Name.Value));
            Assert.Equal("450 mm Concrete Pipe", Part<Pipe>("P1").PartSizeName);
            Assert.Equal(97.125, Part<Pipe>("P2").EndPoint.Z, 6);

            // A run from a pipe with no structure upstream (P1 freed from MH1) takes the next pipe.
            Part<Pipe>("P1").StartStructureId = ObjectId.Null;
            Host.Feed("211", "212", "");
            read.Items.Single().IsSelected = true;
            read.CreateNewGroup();
            var inlet = (GroupViewModel)read.Items.Single().Items.Last();
            inlet.IsSelected = true;
            // Without an upstream structure the run still starts at P1 and continues to P2.
            read.AddObjects();
            Assert.Equal(new[] { "P1", "P2" }, Rows(inlet, 0).Select(r => r.Name.Value));
            // Removing the last pipe leaves the new last pipe without a node drop.
            Rows(inlet, 0)[1].IsSelected = true;
            // RemoveObjects removes the selected row, P2.
            read.RemoveObjects();
            Assert.Null(Rows(inlet, 0).Single().NodeDrop.Value);

            // A pipe erased from the drawing drops out of its saved group, also once the drawing is saved.
            string[] outfall() => Rows((GroupViewModel)new Editor.MainViewModel(new Editor.Model()).Items.Single().Items.Single(g => g.Name == "Outfall"), 0).Select(r => r.Name.Value).ToArray();
            Part<Pipe>("P2").Erase();
            // After P2 is erased, the saved group lists only P1 without any new save.
            Assert.Equal(new[] { "P1" }, outfall());
            Db.SaveAs(InFolder("erased.json"), DwgVersion.Current);
            Host.Reset();
            Db = Host.Open(InFolder("erased.json")).Database;
            // The same holds after saving and reopening the drawing.
            Assert.Equal(new[] { "P1" }, outfall());
        }

        [Fact]
        public void PipeDataManager_GroupsARunEditsItAndWritesTheDrawing()
        {
            // Only P2 is picked. The empty answer ends the selection.
            Host.Feed("212", "");
            var vm = new MainViewModel(new Model());
            // No group is selected, so this call must not fail or write anything.
            vm.UpdateDrawing(); // no group selected: nothing to write
            var network = vm.Items.Single();
            network.Items.Single().IsSelected = true;
            // With Trunk selected, RemoveGroup acts on it, and P2 can then be added to the new
            // group.
            vm.RemoveGroup();
            network.IsSelected = true;
            vm.CreateNewGroup();
            var group = (GroupViewModel)network.Items.Last();
            group.IsSelected = true;
            vm.AddObjects();
            // A single pipe still brings in both of its structures.
            Assert.Equal(new[] { "MH2", "MH3" }, Rows(group, 1).Select(r => r.Name.Value));
            var p2 = Rows(group, 0).Single();
            p2.StartInvert.Value = 97.3;
            p2.Size.Value = 300;
            int asked = 0;
            // The first question is answered by cancelling and any later one by accepting. asked
            // counts how often the handler ran.
            vm.MessageBoxDisplayRequested += (o, e) => e.Cancel = asked++ == 0;
            p2.Name.Value = "P1"; // taken: declined once, the saved name comes back without asking again
            // The name that was refused goes back to P2, and only one question was raised.
            Assert.Equal(("P2", 1), (p2.Name.Value, asked));
            group.Name = "Branch";
            vm.SaveGroup();
            Rows(group, 1)[1].Rim.Value = 98.8;
            // The rim edit after the save leaves the group needing a save again.
            Assert.True(group.SaveNeeded);

            var read = new MainViewModel(new Model());
            var saved = (GroupViewModel)read.Items.Single().Items.Single(g => g.Name == "Branch");
            Assert.Equal("P2", Rows(saved, 0).Single().Name.Value);
            Assert.Equal("300 mm Concrete Pipe", Part<Pipe>("P2").PartSizeName);
            // P2's start point is 0.225 above the 97.3 invert that was entered.
            Assert.Equal(97.525, Part<Pipe>("P2").StartPoint.Z, 6);

            var p1 = Part<Pipe>("P1");
            (p1.StartPoint, p1.EndPoint, p1.StartStructureId, p1.EndStructureId) = (p1.EndPoint, p1.StartPoint, p1.EndStructureId, ObjectId.Null);
            Host.Feed("211", "");
            read.Items.Single().IsSelected = true;
            read.CreateNewGroup();
            var inlet = (GroupViewModel)read.Items.Single().Items.Last();
            inlet.IsSelected = true;
            read.AddObjects();
            // The end invert edited here belongs to P1's free end.
            Rows(inlet, 0).Single().EndInvert.Value = 97.4;
            read.SaveGroup();
            // After a save the edit is no longer marked modified.
            Assert.False(Rows(inlet, 0).Single().EndInvert.Modified);
        }

        [Fact]
        public void Editors_RefuseADuplicateGroupNameAndAPipeOfAnotherGroup()
        {
            var vm = new Editor.MainViewModel(new Editor.Model());
            var errors = new List<Error>();
            // Every error the view model reports is collected for the check below.
            vm.MessageBoxDisplayRequested += (o, e) => errors.Add(e.Error);
            var network = vm.Items.Single();
            network.IsSelected = true;
            vm.CreateNewGroup();
            var group = (GroupViewModel)network.Items.Last();
            group.IsSelected = true;
            // The name is already used by Trunk.
            group.Name = "Trunk";
            vm.SaveGroup();
            // The save reports exactly one error, the duplicate name.
            Assert.Equal(Error.GroupNameAlreadyExists, errors.Single());
            // The new group is still written, under its default name New Group.
            Assert.Equal(new[] { "Trunk", "New Group" }, Groups());

            // P1 (211) is picked and the OK dismisses the refusal message.
            Host.Feed("211", "OK", "");
            var manager = new MainViewModel(new Model());
            manager.Items.Single().IsSelected = true;
            manager.CreateNewGroup();
            var added = (GroupViewModel)manager.Items.Single().Items.Last();
            added.IsSelected = true;
            manager.AddObjects();
            // P1 is already in Trunk, so the manager refuses it.
            Assert.Contains("This part is already in another group!", Host.Output);
            // The refused pipe leaves the new group with no pipe rows.
            Assert.Empty(Rows(added, 0));
        }

        [Fact]
        public void PipeSizes_SwapsThePipeToTheChosenSize()
        {
            // The form works on the pipe set on SelectedPipe.
            var form = new Editor.PipeSizes { SelectedPipe = Part<Pipe>("P1") };
            // Picks the 450 mm size in the combo box and then clicks the process button.
            Host.Feed("PartSizeCB=450 mm Concrete Pipe", "click ProcessBTN");
            Host.ShowDialog(form);
            Assert.True(form.IsProcessSuccessful);
            // The swap also changes the pipe's inner height to 0.45.
            Assert.Equal(("450 mm Concrete Pipe", 0.45), (Part<Pipe>("P1").PartSizeName, Part<Pipe>("P1").InnerHeight));

            var p2 = new Editor.PipeSizes { SelectedPipe = Part<Pipe>("P2") };
            // No size is chosen for P2, and P2 keeps its 450 mm size.
            Host.Feed("click ProcessBTN");
            Host.ShowDialog(p2);
            Assert.Equal("450 mm Concrete Pipe", Part<Pipe>("P2").PartSizeName);
        }
    }
}
