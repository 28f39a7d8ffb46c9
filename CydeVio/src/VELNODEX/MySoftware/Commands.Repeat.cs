/*
 * Registers AutoCAD commands, most of which first call the shared login check and stop when it
 * returns false. After the check, a command either shows a form as a modal dialog or calls a
 * static routine that does the work. Each form is created in a using block, so it is disposed once
 * its dialog closes. An exception thrown while a form is shown is written to debug output and to
 * the command line instead of reaching AutoCAD. The class holds only an editor and a testing flag,
 * both set when AutoCAD creates an instance to run its commands.
 */
namespace VELNODEX.MySoftware
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.Civil.ApplicationServices;
    using Autodesk.Civil.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Colors;
    using Autodesk.AutoCAD.GraphicsInterface;
    using Exception = System.Exception;
    using Common;

    using System;
    using System.IO;
    using Newtonsoft.Json;
    using System.ComponentModel;
    using AdWin = Autodesk.Windows;
    using Autodesk.AutoCAD.Windows;
    using System.Diagnostics;
    using System.Windows.Forms;

    using LANDpoint_Points_And_Misc_Draw;
    using MySoftware.Command_Line_Methods;
    using MySoftware.Forms;
    using Application = Autodesk.AutoCAD.ApplicationServices.Application;
    using File = System.IO.File;
    using Microsoft.VisualBasic.Devices;

    using Settings = VELNODEX.Properties.Settings;
    using static MySoftware.Command_Line_Methods.GetAecSurfaces;
    using MySoftware.Classes;


    /// <summary>
    /// The command methods are instance methods, so AutoCAD creates an instance of this class for a
    /// document the first time one of these commands runs there. Both fields below are initialised
    /// at that moment.
    /// </summary>
    class Commands
    {
        /// <summary>
        /// Captured once, from whichever document is active at construction, and used only to print
        /// caught exceptions.
        /// </summary>
        readonly Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// True only when the machine name equals this exact string. The flag is forwarded as the
        /// third argument of each login check.
        /// </summary>
        readonly bool isLocalTesting = Environment.MachineName == "DEVWORKSTATION";

        /// <summary>
        /// Like every command here, this is registered with CommandFlags.Modal, so AutoCAD will not
        /// start it transparently inside another command. It shows its form with no login check
        /// ahead of it.
        /// </summary>
        [CommandMethod("lp-Login", CommandFlags.Modal)]
        public void ShowLoginFrm()
        {
            // The form is disposed on leaving the using block, whether the dialog closed normally
            // or threw.
            using (var frm = new FennetiaLoginFrm())
            {
                try
                {
                    // ShowModalDialog blocks until the user closes the form, so the using block
                    // ends only after that.
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    // The full exception text, stack trace included, goes both to the debug
                    // listener and to the command line, and the command then ends normally.
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }

        }
        [CommandMethod("lp-ConvertAcadToAECC", CommandFlags.Modal)]
        public void ShowCATCFrm()
        {

            // A false result ends the command before any form is created. The out string is
            // discarded, and the second argument is true in every call in this class.
            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            // Only ShowModalDialog sits inside the try, so an exception thrown by the form's
            // constructor is not caught here.
            using (var frm = new ConvertAcadToAECC_FRM())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Follows the same sequence as the command above: a login check, then a modal form whose
        /// display is wrapped in try/catch.
        /// </summary>
        [CommandMethod("lp-CreateAlignProfusingPoly", CommandFlags.Modal)]
        public void ShowCAProfsFrm()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.CreateAlignProfs())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Guarded by the login check, and on a false result no form object is ever created.
        /// </summary>
        [CommandMethod("lp-LotGrader3DPoints", CommandFlags.Modal)]
        public void ShowLG3DPointsFrm()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.LotGrader3DPoints())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Shows its form directly, with no login check before it.
        /// </summary>
        [CommandMethod("lp-LotGrader3DFeatureLines", CommandFlags.Modal)]
        public void ShowLG3DFeatureLinesFrm()
        {

            using (var frm = new MySoftware.Forms.LotGrader3DFeaturelines())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }

        /// <summary>
        /// This form can be reached only after the login check returns true.
        /// </summary>
        [CommandMethod("lp-SetAppPath", CommandFlags.Modal)]
        public void ShowSetAppPathFrm()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.SetAppPath())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Same gate and modal pattern as above, and exceptions are reported rather than rethrown.
        /// </summary>
        [CommandMethod("lp-DrawProfileFlags", CommandFlags.Modal)]
        public void ShowProfileFlagsFrm()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.DrawProfileFlags())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// The form is constructed only after the login check passes, and it is disposed when its
        /// dialog closes.
        /// </summary>
        [CommandMethod("lp-PointSetup", CommandFlags.Modal)]
        public void ShowPointSetupFrm()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new PointSetup())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        [CommandMethod("lp-Create2DOffsets", CommandFlags.Modal)]
        public void ShowCreate2DOffsetsFrm()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.Create2DOffsets())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        [CommandMethod("lp-Create3DOffsets", CommandFlags.Modal)]
        public void ShowCreate3DOffsetsFrm()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.Create3DOffsets())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// The method name differs from the command name, and AutoCAD reaches the method only
        /// through the string in the attribute.
        /// </summary>
        [CommandMethod("lp-CreateSurfaceProfileMultiAligns", CommandFlags.Modal)]
        public void ShowCreateSurfaceProfileFromMultipleViews()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.CreateSurfProfilesMultiAligns())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// The same pattern applies here: a login check, a modal form and reported exceptions.
        /// </summary>
        [CommandMethod("lp-CreateProfileViewMultiAligns", CommandFlags.Modal)]
        public void ShowCreateProfileViewMultiAligns()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.CreateProfileViewMultiAligns())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        [CommandMethod("lp-OffsetProfileToPoly", CommandFlags.Modal)]
        public void ShowOffsetProfileToPoly()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.OffsetProfileToPoly())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        [CommandMethod("lp-OffsetProfileToFeatureline", CommandFlags.Modal)]
        public void ShowOffsetProfileToFeatureline()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.OffsetProfileToFeatureline())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// The login check precedes the form, as in the other form commands.
        /// </summary>
        [CommandMethod("lp-RoadPVIS", CommandFlags.Modal)]
        public void ShowRoadPVIs()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.RoadPVIs())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        [CommandMethod("lp-CaptureProfilePts", CommandFlags.Modal)]
        public void ShowCaptureProfilePts()
        {

            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.CaptureProfilePoints())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// An exception raised while this dialog is open is printed and swallowed here, so the
        /// command itself ends without error.
        /// </summary>
        [CommandMethod("lp-DrawIntersectionMarkers", CommandFlags.Modal)]
        public void ShowIntersectionMarkers()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            using (var frm = new MySoftware.Forms.DrawIntersectionMarkers())
            {
                try
                {
                    Application.ShowModalDialog(frm);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                    ed.WriteMessage(ex.ToString());
                }
            }
        }
        /// <summary>
        /// The commands from here on call a static routine directly instead of showing a form.
        /// </summary>
        [CommandMethod("lp-CreateProfileFromPolyInPView", CommandFlags.Modal)]
        public void DoCreateProfileFromPolyInPView()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            // No try/catch surrounds this call, so an exception from the routine is not caught in
            // this method.
            CreateProfileFromPolyInPView.CreateProfFromPoly();
        }
        [CommandMethod("lp-CreateProfileFromFeatureLineInPView", CommandFlags.Modal)]
        public void DoCreateProfileFromFeatureLineInPView()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            // Runs only after a true login check, and any exception passes straight out of the
            // command.
            CreateProfileFromFeaturelineInPView.CreateProfFromFeatureLine();

        }
        [CommandMethod("lp-CreateFLineFromProfile", CommandFlags.Modal)]
        public void DoCreateFeaturelineFromProfile()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            // As with the two commands above, the routine is called with no arguments and without
            // a try/catch.
            CreateFeaturelineFromProfile.CreateFLineFromProfile();
        }
        /// <summary>
        /// This command name starts with upper-case LP, and AutoCAD matches command names without
        /// regard to case.
        /// </summary>
        [CommandMethod("LP-CreateAlignProfUsingFLine", CommandFlags.Modal)]
        public void DoCreateAlignProfUsingFLine()
        {
            if (!Common.LoginModel.CheckIfLoggedIn(out string _, true, isLocalTesting))
                return;

            // This is the last of the direct-call commands, and like the others it does nothing
            // when the login check fails.
            CreateAlignProfUsingFline.Create();
        }
    }
}
