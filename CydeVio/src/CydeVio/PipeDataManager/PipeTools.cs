/*
 * Helpers that work with a Civil 3D pipe's catalog part family. GetPipePartFamily reads the family
 * id from the pipe's COM object through late binding and opens that family; the other two methods
 * build on it. GetPipeSizes walks every size in the family and returns (width, height) pairs.
 * SwapPipeSize walks the same sizes, looks for one whose inner dimension equals the requested
 * value, and swaps the pipe to it. Each method opens its own transaction, and GetPipePartFamily
 * always uses the active document's database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;


namespace CydeVio.PipeDataManager
{
    public class PipeTools
    {
        /// <summary>
        /// Returns true when a matching size was found and swapped, and false when the loop ran
        /// through all PartSizeCount sizes without a match. The counter i is declared outside the
        /// loop so its final value tells the two cases apart: with 5 sizes and a match at index 2,
        /// i stays 2; with no match it reaches 5. Both branches try the inner-diameter field first,
        /// and isDia picks the fallback when that read throws: height when true, width when false.
        /// </summary>
        public static bool SwapPipeSize(Database db, Pipe pipe, int newSize, bool isDia)
        {
            PartFamily partFamily = GetPipePartFamily(pipe);
            int i = 0;
            int sizeCount = 0;
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                partFamily = tran.GetObject(partFamily.Id, OpenMode.ForRead) as PartFamily;
                sizeCount = partFamily.PartSizeCount;
                for (; i < sizeCount; i++)
                {
                    PartSize partSize = tran.GetObject(partFamily[i], OpenMode.ForRead) as PartSize;
                    PartDataField pipeData;
                    if (isDia)
                    {
                        try
                        {
                            pipeData = partSize.SizeDataRecord.GetDataFieldBy(PartContextType.PipeInnerDiameter); // for circular sizes (Horizontal Ellipse pipe sizes)
                        }
                        catch
                        {
                            pipeData = partSize.SizeDataRecord.GetDataFieldBy(PartContextType.PipeInnerHeight);  // for circular sizes
                        }
                    }
                    else
                    {
                        try
                        {
                            pipeData = partSize.SizeDataRecord.GetDataFieldBy(PartContextType.PipeInnerDiameter); // for vertical ellipse sizes
                        }
                        catch
                        {
                            pipeData = partSize.SizeDataRecord.GetDataFieldBy(PartContextType.PipeInnerWidth); // for rectangular sizes
                        }
                    }
                    // Value is unboxed to double and compared exactly with the integer newSize, so
                    // a catalog value of 300.0 matches 300 but 300.5 matches nothing.
                    if ((double)pipeData.Value == newSize)
                    {
                        // The swap happens inside the transaction, which is committed whether or
                        // not a size matched.
                        pipe.SwapPartFamilyAndSize(partFamily.ObjectId, partSize.ObjectId);
                        break;
                    }
                }
                tran.Commit();
            }

            if (i == sizeCount)
            {
                return false;
            }
            else
                return true;

        }
        /// <summary>
        /// Builds one (width, height) pair for each size in the pipe's family, in catalog order.
        /// The pipe's own shape picks which fields are read. When its inner width equals its inner
        /// height, each size's inner diameter fills both halves of the pair. Otherwise the size's
        /// inner width and inner height are read separately. A size without those fields is
        /// reported in a dialog and skipped, so the list can be shorter than PartSizeCount. An
        /// AutoCAD runtime error shows a dialog and returns null.
        /// </summary>
        public static List<(double width, double height)> GetPipeSizes(Pipe pipe)
        {
            var pipeSizes = new List<(double width, double height)>();

            PartFamily partFamily = GetPipePartFamily(pipe);
            // Throws, instead of showing a dialog, when no family was found; this happens before
            // any transaction is opened.
            if (partFamily == null)
                throw new SystemException("Part family is null");
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                var db = doc.Database;

                using (var tran = db.TransactionManager.StartTransaction())
                {
                    partFamily = tran.GetObject(partFamily.Id, OpenMode.ForRead) as PartFamily;
                    for (var i = 0; i < partFamily.PartSizeCount; i++)
                    {
                        // Reopens the family in this transaction on each pass, so the indexer
                        // reads from an object opened here.
                        partFamily =
                            tran.GetObject(partFamily.Id, OpenMode.ForRead) as PartFamily;

                        var partSize =
                            tran.GetObject(partFamily[i], OpenMode.ForRead) as PartSize;

                        try
                        {
                            // edge case for horizontal/vertical pipes
                            if (pipe.InnerDiameterOrWidth == pipe.InnerHeight)
                            {
                                var diameter =
                                    partSize.SizeDataRecord.GetDataFieldBy(PartContextType.PipeInnerDiameter);

                                if (diameter != null)
                                {
                                    pipeSizes.Add(((double)diameter.Value, (double)diameter.Value));
                                }
                                else
                                {
                                    MessageBox.Show("Pipe dimensions data not found.");
                                }
                            }
                            else
                            {
                                var width =
                                    partSize.SizeDataRecord.GetDataFieldBy(PartContextType.PipeInnerWidth);
                                var height =
                                    partSize.SizeDataRecord.GetDataFieldBy(PartContextType.PipeInnerHeight);
                                if (width != null && height != null)
                                {
                                    var widthValue = (double)width.Value;
                                    var heightValue = (double)height.Value;
                                    pipeSizes.Add((widthValue, heightValue));
                                }
                                else
                                {
                                    MessageBox.Show("Pipe dimensions data not found.");
                                }
                            }
                        }
                        catch (ArgumentException ex)
                        {
                            // An ArgumentException for one size is shown, that size is skipped,
                            // and the loop goes on with the next size.
                            MessageBox.Show(ex.Message);
                        }
                    }

                    tran.Commit();
                }
                return pipeSizes;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return null;
            }
        }


        /// <summary>
        /// Reads the pipe's PartFamily property from its COM object by late-bound reflection,
        /// converts the returned COM object to an ObjectId, and opens the family for read. Returns
        /// null when that object does not open as a PartFamily.
        /// </summary>
        public static PartFamily GetPipePartFamily(Pipe pipe)
        {
            PartFamily partFamily = null;
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var pipeObj = pipe.AcadObject;

                var pipeType = pipeObj.GetType();

                //gets the value of the custom property PartFamily from the pipe object
                var value = pipeType.InvokeMember("PartFamily", System.Reflection.BindingFlags.GetProperty, null, pipeObj, new object[] { });

                //cast the object as an ObjectId
                var objectId = DBObject.FromAcadObject(value);

                //get the object from database and cast as a part family
                partFamily = tr.GetObject(objectId, OpenMode.ForRead) as PartFamily;
                tr.Commit();
            }
            return partFamily;
        }
    }

}
