/*
 * Runs the lp- pipe commands through the command dispatcher on a fresh copy of the pipes example,
 * then checks the messages they print and the structures they change. Each test answers prompts
 * through Run, picking parts by handle and dismissing messages with OK.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Civil.DatabaseServices;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The lp- pipe commands of the VELNODEX command class, run through the dispatcher on a copy of example/pipes.json.</summary>
    public class PipeCommandsTests : Drawing
    {
        /// <summary>
        /// Each test opens its own copy, so a resize made in one test can't be seen by another.
        /// </summary>
        public PipeCommandsTests()
        {
            OpenExample("pipes.json");
        }

        /// <summary>
        /// Looks a structure up by name and throws unless exactly one has that name.
        /// </summary>
        private Structure Str(string name) => ModelSpace().OfType<Structure>().Single(s => s.Name == name);

        [Fact]
        public void ResizeStructures_RefitsEachSumpToItsLowestInvert()
        {
            // The OK answer dismisses the completion message.
            var output = Run("lp-RESIZESTRUCTURES", "OK");
            // Inverts: P1 98.0 at MH1, 97.5 at MH2; P2 97.4 at MH2, 97.0 at MH3.
            Assert.Equal((98.0, 97.4, 97.0), (Math.Round(Str("MH1").SumpElevation, 6), Math.Round(Str("MH2").SumpElevation, 6), Math.Round(Str("MH3").SumpElevation, 6)));
            // The same text is checked in the output that Run returns.
            Assert.Contains("The resizing is completed!", output);
        }

        [Fact]
        public void ListPipeGroup_NamesTheGroupOfEachPickUntilCancelled()
        {
            // Picks P1 (211) and then MH1 (201), each answered with OK, until the cancel ends the
            // loop.
            var output = Run("LP-LISTPIPEGROUP", "211", "OK", "201", "OK", "*Cancel*");
            // P1 belongs to Trunk.
            Assert.Contains("This pipe is part of group: Trunk", output);
            // MH1 (201) gets the no-group message.
            Assert.Contains("This structure is not part of any group.", output);
        }

        [Fact]
        public void ObjectGroupName_ShowsThePartsGroupOrNothing()
        {
            Assert.Contains("P2 is under group: Trunk", Run("lp-ObjectGroupName", "212", "OK"));
            var output = Run("lp-ObjectGroupName", "203", "OK");
            // For MH3 the group name printed is empty, and the message still ends with a newline.
            Assert.Contains("MH3 is under group: \n", output);
            // A cancelled pick prints the no-selection message instead of a group name.
            Assert.Contains("No valid item selected.", Run("lp-ObjectGroupName", "*Cancel*"));
        }
    }
}
