/*
 * Keeps a table that links the pipes of a Civil 3D pipe network to a list of chosen fields, and
 * moves its values between the drawing, mapping files and Excel workbooks. Each row is keyed by
 * its first two values, the start and end structure names, which SearchForPipe matches against the
 * pipes of the network named in networkName to find a pipe handle. GenerateNetworkData fills rows
 * from the drawing and ReadSheet fills them from a sheet. UpdateDrawing writes edited rows back,
 * skipping values that ComparePipeAndField finds already equal. Drawing values and imported
 * numbers share the same formats (two or three decimals, sizes with none), so plain string
 * equality decides whether a field changed. Export and import do their Excel work on
 * BackgroundWorker threads that report into one shared progress dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using Ac = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcCmTx = Autodesk.AutoCAD.Colors.ColorMethod;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcWnd = Autodesk.AutoCAD.Windows;

using Ecl = Autodesk.Civil;
using CivApp = Autodesk.Civil.ApplicationServices;
using CivDb = Autodesk.Civil.DatabaseServices;
using Excel = Microsoft.Office.Interop.Excel;
using RuntimeServices = System.Runtime.InteropServices;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButton = System.Windows.Forms.MessageBoxButtons;
using MessageBoxImage = System.Windows.Forms.MessageBoxIcon;

namespace NorriLix.DesignConnect
{
    public class Model
    {
        //GENERAL
        //================================================================================
        private Controller controller;
        /// <summary>
        /// Each export or import call replaces its worker. CopyDataToSheet and ReadSheet report
        /// progress through these with a null-conditional call, so they also run when no worker has
        /// been created yet.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _exportWorker;
        private System.ComponentModel.BackgroundWorker _importWorker;
        // dynamic: a field of a WPF window type stops the class loading where WPF is missing (Mono)
        private dynamic _progressBar;
        /// <summary>
        /// Every field name that a mapping file line or a sheet header may carry. Names outside
        /// this set abort a mapping load and are skipped on import.
        /// </summary>
        private string[] fieldOpts;
        /// <summary>
        /// Column names of the table, in column order. Index 0 and 1 hold "Start MH" and "End MH",
        /// the keys SearchForPipe reads. The constructor and LoadMappingFromFile put them first,
        /// and Clear, RemoveField and ReadSheet keep them. Entries added by AddField stay "" until
        /// UpdateField names them.
        /// </summary>
        private List<string> _fieldNames;
        /// <summary>
        /// One DataItem per pipe or sheet row, whose data array lines up with _fieldNames by index.
        /// It is null until GenerateNetworkData or ReadSheet runs, and an empty array after Clear.
        /// </summary>
        public DataItem[] rows { get; set; }
        /// <summary>
        /// The network that UpdateDrawing and ReadSheet pass to SearchForPipe. It must name an
        /// existing network before those run, or no row will match a pipe.
        /// </summary>
        public string networkName { get; set; }
        public string partsListName { get; set; }
        public string stormLayerPrefix { get; set; }
        public string sanitaryLayerPrefix { get; set; }

        //DOUBLE CLICK ACTIONS
        //================================================================================
        public Model(Controller controller)
        {
            // The controller gives access to the view, which places the dialogs and whose
            // Dispatcher moves window work onto the UI thread during export and import.
            this.controller = controller;
            // Includes the two key names as well as the optional fields, so a mapping line or
            // header naming a key also passes validation. The order here has no effect on the
            // column order of the table.
            fieldOpts = new string[] { 
                "Start MH", "Start RIM", "Start Invert", "End MH", "End RIM", "End Invert", "Length", "Slope", "Size", 
                "HGL Down", "HGL Up", "Area", "RunOff CoEff", "Units", "Population", "Alignment" };
            // A new table starts with only the two key columns.
            _fieldNames = new List<string>();
            _fieldNames.Add("Start MH");
            _fieldNames.Add("End MH");
            // RemoveField checks rows for null. UpdateDrawing and SearchForPipe index into rows
            // and need it filled first.
            rows = null;
        }

        public void Clear()
        {
            // Drops every optional column but leaves the two keys. Unlike RemoveField, this loop
            // does not trim the rows, because they are replaced as a whole below.
            while (_fieldNames.Count > 2) {
                _fieldNames.RemoveAt(_fieldNames.Count - 1);
            }
            // An empty array rather than null, so loops over rows run zero times.
            rows = new DataItem[] { };
            networkName = "";
            partsListName = "";
        }

        public void AddField()
        {
            // Adds only a placeholder column name, and the rows keep their current length.
            // UpdateDrawing and CopyDataToSheet walk each row by its own data length.
            _fieldNames.Add("");
        }

        public void RemoveField()
        {
            // The guard keeps the two key columns. Each row is then rebuilt one value shorter by
            // dropping its last value, so row data stays aligned with the shortened field list; a
            // row of 5 values becomes 4.
            if (_fieldNames.Count > 2) {
                _fieldNames.RemoveAt(_fieldNames.Count - 1);
                if (rows != null)
                {
                    foreach (DataItem item in rows)
                    {
                        var itemData = item.data;
                        string[] newItemData = new string[itemData.Length - 1];
                        for (int i = 0; i < newItemData.Length; i++)
                        {
                            newItemData[i] = itemData[i];
                        }
                        item.data = newItemData;
                    }
                }
            }
        }

        public void UpdateField(int columnInd, string newFieldName)
        {
            // columnInd is a 0-based index into _fieldNames. An index outside the list makes the
            // List indexer throw ArgumentOutOfRangeException.
            _fieldNames[columnInd] = newFieldName;
        }

        public string[] GetFieldNames()
        {
            // ToArray returns a copy, so callers who edit the array do not change the field list.
            return _fieldNames.ToArray();
        }

        public string[] GetAvailableNetworks()
        {
            // Get the current document and database, and start a transaction
            CivApp.CivilDocument civDoc = CivApp.CivilApplication.ActiveDocument;
            AcEd.Editor ed = AcAp.DocumentManager.MdiActiveDocument.Editor;
            AcDb.Database db = AcAp.DocumentManager.MdiActiveDocument.Database;

            //get list of networks
            List<String> netNames = new List<String>();
            // Opens each network read-only inside one transaction just to read its name. Names
            // come back in the order GetPipeNetworkIds yields them, and a drawing with no networks
            // gives an empty array.
            using (AcDb.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                AcDb.ObjectIdCollection netIds = civDoc.GetPipeNetworkIds();
                foreach (AcDb.ObjectId id in netIds)
                {
                    CivDb.Network network = acTrans.GetObject(id, AcDb.OpenMode.ForRead) as CivDb.Network;
                    netNames.Add(network.Name);
                }
                acTrans.Commit();
            }
            return netNames.ToArray();
        }

        public string GetPipeHandleString(string networkName, int rowInd)
        {
            // Each call runs a full search of the network. UpdateDrawing calls this once per row.
            return SearchForPipe(networkName, rowInd).PipeHandleStr;
        }

        public string GetPipeDashSuffix(string networkName, int rowInd)
        {
            // Returns "" unless the row's end name matched only after a dash suffix was added.
            return SearchForPipe(networkName, rowInd).DashSuffix;
        }

        /// <summary>
        /// Finds the pipe in the named network whose start and end structure names equal the first
        /// two values of rows[rowInd], so rows must already hold that index. The returned handle is
        /// "" when no pipe matches or no network has that name.
        /// </summary>
        public PipeSearchResult SearchForPipe(string networkName, int rowInd)
        {
            // Get the current document and database, and start a transaction
            CivApp.CivilDocument civDoc = CivApp.CivilApplication.ActiveDocument;
            AcEd.Editor ed = AcAp.DocumentManager.MdiActiveDocument.Editor;
            AcDb.Database db = AcAp.DocumentManager.MdiActiveDocument.Database;

            // Find handle of pipe with info specified by rows[rowInd].data
            string pipeHandleStr = "";
            string dashSuffix = "";
            string pipeStartMH = rows[rowInd].data[0];
            string pipeEndMH = rows[rowInd].data[1];
            using (AcDb.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                AcDb.ObjectIdCollection netIds = civDoc.GetPipeNetworkIds();
                foreach (AcDb.ObjectId id in netIds)
                {
                    CivDb.Network network = acTrans.GetObject(id, AcDb.OpenMode.ForRead) as CivDb.Network;
                    // Network names must match exactly. When no network has the name, the loops
                    // end with an empty handle.
                    if (network.Name == networkName)
                    {
                        AcDb.ObjectIdCollection pipeIds = network.GetPipeIds();
                        foreach (AcDb.ObjectId pipeId in pipeIds)
                        {
                            CivDb.Pipe curPipe = acTrans.GetObject(pipeId, AcDb.OpenMode.ForRead) as CivDb.Pipe;
                            // A pipe with no structure at an end gets "-", the same placeholder
                            // GenerateNetworkData writes. A row that holds "-" at that end can
                            // therefore match it.
                            string curPipeStartMH = "-";
                            string curPipeEndMH = "-";
                            if (curPipe.StartStructureId != AcDb.ObjectId.Null)
                            {
                                CivDb.Structure curPipeStartStruct = acTrans.GetObject(curPipe.StartStructureId, AcDb.OpenMode.ForRead) as CivDb.Structure;
                                curPipeStartMH = curPipeStartStruct.Name;
                            }
                            if (curPipe.EndStructureId != AcDb.ObjectId.Null)
                            {
                                CivDb.Structure curPipeEndStruct = acTrans.GetObject(curPipe.EndStructureId, AcDb.OpenMode.ForRead) as CivDb.Structure;
                                curPipeEndMH = curPipeEndStruct.Name;
                            }

                            // Both names are compared with exact, case-sensitive string equality.
                            if (curPipeStartMH == pipeStartMH)
                            {
                                if (curPipeEndMH == pipeEndMH)
                                {
                                    pipeHandleStr = curPipe.Handle.ToString();
                                    break;
                                }
                                else if (Settings.Default.DashSuffixEnabled)
                                {
                                    // Setting is enabled and pipe names didn't match -- check for dash suffix
                                    int dashInd = GetDashNameIndex(curPipeEndMH);
                                    // With DashSuffixEnabled on, a pipe whose start matches but
                                    // whose end does not is tried again with the text from the
                                    // last dash of its end name. For a row end "MH7" and a pipe
                                    // end "MH7-A", the suffix is "-A", the row name becomes
                                    // "MH7-A" and the two match.
                                    if (dashInd != -1)
                                    {
                                        // Found a dash suffix -- try matching again
                                        dashSuffix = curPipeEndMH.Substring(dashInd);
                                        pipeEndMH += dashSuffix;
                                        if (curPipeEndMH == pipeEndMH)
                                        {
                                            pipeHandleStr = curPipe.Handle.ToString();
                                            break;
                                        }
                                        else
                                        {
                                            // When the retry fails, the suffix is cleared, so a
                                            // pipe that did not match leaves no suffix in the
                                            // result.
                                            dashSuffix = "";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                acTrans.Commit();
            }
            return new PipeSearchResult() { PipeHandleStr = pipeHandleStr, DashSuffix = dashSuffix };
        }

        /// <summary>
        /// Reads one field from the pipe in the same format GenerateNetworkData uses and compares
        /// it with the row value by exact string equality. pipeHandleStr must name an existing
        /// object, because it is turned into an ObjectId through the database's handle lookup.
        /// </summary>
        public bool ComparePipeAndField(string pipeHandleStr, string fieldName, string fieldVal)
        {
            // Get the current document and database, and start a transaction
            CivApp.CivilDocument civDoc = CivApp.CivilApplication.ActiveDocument;
            AcEd.Editor ed = AcAp.DocumentManager.MdiActiveDocument.Editor;
            AcDb.Database db = AcAp.DocumentManager.MdiActiveDocument.Database;

            // Find value specified by fieldName from pipe specified by pipeHandleStr and return result of comparison
            string pipeFieldVal = "-";
            var pipeHandle = MiscUtil.ConvertStringToHandle(pipeHandleStr);
            var pipeId = db.GetObjectId(false, pipeHandle, 0);
            using (AcDb.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                CivDb.Pipe curPipe = acTrans.GetObject(pipeId, AcDb.OpenMode.ForRead) as CivDb.Pipe;
                // The tag is read here only for the three tag fields below.
                var pipeTag = TagUtil.GetTagFromPipe(ed, db, curPipe, AcDb.OpenMode.ForRead);
                CivDb.Structure startStruct = null;
                CivDb.Structure endStruct = null;
                if (curPipe.StartStructureId != AcDb.ObjectId.Null)
                {
                    startStruct = acTrans.GetObject(curPipe.StartStructureId, AcDb.OpenMode.ForRead) as CivDb.Structure;
                }
                if (curPipe.EndStructureId != AcDb.ObjectId.Null)
                {
                    endStruct = acTrans.GetObject(curPipe.EndStructureId, AcDb.OpenMode.ForRead) as CivDb.Structure;
                }

                // Names with no case here ("Start MH", "End MH", "Area" or any other) leave "-".
                // Such a field counts as equal only when the row also holds "-".
                switch (fieldName)
                {
                    case "Start RIM":
                        if (startStruct != null)
                        {
                            // The rim comes straight from the structure with two decimals. A pipe
                            // with no start structure keeps "-".
                            pipeFieldVal = startStruct.RimElevation.ToString("N2");
                        }
                        break;
                    case "Start Invert":
                        // The invert is the pipe point's Z minus half the inner diameter or width.
                        // Z 101.50 with width 0.30 gives 101.35, written with three decimals as
                        // "101.350" using the current culture's separators.
                        pipeFieldVal = (curPipe.StartPoint.Z - (curPipe.InnerDiameterOrWidth * 0.5)).ToString("N3");
                        break;
                    case "End RIM":
                        if (endStruct != null)
                        {
                            pipeFieldVal = endStruct.RimElevation.ToString("N2");
                        }
                        break;
                    case "End Invert":
                        pipeFieldVal = (curPipe.EndPoint.Z - (curPipe.InnerDiameterOrWidth * 0.5)).ToString("N3");
                        break;
                    case "Length":
                        pipeFieldVal = (curPipe.Length2DCenterToCenter).ToString("N2");
                        break;
                    case "Slope":
                        // Slope is stored as a ratio and shown as a percent, so 0.015 becomes
                        // "1.50".
                        pipeFieldVal = (curPipe.Slope * 100.0).ToString("N2");
                        break;
                    case "Size":
                        // Width times 1000 with no decimals, so 0.3 becomes "300".
                        pipeFieldVal = (curPipe.InnerDiameterOrWidth * 1000.0).ToString("N0");
                        break;
                    case "HGL Down":
                        pipeFieldVal = (curPipe.HydraulicGradeLineDown).ToString("N3");
                        break;
                    case "HGL Up":
                        pipeFieldVal = (curPipe.HydraulicGradeLineUp).ToString("N3");
                        break;
                    case "RunOff CoEff":
                        if (pipeTag != null)
                        {
                            var runoffCoeffValStr = TagUtil.GetTagRunoffCoeff(db, pipeTag);
                            if (runoffCoeffValStr != "")
                            {
                                pipeFieldVal = runoffCoeffValStr;
                            }
                        }
                        break;
                    case "Units":
                        if (pipeTag != null)
                        {
                            var unitsValStr = TagUtil.GetTagUnits(db, pipeTag);
                            if (unitsValStr != "")
                            {
                                pipeFieldVal = unitsValStr;
                            }
                        }
                        break;
                    case "Population":
                        if (pipeTag != null)
                        {
                            var populationValStr = TagUtil.GetTagPopulation(db, pipeTag);
                            if (populationValStr != "")
                            {
                                pipeFieldVal = populationValStr;
                            }
                        }
                        break;
                    case "Alignment":
                        pipeFieldVal = curPipe.RefAlignmentName;
                        break;
                }
                acTrans.Commit();
            }
            if (fieldVal == pipeFieldVal)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds rows from every pipe of the named network, with one value per current field
        /// name in field order. It returns null and leaves rows unchanged when no network has that
        /// name.
        /// </summary>
        public DataItem[] GenerateNetworkData(string networkName)
        {
            // Get the current document and database, and start a transaction
            CivApp.CivilDocument civDoc = CivApp.CivilApplication.ActiveDocument;
            AcEd.Editor ed = AcAp.DocumentManager.MdiActiveDocument.Editor;
            AcDb.Database db = AcAp.DocumentManager.MdiActiveDocument.Database;

            List<DataItem> dataItemList = new List<DataItem>();
            using (AcDb.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                //get network by name
                var pipeIdList = new List<AcDb.ObjectId>();
                CivDb.Network network = null;
                var networkIds = civDoc.GetPipeNetworkIds();
                foreach (AcDb.ObjectId id in networkIds)
                {
                    network = acTrans.GetObject(id, AcDb.OpenMode.ForRead) as CivDb.Network;
                    if (network.Name == networkName)
                    {
                        break;
                    }
                    // Reset here so that a loop that finds no match leaves network null.
                    network = null;
                }
                if (network == null) return null;

                //get pipe ids
                var pipeIds = network.GetPipeIds();
                foreach (AcDb.ObjectId pipeId in pipeIds)
                {
                    pipeIdList.Add(pipeId);
                }

                //get pipe props
                if (pipeIdList.Count > 0)
                {
                    foreach (AcDb.ObjectId pipeId in pipeIdList)
                    {
                        CivDb.Pipe pipe = acTrans.GetObject(pipeId, AcDb.OpenMode.ForRead) as CivDb.Pipe;
                        var tag = TagUtil.GetTagFromPipe(ed, db, pipe, AcDb.OpenMode.ForRead);
                        CivDb.Structure startStructure = null;
                        CivDb.Structure endStructure = null;

                        //get start structure
                        if (pipe.StartStructureId != AcDb.ObjectId.Null)
                        {
                            startStructure = acTrans.GetObject(pipe.StartStructureId, AcDb.OpenMode.ForRead) as CivDb.Structure;
                        }

                        //get end structure
                        if (pipe.EndStructureId != AcDb.ObjectId.Null)
                        {
                            endStructure = acTrans.GetObject(pipe.EndStructureId, AcDb.OpenMode.ForRead) as CivDb.Structure;
                        }

                        //get values
                        List<string> fieldData = new List<string>();
                        // A value stays "-" when its structure or tag is missing, when a tag value
                        // is "", or when the field name is "" or unknown. Every row therefore gets
                        // exactly one value per entry in _fieldNames.
                        foreach (var fieldName in _fieldNames)
                        {
                            string fieldVal = "-";
                            switch (fieldName)
                            {
                                case "Start MH":
                                    if (startStructure != null)
                                    {
                                        fieldVal = startStructure.Name;
                                    }
                                    break;
                                case "Start RIM":
                                    if (startStructure != null)
                                    {
                                        // Two decimals, so a rim of 102.456 is stored as "102.46".
                                        fieldVal = startStructure.RimElevation.ToString("N2");
                                    }
                                    break;
                                case "Start Invert":
                                    fieldVal = (pipe.StartPoint.Z - (pipe.InnerDiameterOrWidth * 0.5)).ToString("N3");
                                    break;
                                case "End MH":
                                    if (endStructure != null)
                                    {
                                        fieldVal = endStructure.Name;
                                    }
                                    break;
                                case "End RIM":
                                    if (endStructure != null)
                                    {
                                        fieldVal = endStructure.RimElevation.ToString("N2");
                                    }
                                    break;
                                case "End Invert":
                                    fieldVal = (pipe.EndPoint.Z - (pipe.InnerDiameterOrWidth * 0.5)).ToString("N3");
                                    break;
                                case "Length":
                                    fieldVal = (pipe.Length2DCenterToCenter).ToString("N2");
                                    break;
                                case "Slope":
                                    fieldVal = (pipe.Slope * 100.0).ToString("N2");
                                    break;
                                case "Size":
                                    fieldVal = (pipe.InnerDiameterOrWidth * 1000.0).ToString("N0");
                                    break;
                                case "HGL Down":
                                    fieldVal = (pipe.HydraulicGradeLineDown).ToString("N3");
                                    break;
                                case "HGL Up":
                                    fieldVal = (pipe.HydraulicGradeLineUp).ToString("N3");
                                    break;
                                case "Alignment":
                                    fieldVal = (pipe.RefAlignmentName);
                                    break;
                                case "Area":
                                    if (tag != null)
                                    {
                                        // Tag values come back from TagUtil as strings and are
                                        // kept as they are. An empty string counts as missing.
                                        var areaValStr = TagUtil.GetTagArea(db, tag);
                                        if (areaValStr != "")
                                        {
                                            fieldVal = areaValStr;
                                        }
                                    }
                                    break;
                                case "RunOff CoEff":
                                    if (tag != null)
                                    {
                                        var runoffCoeffValStr = TagUtil.GetTagRunoffCoeff(db, tag);
                                        if (runoffCoeffValStr != "")
                                        {
                                            fieldVal = runoffCoeffValStr;
                                        }
                                    }
                                    break;
                                case "Units":
                                    if (tag != null)
                                    {
                                        var unitsValStr = TagUtil.GetTagUnits(db, tag);
                                        if (unitsValStr != "")
                                        {
                                            fieldVal = unitsValStr;
                                        }
                                    }
                                    break;
                                case "Population":
                                    if (tag != null)
                                    {
                                        var populationValStr = TagUtil.GetTagPopulation(db, tag);
                                        if (populationValStr != "")
                                        {
                                            fieldVal = populationValStr;
                                        }
                                    }
                                    break;
                            }
                            fieldData.Add(fieldVal);
                        }
                        var dataItem = new DataItem(fieldData.ToArray());
                        // Exists marks rows that came from a pipe or matched one. ReadSheet sets
                        // it false for rows with no match.
                        dataItem.Exists = true;
                        dataItemList.Add(dataItem);
                    }
                }
                acTrans.Commit();
            }
            // The table is stored as well as returned, so later searches, UpdateDrawing and export
            // all work on it.
            rows = dataItemList.ToArray();
            return rows;
        }

        /// <summary>
        /// Writes each row back to its pipe and structures inside one transaction that is committed
        /// at the end. Rows with no matching pipe in networkName are skipped. Only fields whose row
        /// value differs from the drawing are written, and a message box reports the counts.
        /// </summary>
        public void UpdateDrawing()
        {
            // Get the current document and database, and start a transaction
            CivApp.CivilDocument civDoc = CivApp.CivilApplication.ActiveDocument;
            AcEd.Editor ed = AcAp.DocumentManager.MdiActiveDocument.Editor;
            AcDb.Database db = AcAp.DocumentManager.MdiActiveDocument.Database;

            // Makes the reference-object warning appear at most once per call rather than once per
            // field.
            bool wasNetAlreadyWarnedAboutRefObj = false;

            //track updates for statusbar
            int totalFieldUpdates = 0;
            int totalPipeUpdates = 0;

            using (AcDb.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // rows must not be null here.
                for (int rowInd = 0; rowInd < rows.Length; rowInd++)
                {
                    //get selected row
                    string pipeHandleStr = GetPipeHandleString(networkName, rowInd);
                    // An empty handle means SearchForPipe found no pipe for this row's two names.
                    if (pipeHandleStr == "") continue;

                    //get corresponding pipe
                    var pipeHandle = MiscUtil.ConvertStringToHandle(pipeHandleStr);
                    var pipeId = db.GetObjectId(false, pipeHandle, 0);
                    // The pipe and its structures open for write because rim, point and hydraulic
                    // values may be set. The tag is requested read-only for TagUtil.
                    CivDb.Pipe curPipe = acTrans.GetObject(pipeId, AcDb.OpenMode.ForWrite) as CivDb.Pipe;
                    var pipeTag = TagUtil.GetTagFromPipe(ed, db, curPipe, AcDb.OpenMode.ForRead);
                    CivDb.Structure startStruct = null;
                    CivDb.Structure endStruct = null;
                    if (curPipe.StartStructureId != AcDb.ObjectId.Null)
                    {
                        startStruct = acTrans.GetObject(curPipe.StartStructureId, AcDb.OpenMode.ForWrite) as CivDb.Structure;
                    }
                    if (curPipe.EndStructureId != AcDb.ObjectId.Null)
                    {
                        endStruct = acTrans.GetObject(curPipe.EndStructureId, AcDb.OpenMode.ForWrite) as CivDb.Structure;
                    }

                    //track field updates for each pipe loop
                    int curFieldUpdates = 0;

                    //starting with 2nd column
                    int fieldInd = 2;
                    // Starts at index 2 because 0 and 1 are the key names that find the pipe, and
                    // they are never written. The loop runs to the row's own data length and reads
                    // the field name at the same index.
                    while(fieldInd < rows[rowInd].data.Length)
                    {
                        string fieldName = _fieldNames[fieldInd];
                        string fieldVal = rows[rowInd].data[fieldInd];

                        //skip field update if values are the same
                        if (ComparePipeAndField(pipeHandleStr, fieldName, fieldVal)) {
                            // Equal values skip both the geometry update and the tag update. Each
                            // comparison opens its own transaction nested inside this one.
                            fieldInd++;
                            continue;
                        }

                        //update fields
                        if (!curPipe.IsReferenceObject)
                        {
                            switch (fieldName)
                            {
                                case "Start RIM":
                                    double startRim;
                                    // A value that fails TryParse leaves the field unchanged and
                                    // uncounted. A rim also needs its structure to exist.
                                    if (startStruct != null && double.TryParse(fieldVal, out startRim))
                                    {
                                        startStruct.RimElevation = startRim;
                                        curFieldUpdates++;
                                    }
                                    break;
                                case "Start Invert":
                                    double startInvert;
                                    bool didParsedStartInv = double.TryParse(fieldVal, out startInvert);
                                    if (didParsedStartInv)
                                    {
                                        var oldPipeStartPoint = curPipe.StartPoint;
                                        // Reverses the invert formula: Z is set to the invert plus
                                        // half the width, so an invert of 101.35 on a 0.30 pipe
                                        // puts Z at 101.50. X and Y are kept.
                                        curPipe.StartPoint = new AcGe.Point3d(oldPipeStartPoint.X, oldPipeStartPoint.Y, startInvert + (curPipe.InnerDiameterOrWidth * 0.5));
                                        curFieldUpdates++;
                                    }
                                    break;
                                case "End RIM":
                                    double endRim;
                                    if (endStruct != null && double.TryParse(fieldVal, out endRim))
                                    {
                                        endStruct.RimElevation = endRim;
                                        curFieldUpdates++;
                                    }
                                    break;
                                case "End Invert":
                                    double endInvert;
                                    bool didParsedEndInv = double.TryParse(fieldVal, out endInvert);
                                    if (didParsedEndInv)
                                    {
                                        var oldPipeEndPoint = curPipe.EndPoint;
                                        curPipe.EndPoint = new AcGe.Point3d(oldPipeEndPoint.X, oldPipeEndPoint.Y, endInvert + (curPipe.InnerDiameterOrWidth * 0.5));
                                        curFieldUpdates++;
                                    }
                                    break;
                                case "Slope":
                                    double newPipeSlopePercent;
                                    bool didParsedSlope = double.TryParse(fieldVal, out newPipeSlopePercent);
                                    if (didParsedSlope)
                                    {
                                        // The percent becomes a ratio, and the end elevation is
                                        // worked out from the current start Z. A start Z of
                                        // 100.00, a 2D length of 50 and 2 % give an end Z of 100 −
                                        // 50 × 0.02 = 99.00. Only the end moves. Because columns
                                        // run in order, a Slope column after "End Invert"
                                        // overrides it, and an earlier "Start Invert" feeds into
                                        // it.
                                        var newPipeSlope = newPipeSlopePercent / 100.0;
                                        var startPipeElev = curPipe.StartPoint.Z;
                                        var pipeLen = curPipe.Length2DCenterToCenter;
                                        var newPipeEndElev = startPipeElev - (pipeLen * newPipeSlope);
                                        curPipe.EndPoint = new AcGe.Point3d(curPipe.EndPoint.X, curPipe.EndPoint.Y, newPipeEndElev);
                                        curFieldUpdates++;
                                    }
                                    break;
                                case "Size":
                                    double newPipeDiamMM;
                                    bool didParsedDiam = double.TryParse(fieldVal, out newPipeDiamMM);
                                    if (didParsedDiam)
                                    {
                                        // The parsed value is cast to int, dropping any fraction
                                        // (300.9 becomes 300), before it goes to SwapPipeSize.
                                        CydeVio.PipeDataManager.PipeTools.SwapPipeSize(db, curPipe, (int)newPipeDiamMM, false);
                                        curFieldUpdates++;
                                    }
                                    break;
                                case "HGL Down":
                                    double newPipeHGLDown;
                                    bool didParsedHGLDown = double.TryParse(fieldVal, out newPipeHGLDown);
                                    if (didParsedHGLDown)
                                    {
                                        curPipe.HydraulicGradeLineDown = newPipeHGLDown;
                                        curFieldUpdates++;
                                    }
                                    break;
                                case "HGL Up":
                                    double newPipeHGLUp;
                                    bool didParsedHGLUp = double.TryParse(fieldVal, out newPipeHGLUp);
                                    if (didParsedHGLUp)
                                    {
                                        curPipe.HydraulicGradeLineUp = newPipeHGLUp;
                                        curFieldUpdates++;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Reference pipes skip every geometry case above. The tag switch below
                            // still runs for them.
                            if(!wasNetAlreadyWarnedAboutRefObj)
                            {
                                MessageBox.Show("This network is a reference object and cannot be edited. " +
                                    "Only tags and area attributes will be updated", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                wasNetAlreadyWarnedAboutRefObj = true;
                            }
                        }

                        //update tags
                        switch (fieldName)
                        {
                            // Tag fields are written whether or not the pipe is a reference
                            // object, but only when the pipe has a tag. The raw row string goes
                            // in, and each write counts as one update.
                            case "RunOff CoEff":
                                if (pipeTag != null)
                                {
                                    TagUtil.SetTagRunoffCoeff(db, pipeTag, fieldVal);
                                    curFieldUpdates++;
                                }
                                break;
                            case "Units":
                                if (pipeTag != null)
                                {
                                    TagUtil.SetTagUnits(db, pipeTag, fieldVal);
                                    curFieldUpdates++;
                                }
                                break;
                            case "Population":
                                if (pipeTag != null)
                                {
                                    TagUtil.SetTagPopulation(db, pipeTag, fieldVal);
                                    curFieldUpdates++;
                                }
                                break;
                        }
                        fieldInd++;
                    }

                    // A pipe counts once toward totalPipeUpdates when at least one of its fields
                    // was written. Three changed fields on one pipe add 3 to the field total and 1
                    // to the pipe total.
                    if (curFieldUpdates > 0)
                    {
                        totalFieldUpdates += curFieldUpdates;
                        totalPipeUpdates++;
                    }
                }
                acTrans.Commit();
            }
            // Runs after the commit so the changes are redrawn before the summary box appears.
            MiscUtil.FlushGraphics();
            MessageBox.Show("Operation complete. " + totalFieldUpdates + " fields updated on " + totalPipeUpdates + " pipes.");
        }

        //CONTEXT MENU ACTIONS
        //================================================================================
        public void SaveMappingToFile(string savePath)
        {
            // Writes the optional field names one per line, starting at index 2. The two key names
            // are left out because LoadMappingFromFile puts them back first. Any existing file is
            // deleted and created again, and any failure is shown as an error box instead of being
            // thrown.
            try
            {
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
                using (FileStream fs = File.Create(savePath))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // With only the two key columns, the file is written empty.
                        for (int i = 2; i < _fieldNames.Count; i++)
                        {
                            sw.WriteLine(_fieldNames[i]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void LoadMappingFromFile(string openPath)
        {
            try
            {
                // Builds the new list apart from _fieldNames, so a bad line or a read error leaves
                // the current mapping as it was.
                List<string> newFieldNames = new List<string>();
                newFieldNames.Add("Start MH");
                newFieldNames.Add("End MH");
                using (FileStream fs = File.OpenRead(openPath))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        while (!sr.EndOfStream)
                        {
                            string fieldName = sr.ReadLine();
                            // Each line must equal a fieldOpts entry exactly, with case counted. A
                            // blank line or stray spaces abort the whole load.
                            if (!Array.Exists(fieldOpts, s => s.Equals(fieldName)))
                            {
                                MessageBox.Show("Mapping file contains incorrect field name", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            newFieldNames.Add(fieldName);
                        }
                    }
                }
                // rows is not changed here, so the table should be regenerated or imported again
                // to line its values up with the loaded fields.
                _fieldNames = newFieldNames;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Chooses the target workbook and sheet on the calling thread, then writes headers and
        /// rows on a background worker and saves to exportPath. For an existing file the user
        /// either appends a new sheet or replaces the file. A new or replaced file gets a fresh
        /// workbook whose first sheet takes newSheetName.
        /// </summary>
        public void ExportToExcel(string exportPath)
        {
            _exportWorker = new System.ComponentModel.BackgroundWorker();
            _exportWorker.WorkerReportsProgress = true;

            // The Excel instance started here is closed through CleanupExcel on every exit,
            // including the cancel and delete-failure returns below and the end of the worker.
            Excel.Application excelApp = new Excel.Application();
            Excel.Workbook workbook = null;
            Excel.Worksheet sheet = null;

            string newSheetName = "Sheet 1";
            if (File.Exists(exportPath))
            {
                // Prompts again until the user cancels, gives a sheet name the workbook does not
                // have yet, or chooses to replace the file.
                while(true)
                {
                    //prompt what to do if file alread exists
                    var exportView = new ExcelExportView()
                    {
                        Left = controller.view.Left,
                        Top = controller.view.Top
                    };
                    if (exportView.ShowDialog() != true)
                    {
                        CleanupExcel(excelApp, workbook);
                        return;
                    }

                    if (exportView.IsAppend == true)
                    {
                        newSheetName = exportView.TextString;
                        exportView.Close();

                        //append to existing workbook
                        workbook = excelApp.Workbooks.Open(exportPath);
                        bool doesSheetAlreadyExists = false;
                        for (int i = 1; i <= workbook.Sheets.Count; i++)
                        {
                            // Sheet names are compared without regard to case, because Excel
                            // treats "Data" and "DATA" as the same sheet name.
                            if (string.Equals(workbook.Sheets[i].Name, newSheetName, StringComparison.OrdinalIgnoreCase))
                            {
                                doesSheetAlreadyExists = true;
                                break;
                            }
                        }
                        if (!doesSheetAlreadyExists)
                        {
                            // The added sheet is renamed at once, before the worker writes to it.
                            sheet = workbook.Sheets.Add();
                            sheet.Name = newSheetName;
                            break;
                        }
                        else
                        {
                            MessageBox.Show("A sheet with that name already exists. Please try again.");
                        }
                    }
                    else
                    {
                        //delete existing workbook
                        try
                        {
                            // Deleting first makes the worker write a new workbook. If the file is
                            // locked, the IOException ends the export; any other exception type is
                            // caught and the export goes on.
                            File.Delete(exportPath);
                        }
                        catch(Exception e)
                        {
                            if(e is IOException)
                            {
                                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                CleanupExcel(excelApp, workbook);
                                return;
                            }
                        }

                        newSheetName = exportView.TextString;
                        break;
                    }
                }

            }

            // The closure reads newSheetName and rows when the worker runs, not when the handler
            // is attached.
            _exportWorker.DoWork += (sender, args)=> {
                var exportArgs = args.Argument as Tuple<Excel.Application, Excel.Workbook, Excel.Worksheet, string>;
                if (exportArgs != null)
                {
                    var app = exportArgs.Item1;
                    var book = exportArgs.Item2;
                    var targetSheet = exportArgs.Item3;
                    var targetPath = exportArgs.Item4;
                    try
                    {
                        // book is null unless the append path opened one, so this branch covers
                        // both new files and replaced files.
                        if (book == null)
                        {
                            book = app.Workbooks.Add();
                            targetSheet = book.Sheets[1];
                            targetSheet.Name = newSheetName;
                        }
                        CreateSheetHeaders(targetSheet);
                        // The dialog is a window, so it is created through the view's Dispatcher
                        // instead of on this worker thread.
                        controller.view.Dispatcher.Invoke(() => {
                            _progressBar = new ProgressBarDialog()
                            {
                                Title = "Export to Excel",
                                ProgressPrompt = "Exporting...",
                                Left = controller.view.Left,
                                Top = controller.view.Top
                            };
                            _progressBar.Show();
                        });
                        CopyDataToSheet(targetSheet, rows);
                        // DisplayAlerts is switched off so that SaveAs onto an existing path does
                        // not stop at a prompt. It is switched back on after the save.
                        app.DisplayAlerts = false;
                        book.SaveAs(targetPath, book.FileFormat, Type.Missing, Type.Missing, false, false,
                            Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges);
                        app.DisplayAlerts = true;
                    }
                    catch (Exception e)
                    {
                        controller.view.Dispatcher.Invoke(() => {
                            MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                    }
                    // Runs after both success and failure. It closes the workbook without saving
                    // again and quits Excel.
                    CleanupExcel(app, book);
                }
            };
            _exportWorker.ProgressChanged += (sender, args)=> {
                // _progressBar is set in DoWork through Dispatcher.Invoke before CopyDataToSheet
                // reports any progress.
                _progressBar.Percentage = args.ProgressPercentage;
            };
            _exportWorker.RunWorkerCompleted += (sender, args) => {
                _progressBar.Close();
            };
            _exportWorker.RunWorkerAsync(new Tuple<Excel.Application, Excel.Workbook, Excel.Worksheet, string>(excelApp, workbook, sheet, exportPath));
        }

        /// <summary>
        /// Writes the field names into row 1, with Excel cells indexed from 1: _fieldNames[0] goes
        /// to A1 and _fieldNames[1] to B1.
        /// </summary>
        public void CreateSheetHeaders(Excel.Worksheet sheet)
        {
            for (int i = 0; i < _fieldNames.Count; i++)
            {
                sheet.Cells[1, i + 1].Value2 = _fieldNames[i];
            }
        }

        /// <summary>
        /// Writes row data from sheet row 2 downward, value col into column col + 1. The field name
        /// at the same index picks the cell format and decides whether a dash suffix is removed.
        /// </summary>
        public void CopyDataToSheet(Excel.Worksheet sheet, DataItem[] data)
        {
            for (int row = 0; row < data.Length; row++)
            {
                for (int col = 0; col < data[row].data.Length; col++)
                {
                    string cellVal = data[row].data[col];

                    //set manhole cell input type to text so dashes and leading 0s are preserved
                    if (_fieldNames[col] == "Start MH" || _fieldNames[col] == "End MH" || _fieldNames[col] == "Alignment")
                    {
                        ((Excel.Range)sheet.Cells[row + 2, col + 1]).NumberFormat = "@";
                    }

                    //strip dash suffix
                    if(_fieldNames[col] == "End MH")
                    {
                        var dashInd = GetDashNameIndex(cellVal);
                        // The suffix is removed only when the setting is on. "MH7-A" goes out as
                        // "MH7", the name it had before ReadSheet added the suffix.
                        if (dashInd != -1 && Settings.Default.DashSuffixEnabled)
                        {
                            cellVal = cellVal.Remove(dashInd);
                        }
                    }

                    sheet.Cells[row + 2, col + 1].Value2 = cellVal;
                }
                // Progress is measured before the current row is counted as done, so 4 rows report
                // 0, 25, 50 and 75.
                var progressPercent = (int)(((double)row / (double)data.Length)*100.0);
                _exportWorker?.ReportProgress(progressPercent);
            }
        }

        /// <summary>
        /// Opens the workbook, lets the user pick a sheet, then reads it on a background worker
        /// through ReadSheet. Cancelling, or a sheet name that cannot be found, closes Excel at
        /// once.
        /// </summary>
        public void ImportFromExcel(string importPath)
        {
            var excelApp = new Excel.Application();
            var workbook = excelApp.Workbooks.Open(importPath);

            var sheetPrompt = new ExcelSheetSelectView(controller.view, workbook);
            sheetPrompt.ShowDialog();
            if (!sheetPrompt.OkClicked)
            {
                CleanupExcel(excelApp, workbook);
                sheetPrompt.Close();
                return;
            }
            string sheetName = sheetPrompt.SelectedSheetName;
            sheetPrompt.Close();

            Excel.Worksheet sheet;
            try
            {
                // Indexing Sheets by a name the workbook lacks throws, which is caught here.
                sheet = workbook.Sheets[sheetName];
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
                CleanupExcel(excelApp, workbook);
                return;
            }

            _importWorker = new System.ComponentModel.BackgroundWorker();
            _importWorker.WorkerReportsProgress = true;
            _importWorker.DoWork += (sender, args)=> {
                var importArgs = args.Argument as Tuple<Excel.Application, Excel.Workbook, Excel.Worksheet>;
                var app = importArgs.Item1;
                var book = importArgs.Item2;
                var sourceSheet = importArgs.Item3;

                //sheet needs to start with "Start MH" in A1 and "End MH" in B1
                if (!ReadSheet(app, book, sourceSheet))
                {
                    // ReadSheet returns false without closing Excel, so the worker closes it here.
                    // On success, ReadSheet has already closed it.
                    controller.view.Dispatcher.Invoke(() => {
                        MessageBox.Show("Start and End Manholes must be in Column 1 and 2", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    CleanupExcel(app, book);
                }
            };

            _importWorker.ProgressChanged += (sender, args)=> {
                _progressBar.Percentage = args.ProgressPercentage;
            };
            _importWorker.RunWorkerCompleted += (sender, args) => {
                // OnImportComplete runs after ReadSheet has replaced rows and the field names.
                controller.OnImportComplete();
                _progressBar.Close();
            };
            // Shown on the calling thread before the worker starts, so ProgressChanged finds it
            // already set.
            _progressBar = new ProgressBarDialog()
            {
                ProgressPrompt = "Importing...",
                Title = "Import from Excel",
                Top = controller.view.Top,
                Left = controller.view.Left
            };
            _progressBar.Show();
            _importWorker.RunWorkerAsync(new Tuple<Excel.Application, Excel.Workbook, Excel.Worksheet>(excelApp, workbook, sheet));
        }

        /// <summary>
        /// The import worker's work (apart from the worker so that it also runs without WPF): reads
        /// the fields and rows of the sheet, closes Excel and matches each row to a pipe. False
        /// (Excel left open) when A1 and B1 are not "Start MH" and "End MH".
        /// </summary>
        public bool ReadSheet(Excel.Application app, Excel.Workbook book, Excel.Worksheet sourceSheet)
        {
            //get sheet size
            Excel.Range last = sourceSheet.Cells.SpecialCells(Excel.XlCellType.xlCellTypeLastCell, Type.Missing);
            // xlCellTypeLastCell gives the bottom-right cell of the used range, so blank rows and
            // columns inside that range count toward the sizes.
            int totalRows = last.Row;
            int totalCols = last.Column;

            // One list per data row, because row 1 is the header: a sheet whose last cell is in
            // row 11 gives 10 lists.
            List<string>[] dataList = new List<string>[totalRows-1];
            for (int i = 0; i < dataList.Length; i++)
                dataList[i] = new List<string>();

            //sheet needs to start with "Start MH" in A1 and "End MH" in B1
            if (sourceSheet.Cells[1, 1].Value2.ToString() != "Start MH" || sourceSheet.Cells[1, 2].Value2.ToString() != "End MH")
            {
                // Returns before any field or row changes, so a sheet with a bad header leaves the
                // table as it was.
                return false;
            }

            //reset field names
            while (_fieldNames.Count > 2)
            {
                // RemoveField also trims the previous rows, which are replaced below in any case.
                RemoveField();
            }

            //track progress
            var totalSteps = totalRows + totalCols;
            // totalSteps counts rows plus columns. The steps taken are the two key columns, each
            // accepted header and one per data row. With 11 rows and 5 columns, all with valid
            // headers, the total is 16, the steps are 2 + 3 + 10 = 15, and the last report is 93.
            var curStep = 0;
            double curProgressPercent = 0.0;

            //get manholes
            ImportExcelColumnToDataList(sourceSheet, dataList, 1, 1, 2, totalRows);
            curProgressPercent = (double)(++curStep) / (double)totalSteps * 100.0;
            _importWorker?.ReportProgress((int)curProgressPercent);

            ImportExcelColumnToDataList(sourceSheet, dataList, 2, 2, 2, totalRows);
            curProgressPercent = (double)(++curStep) / (double)totalSteps * 100.0;
            _importWorker?.ReportProgress((int)curProgressPercent);

            //get optional fields (we start at 3rd column and fieldColumn 3)
            int fieldColumn = 3;
            // Reads headers from column 3 up to the first empty one. A header not in fieldOpts is
            // skipped and its column is not read. fieldColumn moves on only for accepted headers,
            // so the positions in dataList stay aligned with _fieldNames.
            for (int excelColumn = 3; excelColumn <= totalCols; excelColumn++)
            {
                //break at first empty header
                if (sourceSheet.Cells[1, excelColumn].Value2 == null)
                {
                    break;
                }
                string fieldName = sourceSheet.Cells[1, excelColumn].Value2.ToString();

                //validate header
                if (fieldOpts.Contains(fieldName))
                {
                    // The name goes into _fieldNames before the column is read, because
                    // ImportExcelColumnToDataList looks up its rounding rule at
                    // _fieldNames[fieldColumn - 1].
                    _fieldNames.Add(fieldName);

                    //get data
                    ImportExcelColumnToDataList(sourceSheet, dataList, fieldColumn, excelColumn, 2, totalRows);
                    curProgressPercent = (double)(++curStep) / (double)totalSteps * 100.0;
                    _importWorker?.ReportProgress((int)curProgressPercent);

                    fieldColumn++;
                }
            }

            //close excel file
            CleanupExcel(app, book);

            //make data items
            rows = new DataItem[totalRows - 1];
            // rows is assigned before this loop, and each rows[i] before its search, because
            // SearchForPipe reads the start and end names from rows[i].
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = new DataItem(dataList[i].ToArray());
                var searchResult = SearchForPipe(networkName, i);
                var pipeHandleStr = searchResult.PipeHandleStr;
                var dashSuffix = searchResult.DashSuffix;
                if (pipeHandleStr != "")
                {
                    rows[i].Exists = true;
                    // With the setting on, a row whose pipe matched through a dash suffix gets the
                    // suffix appended. "MH7" becomes "MH7-A", so the stored name equals the
                    // drawing's.
                    if(Settings.Default.DashSuffixEnabled)
                        rows[i].data[1] += dashSuffix;
                }
                else
                {
                    // Rows with no match stay in the table, marked as not existing.
                    rows[i].Exists = false;
                }
                curProgressPercent = (double)(++curStep) / (double)totalSteps * 100.0;
                _importWorker?.ReportProgress((int)curProgressPercent);
            }
            return true;
        }

        /// <summary>
        /// Appends one sheet column, rows beginRow to lastRow, to the per-row lists. fieldColumn is
        /// the 1-based position in _fieldNames whose name sets the rounding, and excelColumn is the
        /// sheet column read.
        /// </summary>
        private void ImportExcelColumnToDataList(Excel.Worksheet sheet, List<String>[] dataList, int fieldColumn, int excelColumn, int beginRow, int lastRow)
        {
            string fieldName = _fieldNames[fieldColumn - 1];
            for (int row = beginRow; row <= lastRow; row++)
            {
                //store dash in data list to preserve field positions
                if(sheet.Cells[row, excelColumn].Value2 == null)
                {
                    // An empty cell becomes "-", the placeholder used for missing values
                    // elsewhere, so each row list still gets one value for this column.
                    dataList[row - beginRow].Add("-");
                    continue;
                }

                //convert value to string
                string val = sheet.Cells[row, excelColumn].Value2.ToString();

                //round certain fields
                double valDouble;
                bool isNumber = double.TryParse(val, out valDouble);
                if (isNumber)
                {
                    // Numbers get the same formats GenerateNetworkData uses, so
                    // ComparePipeAndField's string comparison can find equal values. 12.3456 under
                    // "Start Invert" becomes "12.346", and 299.6 under "Size" becomes "300". Other
                    // fields and non-numeric text keep Excel's string.
                    if (fieldName == "Start RIM" || fieldName == "End RIM" || fieldName == "Length" || fieldName == "Slope")
                    {
                        val = valDouble.ToString("N2");
                    }
                    else if (fieldName == "Start Invert" || fieldName == "End Invert" || fieldName == "HGL Down" || fieldName == "HGL Up")
                    {
                        val = valDouble.ToString("N3");
                    }
                    else if (fieldName == "Size")
                    {
                        val = valDouble.ToString("N0");
                    }
                }
                dataList[row - beginRow].Add(val);
            }
        }

        /// <summary>
        /// Closes the workbook without saving, then quits Excel. Either argument may be null.
        /// </summary>
        private void CleanupExcel(Excel.Application app, Excel.Workbook workbook)
        {
            if(workbook != null)
                workbook.Close(false);
            if (app != null)
            {
                app.Quit();
                // Only the application object is released. The workbook, sheets and ranges touched
                // through interop are not released here.
                // (the stand-in's Excel is no COM object)
                if (RuntimeServices.Marshal.IsComObject(app)) RuntimeServices.Marshal.ReleaseComObject(app);
            }
        }

        /// <summary>
        /// Returns the index of the last '-' in name, or -1 when there is none. "MH-5-2" gives 4
        /// and "MH5" gives -1.
        /// </summary>
        private int GetDashNameIndex(string name)
        {
            for (int i = name.Length-1; i >=0; i--)
            {
                if (name[i] == '-')
                {
                    return i;
                }
            }
            return -1;
        }
        //================================================================================
    }
}
