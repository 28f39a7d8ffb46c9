using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace QuaviRen
{
    /// <summary>
    /// Pipe size helpers (missing from the first commit; written for it, after
    /// CydeVio.PipeDataManager.PipeTools).
    /// </summary>
    public class PipeTools
    {
        /// <summary>
        /// Swaps the pipe to the size of its own family whose inner diameter is newSize millimetres.
        /// Returns false when the family has no such size.
        /// </summary>
        public static bool SwapPipeSize(Database db, Pipe pipe, int newSize)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                PartFamily family = tr.GetObject(pipe.PartFamilyId, OpenMode.ForRead) as PartFamily;
                for (int i = 0; i < family.PartSizeCount; i++)
                {
                    PartSize size = tr.GetObject(family[i], OpenMode.ForRead) as PartSize;
                    if ((double)size.SizeDataRecord.GetDataFieldBy(PartContextType.PipeInnerDiameter).Value == newSize)
                    {
                        pipe.SwapPartFamilyAndSize(family.ObjectId, size.ObjectId);
                        tr.Commit();
                        return true;
                    }
                }
                tr.Commit();
            }
            return false;
        }
    }
}
