/*
 * Registers the plug-in's commands with AutoCAD through CommandMethod attributes on a single
 * class. Most commands follow one path: some first call Common.LoginModel.CheckIfLoggedIn and
 * return if it fails, then each builds a Windows Forms dialog, shows it modally with
 * Application.ShowModalDialog and disposes of it once it closes, sending any caught exception to
 * the debugger output and the command line. A few commands call static routines or
 * Common.Functions directly instead of opening a form. The version command reads metadata from
 * three loaded assemblies. Two commands prompt for a pipe or structure, open it read-only in a
 * transaction and report the group name that Common.Functions returns for it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Common;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using DocumentCollection = Autodesk.AutoCAD.ApplicationServices.DocumentCollection;
using Exception = System.Exception;

using Autodesk.AutoCAD.Runtime;
using CydeVio.Forms;
using VELNODEX.MySoftware.Command_Line_Methods;
using CydeVio.Services;
using VELNODEX.MySoftware.Forms;


namespace VELNODEX.MySoftware
{
    /// <summary>
    /// Holds the command handlers as instance methods, so they share the two fields below, which
    /// get their values when the instance is constructed.
    /// </summary>
    class Commands
    {
        /// <summary>
        /// Editor of the document that was active when this instance was constructed; the dialog
        /// commands write caught exceptions here. Version, LISTPIPEGROUP and ObjectGroupName
        /// declare a local ed that hides this field and use the editor of the document active at
        /// call time instead.
        /// </summary>
        readonly Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// True only when the machine name equals this literal exactly, since string == is an
        /// ordinal, case-sensitive comparison. It is read once at construction and passed as the
        /// third argument of every CheckIfLoggedIn call below.
        /// </summary>
        readonly bool isLocalTesting = Environment.MachineName == "DEV-PC01";

        /// <summary>
        /// Unlike the gated commands below, this one runs no CheckIfLoggedIn call of its own before
        /// opening the login form.
        /// </summary>
        [CommandMethod("lp-Login", CommandFlags.Modal)]    // This command is used to show the login form

        public void ShowLoginFrm()
        {
            // The using block disposes of the form after ShowModalDialog returns, whether the
            // dialog closed normally or an exception was caught inside it.
            using (var frm = new FennetiaLoginFrm())
            {
                try
                {
                    // ShowModalDialog blocks until the form closes, so the command stays active
                    // for as long as the dialog is open.
                    Application.ShowModalDialog( frm);
                }
                catch (Exception ex)
                {
                    // The full ToString text, stack trace included, goes to both the debugger and
                    // the command line; the exception is then swallowed and the command ends
                    // normally.
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Lists name, version and last write time for the three named assemblies in one Windows
        /// Forms message box; it needs no login.
        /// </summary>
        [CommandMethod("lp-Version", CommandFlags.Modal)] // This command is used to show Message box for the version of the DLL

        public void Version()
        {
            // Reads the document active at call time; the local ed hides the field of the same
            // name for the rest of this method.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            try
            {
                List<string> versions = new List<string>();

                // Every assembly loaded into the current AppDomain is scanned, so any of the three
                // that has not been loaded yet is simply absent from the report.
                Assembly[] assembliesToFind = AppDomain.CurrentDomain.GetAssemblies();

                foreach (Assembly assembly in assembliesToFind)
                {
                    // Simple names are compared exactly and case-sensitively; a matching assembly
                    // appears once for each time it is loaded.
                    if ((assembly.GetName().Name.ToString() == "CydeVio") ||
                        (assembly.GetName().Name.ToString() == "Common") ||
                        (assembly.GetName().Name.ToString() == "NorriLix"))
                    {
                        // Location is the file path the assembly was loaded from, and both
                        // file-time reads below use it; if it is empty, those File calls throw and
                        // the catch below reports the error.
                        string location = assembly.Location;

                        // Get Version
                        System.Version version = assembly.GetName().Version;

                        // Get Creation Time
                        DateTime creationTime = File.GetCreationTime(location);

                        // Get Last Write Time
                        DateTime lastWriteTime = File.GetLastWriteTime(location);

                        // Format the information
                        string versionInfo = $"Assembly: {assembly.GetName().Name}\n" +
                                             $"Version: {version}\n" +
                                             $"Last Write Time: {lastWriteTime}\n";
                        // Entries are later joined with a blank line between them. For example,
                        // two matching assemblies give two three-line blocks separated by one
                        // empty line, and no match gives an empty message box.
                        versions.Add(versionInfo);
                    }
                }

                // Combine all version info into a single string
                string allVersions = string.Join("\n\n", versions);

                // Show the version info in a message box
                System.Windows.Forms.MessageBox.Show(allVersions, "DLL Versions", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (System.Exception ex)
            {
                // A failure, such as a file-time read error, is written to the debugger and the
                // command line, and no message box is shown.
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                ed.WriteMessage(ex.ToString());
            }
        }

        [CommandMethod("lp-ConvertAcadToAECC", CommandFlags.Modal)]
        public void ShowCATCFrm()
        {
            // The command returns without opening anything when CheckIfLoggedIn returns false;
            // required is true and the local-testing flag is passed through unchanged.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new ConvertAcadToAECC_FRM())
            {
                try
                {
                    Application.ShowModalDialog( frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-CreateAlignProfusingPoly", CommandFlags.Modal)]
        public void ShowCAProfsFrm()
        {
            // Same login gate as lp-ConvertAcadToAECC: the dialog is built only after the check
            // passes.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new CreateAlignProfs())
            {
                try
                {
                    Application.ShowModalDialog( frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-SumpFill", CommandFlags.Modal)]
        public void SumpFill()
        {
            // A new manager is created for each run, so nothing carries over between calls. This
            // method has no try/catch, so an exception from GetProfileViewParts is not caught
            // here.
            CydeVio.Services.SumpFillManager fillManager = new CydeVio.Services.SumpFillManager();
            fillManager.GetProfileViewParts();
        }
            
        /// <summary>
        /// Opens its dialog without any login check, like lp-LotGrader3DFeatureLines below.
        /// </summary>
        [CommandMethod("lp-LotGrader3DPoints", CommandFlags.Modal)]
        public void ShowLG3DPointsFrm()
        {
            using (var frm = new LotGrader3DPoints())
            {
                try
                {
                    Application.ShowModalDialog( frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-LotGrader3DFeatureLines", CommandFlags.Modal)]
        public void ShowLG3DFeatureLinesFrm()
        {
            // Same show-and-dispose pattern as the points variant above, with no login gate.
            using (var frm = new LotGrader3DFeaturelines())
            {
                try
                {
                    Application.ShowModalDialog( frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-SetAppPath", CommandFlags.Modal)]
        public void ShowSetAppPathFrm()
        {
            // Gated by the same login check before the dialog is created.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new SetAppPath())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-DrawProfileFlags", CommandFlags.Modal)]
        public void ShowProfileFlagsFrm()
        {
            // The login check runs before the form constructor, so no form object exists when the
            // check fails.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new DrawProfileFlag())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-PointSetup", CommandFlags.Modal)]
        public void ShowPointSetupFrm()
        {
            // Login-gated dialog command following the shared pattern.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new PointSetup())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-Create2DOffsets", CommandFlags.Modal)]
        public void ShowCreate2DOffsetsFrm()
        {
            // Login-gated, and the exception handling matches the other dialog commands.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new Create2DOffsets())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-Create3DOffsets", CommandFlags.Modal)]
        public void ShowCreate3DOffsetsFrm()
        {
            // Login-gated in the same way as the 2D offsets command above.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new Create3DOffsets())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-CreateSurfaceProfileMultiAligns", CommandFlags.Modal)]
        public void ShowCreateSurfaceProfileFromMultipleViews()
        {
            // Login-gated dialog; any failure inside the form surfaces through the catch below.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new CreateSurfProfilesMultiAligns())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-CreateProfileViewMultiAligns", CommandFlags.Modal)]
        public void ShowCreateProfileViewMultiAligns()
        {
            // Login-gated dialog command.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new CreateProfileViewMultiAligns())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-OffsetProfileToPoly", CommandFlags.Modal)]
        public void ShowOffsetProfileToPoly()
        {
            // Login-gated dialog command.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new OffsetProfileToPoly())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-DrawPlanFlag", CommandFlags.Modal)]
        public void DrawPlanFlag()
        {
            // Opens its dialog with no login check.
            using (var frm = new ImportProfFlagsPoints())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-PipeFeatureLine", CommandFlags.Modal)]
        public void PipeFeatureLine()
        {
            // Opens its dialog with no login check.
            using (var frm = new PIpeGroupFeatureLine())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-OffsetProfileToFeatureline", CommandFlags.Modal)]
        public void ShowOffsetProfileToFeatureline()
        {
            // Login-gated dialog command.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new OffsetProfileToFeatureline())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-RoadPVIS", CommandFlags.Modal)]
        public void ShowRoadPVIs()
        {
            // Login-gated dialog command.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new RoadPVIs())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-CaptureProfilePts", CommandFlags.Modal)]
        public void ShowCaptureProfilePts()
        {
            // Login-gated dialog command.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new CaptureProfilePoints())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-DrawIntersectionMarkers", CommandFlags.Modal)]
        public void ShowIntersectionMarkers()
        {
            // Login-gated dialog command.
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            using (var frm = new DrawIntersectionMarkers())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-CreateProfileFromPolyInPView", CommandFlags.Modal)]
        public void DoCreateProfileFromPolyInPView()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            // After the login check this calls a static routine directly rather than opening a
            // form; there is no try/catch in this method.
            CreateProfileFromPolyInPView.CreateProfFromPoly();
        }

        [CommandMethod("lp-CreateProfileFromFeatureLineInPView", CommandFlags.Modal)]
        public void DoCreateProfileFromFeatureLineInPView()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            // Same direct static call after the login check, for the feature-line case, with no
            // try/catch here.
            CreateProfileFromFeaturelineInPView.CreateProfFromFeatureLine();
        }

        [CommandMethod("lp-CreateFLineFromProfile", CommandFlags.Modal)]
        public void DoCreateFeaturelineFromProfile()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            // Login-gated direct call with no exception handling in this method.
            CreateFeaturelineFromProfile.CreateFLineFromProfile();
        }

        /// <summary>
        /// AutoCAD matches command names case-insensitively, so the upper-case prefix behaves the
        /// same as the lower-case "lp-" names.
        /// </summary>
        [CommandMethod("LP-CreateAlignProfUsingFLine", CommandFlags.Modal)]
        public void DoCreateAlignProfUsingFLine()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string userId, required: true, isLocalTesting)) return;

            CreateAlignProfUsingFline.Create();
        }

        [CommandMethod("lp-ResetPipeLayers", CommandFlags.Modal)]
        public void ResetPipeLayers()
        {
            // This and the pipe-network dialog commands that follow open their forms without a
            // login check.
            using (var frm = new ResetPipeNetworkLayers())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-SwapPipeParts", CommandFlags.Modal)]
        public void SwapPipeParts()
        {
            // No login gate; same show-and-dispose pattern.
            using (var frm = new SwapPipeParts())
            {
                try
                {
                    Application.ShowModalDialog( frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-FindReplacePipeParts", CommandFlags.Modal)]
        public void FindReplacePipeParts()
        {
            // No login gate; same show-and-dispose pattern.
            using (var frm = new FindReplacePipeParts())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-PipeDepthReport", CommandFlags.Modal)]
        public void PipeDepthReport()
        {
            // No login gate; same show-and-dispose pattern.
            using (var frm = new PipeDepthReport())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-RESIZESTRUCTURES", CommandFlags.Modal)]
        public void ResizeStructures()
        {
            // Each network from GetNetworkList is handled in turn: its structure list is fetched
            // and passed to ResizeAllStr. There is no login check and no try/catch, so an
            // exception in any network ends the command before the completion message appears.
            List<Autodesk.Civil.DatabaseServices.Network> networkList = Common.Functions.GetNetworkList();
            foreach(Autodesk.Civil.DatabaseServices.Network network in networkList)
            {
                List<Autodesk.Civil.DatabaseServices.Structure> strList = Common.Functions.GetStructureList(network);
                Common.Functions.ResizeAllStr(strList);
            }
            // With an empty network list the loop does nothing and this
            // message still appears.
            System.Windows.Forms.MessageBox.Show("The resizing is completed!");
        }

        [CommandMethod("LP-LISTPIPEGROUP", CommandFlags.Modal)]
        public void LISTPIPEGROUP()
        {
            // Takes the document active at call time; the local ed hides the field for this
            // method.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            // Only PromptStatus.Cancel ends this loop; any other non-OK status matches neither
            // branch and the prompt repeats.
            while (true)
            {
                // Prompt user to select a Pipe or Structure
                Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nPick The Part -> ");
                // The reject message is set before the allowed classes because the AutoCAD API
                // requires one to exist before AddAllowedClass is called.
                peo.SetRejectMessage("\nPlease select a Pipe or Structure.");
                // Passing true demands an exact class match, so only Pipe and Structure objects
                // pass the filter; other picks are rejected at the prompt with the message above.
                peo.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.Pipe), true);
                peo.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.Structure), true);

                Autodesk.AutoCAD.EditorInput.PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    // Each pick gets its own transaction, which only reads and is never committed;
                    // disposing of it at the end of the using block ends it with no changes to the
                    // drawing.
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            Autodesk.AutoCAD.DatabaseServices.ObjectId selectedObjId = per.ObjectId;
                            // The as cast yields null when the object is not an Entity, and null
                            // fails both type tests below, reaching the final else.
                            Autodesk.AutoCAD.DatabaseServices.Entity selectedEntity = tr.GetObject(selectedObjId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                            // Check if it's a pipe
                            if (selectedEntity is Autodesk.Civil.DatabaseServices.Pipe pipe)
                            {
                                // The owning network is opened read-only from the pipe's NetworkId
                                // and passed with the pipe to GetGroupNameOfPipe.
                                Autodesk.Civil.DatabaseServices.Network network = tr.GetObject(pipe.NetworkId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Network;

                                // Use the common function to get the group of the pipe
                                string groupName = Common.Functions.GetGroupNameOfPipe(network, pipe);

                                // A null or empty group name counts as no group.
                                if (!string.IsNullOrEmpty(groupName))
                                {
                                    System.Windows.Forms.MessageBox.Show("This pipe is part of group: " + groupName);
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("This pipe is not part of any group.");
                                }
                            }
                            // Check if it's a structure
                            else if (selectedEntity is Autodesk.Civil.DatabaseServices.Structure structure)
                            {
                                // Same lookup for a structure: its network comes from
                                // structure.NetworkId and the name comes from GetGroupNameOfStr.
                                Autodesk.Civil.DatabaseServices.Network network = tr.GetObject(structure.NetworkId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Network;

                                // Use the common function to get the group of the structure
                                string groupName = Common.Functions.GetGroupNameOfStr(network, structure);

                                // As with pipes, null or empty means the structure belongs to no
                                // group.
                                if (!string.IsNullOrEmpty(groupName))
                                {
                                    System.Windows.Forms.MessageBox.Show("This structure is part of group: " + groupName);
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("This structure is not part of any group.");
                                }
                            }
                            // Not a valid entity
                            else
                            {
                                // Reached only when the opened object matches neither type test.
                                System.Windows.Forms.MessageBox.Show("Selected entity is neither a pipe nor a structure.");
                            }
                        }
                        catch
                        {
                            // This bare catch takes any exception, discards its details and shows
                            // a generic message; the loop then prompts again, so one failed pick
                            // does not end the command.
                            System.Windows.Forms.MessageBox.Show("Something went wrong. Please try again.");
                        }
                    }
                }
                else if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
                {
                    break; // Exit loop if the user cancels the selection
                }
            }
        }

        [CommandMethod("lp-GlobalInvertEdit", CommandFlags.Modal)]
        public void GlobalInvertEdit()
        {
            // Opens its dialog with no login check.
            using (var frm = new GlobalInvertEdit())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        [CommandMethod("lp-ObjectGroupName", CommandFlags.Modal)]
        public void ObjectGroupName()
        {
            // Single-pick counterpart of LP-LISTPIPEGROUP: one prompt, the part's Name appears in
            // the result, and a non-OK prompt writes to the command line instead of prompting
            // again.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            // Prompt user to select a Pipe or Structure
            Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a part (Pipe or Structure): ");
            // As in LP-LISTPIPEGROUP, the reject message comes before AddAllowedClass, and exact
            // matching limits picks to Pipe and Structure objects.
            peo.SetRejectMessage("\nThe selected object is not a valid Pipe or Structure.");
            peo.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.Pipe), true);
            peo.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.Structure), true);

            Autodesk.AutoCAD.EditorInput.PromptEntityResult per = ed.GetEntity(peo);

            if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                // The transaction is used only to open the picked part and its network for
                // reading.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Autodesk.AutoCAD.DatabaseServices.ObjectId selectedObjId = per.ObjectId;
                        Autodesk.AutoCAD.DatabaseServices.Entity selectedEntity = tr.GetObject(selectedObjId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                        // A null here, meaning the object was not an Entity, skips all reporting
                        // without any message.
                        if (selectedEntity != null)
                        {
                            // Check if it is a Pipe
                            if (selectedEntity is Autodesk.Civil.DatabaseServices.Pipe pipe)
                            {
                                Autodesk.Civil.DatabaseServices.Network network = tr.GetObject(pipe.NetworkId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Network;
                                // The result is shown exactly as returned; a null or empty name
                                // still produces the sentence, ending at "is under group: " with
                                // nothing after it.
                                string groupResult = Common.Functions.GetGroupNameOfPipe(network, pipe);
                                // The leading "\n" shows as an empty first line in the Windows
                                // Forms message box.
                                System.Windows.Forms.MessageBox.Show("\n" + pipe.Name + " is under group: " + groupResult);
                            }
                            // Check if it is a Structure
                            else if (selectedEntity is Autodesk.Civil.DatabaseServices.Structure st)
                            {
                                Autodesk.Civil.DatabaseServices.Network network = tr.GetObject(st.NetworkId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Network;
                                // Structure branch: the network comes from st.NetworkId and the
                                // name from GetGroupNameOfStr, shown without an emptiness test.
                                string groupResult = Common.Functions.GetGroupNameOfStr(network, st);
                                System.Windows.Forms.MessageBox.Show("\n" + st.Name + " is under group: " + groupResult);
                            }
                            else
                            {
                                // This message goes to the command line rather than to a message
                                // box as the other results do.
                                ed.WriteMessage("\nSelected object does not match the required type.");
                            }
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        // Only AutoCAD runtime exceptions are caught here; any other exception
                        // type leaves the method without this message.
                        ed.WriteMessage("\nError: " + ex.Message);
                        tr.Abort();
                    }

                    tr.Commit();
                }
            }
            else
            {
                // Reached when the prompt is cancelled as well as for any other non-OK status.
                ed.WriteMessage("\nNo valid item selected. Please try again.");
            }
        }

    }
}
