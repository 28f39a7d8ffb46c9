/*
 * Six command methods follow one pattern: each builds its form inside a using block, shows it with
 * ShowModalDialog so the command waits until the user closes it, and then disposes the form. Any
 * exception raised while a dialog runs is written to the debugger output and to the editor held in
 * the ed field. The methods here only open dialogs and report errors; they do not read the drawing
 * or return a value.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using System;
using System.Diagnostics;
using Autodesk.Gis.Map.Project;
using NetTopologySuite.Geometries;
using System.Windows.Forms;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map;
using Autodesk.Gis.Map.Utilities;
using Autodesk.Gis.Map.Constants;
using NetTopologySuite.IO;
using Color = Autodesk.AutoCAD.Colors.Color;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using ColorConverter = System.Windows.Media.ColorConverter;
using System.Windows.Media;
using CydeVio.Map3DTools;
using Autodesk.AutoCAD.Runtime;


namespace CydeVio.Map3DTools
{
    class Command
    {
        private PaletteSet _ps = null;
        /// <summary>
        /// This is read once, when the instance is created, from whichever document is active at
        /// that moment. Every catch block below writes to this editor instead of looking it up
        /// again.
        /// </summary>
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        [Autodesk.AutoCAD.Runtime.CommandMethod("LP_AssetManager")]
        public void AssetManager()
        {

            // The using block disposes the form after ShowModalDialog returns. The form is
            // constructed before the try, so an exception thrown by its constructor is not caught
            // here.
            using (var windowsForm = new AssetManager())
            {


                try
                {

                    // ShowModalDialog makes the AutoCAD main window the form's owner and does not
                    // return until the form closes.
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(windowsForm);
                }
                catch (System.Exception e)
                {
                    // ToString gives the exception type, message and stack trace, and the same
                    // text goes both to the debugger and to the command line.
                    Debug.WriteLine(e.ToString()); ed.WriteMessage(e.ToString());

                }

            }

        }
        /// <summary>
        /// This follows the same steps as AssetManager (construct, show modally, dispose, report)
        /// but opens the UpdateBlocksUsingOData form.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("LP_UpdateBlockUsingOData")]
        public void UpdateBlockUsingOData()
        {

            using (var windowsForm = new UpdateBlocksUsingOData())
            {


                try
                {

                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(windowsForm);
                }
                catch (System.Exception e)
                {
                    Debug.WriteLine(e.ToString()); ed.WriteMessage(e.ToString());

                }

            }

        }
        /// <summary>
        /// This follows the same pattern and opens BatchExportSHP.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("LP_ExportAssets")]
        public void ExportAssets()
        {

            using (var windowsForm = new BatchExportSHP())
            {


                try
                {

                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(windowsForm);
                }
                catch (System.Exception e)
                {
                    Debug.WriteLine(e.ToString()); ed.WriteMessage(e.ToString());

                }

            }

        }
        /// <summary>
        /// The command name LP_C3DEXPORT differs from the form it opens, GenerateShapeFile.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("LP_C3DEXPORT")]
        public void C3DExport()
        {

            using (var windowsForm = new GenerateShapeFile())
            {


                try
                {

                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(windowsForm);
                }
                catch (System.Exception e)
                {
                    Debug.WriteLine(e.ToString()); ed.WriteMessage(e.ToString());

                }

            }

        }
        /// <summary>
        /// The method and the form class share the name EnclosedText. Inside the method, new
        /// EnclosedText() resolves to the type.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("LP_EnclosedText")]
        public void EnclosedText()
        {

            using (var windowsForm = new EnclosedText())
            {


                try
                {

                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(windowsForm);
                }
                catch (System.Exception e)
                {
                    Debug.WriteLine(e.ToString()); ed.WriteMessage(e.ToString());

                }

            }

        }

        /// <summary>
        /// As with EnclosedText, new EnclosedBlock() here resolves to the form class, not to this
        /// method.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("LP_EnclosedBlock")]
        public void EnclosedBlock()
        {

            using (var windowsForm = new EnclosedBlock())
            {


                try
                {

                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(windowsForm);
                }
                catch (System.Exception e)
                {
                    Debug.WriteLine(e.ToString()); ed.WriteMessage(e.ToString());

                }

            }

        }


    }
}
