/*
 * Adds four drawing commands that work from a 2D polyline and point blocks with an ELEV attribute,
 * or from a 3D polyline. AddStatPtsPoly and Create3DPolyFromCL both measure the stations of two
 * picked blocks along the polyline and interpolate elevation in a straight line between them. The
 * first inserts numbered point blocks at each increment. The second writes station, elevation, X
 * and Y records, has them sorted into a second CSV and turns its rows into a 3D polyline.
 * Create3DPolyFromCSV repeats only that last reading step, and Offset3DPoly shifts a 3D polyline
 * sideways and vertically. Each command does its work in one transaction that is committed at the
 * end, even when a prompt is cancelled partway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using Autodesk.AutoCAD.DatabaseServices.Filters;


namespace ACPOintTools
{
  public partial class AutoCADPoints
  {
    /// <summary>
    /// Places a new point block at every increment between two picked point blocks, counting up
    /// from whichever of them has the lower station, and prompts for a description at each one.
    /// Stations are distances from the polyline start found with GetDistAtPoint, so both picked
    /// blocks are expected to sit on the polyline. The picked blocks are not re-created. When the
    /// distance between them is an exact multiple of the increment, the last new point lands on the
    /// higher station.
    /// </summary>
    [CommandMethod("AddStatPtsPoly")]
    public static void AddStatPtsPoly()
    {
      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acDb = acDoc.Database;
      Editor ed = acDoc.Editor;

      //Array of point settings
      string[] setStrings = GetPointSettings();
      // The first setting is passed to AddBlock as the block to insert, and the second is offered
      // as the first DESC default.
      string defaultBlockName = setStrings[0];
      string defaultDesc = setStrings[1];
      string defaultStaInc = "0.00";

      // The loops increment ptnum before each insert, so the first new block gets this value plus
      // one and later blocks follow in sequence.
      int ptnum = GetNextPtnum();

      //Start transaction
      using (Transaction tr = acDb.TransactionManager.StartTransaction())
      {
        //Select Polyline
        PromptEntityOptions pEntOpts = new PromptEntityOptions("\nSelect a polyline:");
        PromptEntityResult pEntRes = ed.GetEntity(pEntOpts);

        if (pEntRes.Status == PromptStatus.OK)
        {
          // The explicit cast throws InvalidCastException if the picked entity is not a
          // lightweight polyline.
          Polyline pline = (Polyline)tr.GetObject(pEntRes.ObjectId, OpenMode.ForRead);

          //Select startpoint
          PromptEntityOptions opStart = new PromptEntityOptions("\nSelect a startpoint:");
          PromptEntityResult resStart = ed.GetEntity(opStart);

          if (resStart.Status == PromptStatus.OK)
          {
            BlockReference startPtRef = (BlockReference)tr.GetObject(resStart.ObjectId, OpenMode.ForRead);
            Point3d pt1a = startPtRef.Position;

            string elev1s = GetAttribute(tr, startPtRef, "ELEV");
            double elev1 = Convert.ToDouble(elev1s);

            double sta1 = pline.GetDistAtPoint(new Point3d(pt1a.X, pt1a.Y, pline.Elevation));

            //Select endpoint
            PromptEntityOptions opEnd = new PromptEntityOptions("\nSelect an endpoint:");
            PromptEntityResult resEnd = ed.GetEntity(opEnd);

            if (resEnd.Status == PromptStatus.OK)
            {
              BlockReference endPtRef = (BlockReference)tr.GetObject(resEnd.ObjectId, OpenMode.ForRead);
              Point3d pt2a = endPtRef.Position;

              string elev2s = GetAttribute(tr, endPtRef, "ELEV");
              double elev2 = Convert.ToDouble(elev2s);

              double sta2 = pline.GetDistAtPoint(new Point3d(pt2a.X, pt2a.Y, pline.Elevation));

              //Get station increment
              PromptStringOptions opIncrement = new PromptStringOptions("\nStation increment<" + defaultStaInc + ">:");
              PromptResult strIncRes = ed.GetString(opIncrement);

              if (strIncRes.Status == PromptStatus.OK)
              {
                // A typed increment also becomes the value shown in the prompt text, and the steps
                // below match those for an empty reply.
                if (strIncRes.StringResult != String.Empty)
                {
                  defaultStaInc = strIncRes.StringResult;
                  double staIncNum = Convert.ToDouble(defaultStaInc);
                  if (sta2 > sta1)
                  {
                    double staDist = sta2 - sta1;
                    // Elevation change per unit of station. Example: elev1 100, elev2 105, sta1
                    // 10, sta2 35 gives staDist 25 and slope 0.2.
                    double slope = (elev2 - elev1) / staDist;

                    // numStat can be fractional, and the loop takes only whole steps up to it.
                    // Example: staDist 25 with increment 10 gives 2.5, so i runs 1 and 2.
                    double numStat = staDist / staIncNum;

                    for (int i = 1; staIncNum > 0 && i <= numStat; i++)
                    {
                      // Continuing the example, stations 20 and 30 are visited, and the picked
                      // start at 10 is skipped because i starts at 1.
                      double curStat = staIncNum * i + sta1;

                      Point3d curPt = pline.GetPointAtDist(curStat);

                      // At station 20: 0.2 × (20 − 10) + 100 = 102.00; at 30 it is 104.00.
                      double curZ = slope * (curStat - sta1) + elev1;
                      // Forward-direction elevations are rounded to two decimals before insertion.
                      // Example: 102.3456 becomes 102.35.
                      double zRound = Math.Round(curZ, 2);

                      ptnum++;

                      PromptStringOptions opDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">: ");
                      PromptResult resDesc = ed.GetString(opDesc);
                      if (resDesc.Status != PromptStatus.OK) break;

                      // A typed description is used for this point and becomes the default offered
                      // at the next point. An empty reply reuses the current default, so one entry
                      // can carry along a run of points.
                      if (resDesc.StringResult != String.Empty)
                      {
                        defaultDesc = resDesc.StringResult;
                        AddBlock(defaultBlockName, curPt, ptnum, zRound, defaultDesc);

                        // Queues a redraw so each inserted point shows on screen before the next
                        // DESC prompt.
                        acDb.TransactionManager.QueueForGraphicsFlush();
                      }
                      else if (resDesc.StringResult == String.Empty)
                      {
                        AddBlock(defaultBlockName, curPt, ptnum, zRound, defaultDesc);

                        acDb.TransactionManager.QueueForGraphicsFlush();
                      }
                    }
                  }
                  else if (sta1 > sta2)
                  {
                    // The end block has the lower station here, so distance is measured upward
                    // from sta2 and the loop steps out from the end block toward the start block.
                    double staDist = sta1 - sta2;
                    double slope = (elev2 - elev1) / staDist;

                    double numStat = staDist / staIncNum;

                    for (int i = 1; staIncNum > 0 && i <= numStat; i++)
                    {
                      double curStat = staIncNum * i + sta2;

                      Point3d curPt = pline.GetPointAtDist(curStat);

                      // Elevation runs back from elev2. Example: sta2 10 at 105, sta1 35 at 100
                      // gives slope 0.2, and station 20 gets 105 − 0.2 × 10 = 103; at sta1 the
                      // formula returns elev1.
                      double curZ = elev2 - slope * (curStat - sta2);

                      ptnum++;

                      PromptStringOptions opDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">: ");
                      PromptResult resDesc = ed.GetString(opDesc);
                      if (resDesc.Status != PromptStatus.OK) break;

                      if (resDesc.StringResult != String.Empty)
                      {
                        defaultDesc = resDesc.StringResult;
                        AddBlock(defaultBlockName, curPt, ptnum, curZ, defaultDesc);

                        acDb.TransactionManager.QueueForGraphicsFlush();
                      }
                      else if (resDesc.StringResult == String.Empty)
                      {
                        AddBlock(defaultBlockName, curPt, ptnum, curZ, defaultDesc);

                        acDb.TransactionManager.QueueForGraphicsFlush();
                      }
                    }
                  }
                }
                else if (strIncRes.StringResult == String.Empty)
                {
                  // An empty reply converts defaultStaInc instead of typed text; everything after
                  // this matches the typed-increment branch.
                  double staIncNum = Convert.ToDouble(defaultStaInc);
                  if (sta2 > sta1)
                  {
                    double staDist = sta2 - sta1;
                    double slope = (elev2 - elev1) / staDist;

                    double numStat = staDist / staIncNum;

                    for (int i = 1; staIncNum > 0 && i <= numStat; i++)
                    {
                      double curStat = staIncNum * i + sta1;

                      Point3d curPt = pline.GetPointAtDist(curStat);

                      double curZ = slope * (curStat - sta1) + elev1;
                      double zRound = Math.Round(curZ, 2);

                      ptnum++;

                      PromptStringOptions opDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">: ");
                      PromptResult resDesc = ed.GetString(opDesc);
                      if (resDesc.Status != PromptStatus.OK) break;

                      if (resDesc.StringResult != String.Empty)
                      {
                        defaultDesc = resDesc.StringResult;
                        AddBlock(defaultBlockName, curPt, ptnum, zRound, defaultDesc);

                        acDb.TransactionManager.QueueForGraphicsFlush();
                      }
                      else if (resDesc.StringResult == String.Empty)
                      {
                        AddBlock(defaultBlockName, curPt, ptnum, zRound, defaultDesc);

                        acDb.TransactionManager.QueueForGraphicsFlush();
                      }
                    }
                  }
                  else if (sta1 > sta2)
                  {
                    double staDist = sta1 - sta2;
                    double slope = (elev2 - elev1) / staDist;

                    double numStat = staDist / staIncNum;

                    for (int i = 1; staIncNum > 0 && i <= numStat; i++)
                    {
                      double curStat = staIncNum * i + sta2;

                      Point3d curPt = pline.GetPointAtDist(curStat);

                      double curZ = elev2 - slope * (curStat - sta2);

                      ptnum++;

                      PromptStringOptions opDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">: ");
                      PromptResult resDesc = ed.GetString(opDesc);
                      if (resDesc.Status != PromptStatus.OK) break;

                      if (resDesc.StringResult != String.Empty)
                      {
                        defaultDesc = resDesc.StringResult;
                        AddBlock(defaultBlockName, curPt, ptnum, curZ, defaultDesc);

                        acDb.TransactionManager.QueueForGraphicsFlush();
                      }
                      else if (resDesc.StringResult == String.Empty)
                      {
                        AddBlock(defaultBlockName, curPt, ptnum, curZ, defaultDesc);

                        acDb.TransactionManager.QueueForGraphicsFlush();
                      }
                    }
                  }
                }
              }
            }
          }
        }

        //Commit changes
        tr.Commit();
      }
    }

    /// <summary>
    /// Builds a 3D polyline along a 2D polyline between two picked point blocks. Elevations come
    /// from a straight line between the blocks' ELEV values, and XY from the start block, the end
    /// block, polyline vertices in range, and points every increment along the polyline. The
    /// records go through a temporary CSV and a sorted copy, and the rows of the sorted copy become
    /// the vertices in file order.
    /// </summary>
    [CommandMethod("Create3DPolyFromCL")]
    public static void Create3DPolyFromCL()
    {
      string tempFile = Path.GetTempPath() + "TEMP - Sorted.csv";
      // Clears temporary output from an earlier run; File.Delete raises no error when the file
      // does not exist.
      File.Delete(tempFile);
      string tempFile2 = Path.GetTempPath() + "TEMP.csv";
      File.Delete(tempFile2);

      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acDb = acDoc.Database;
      Editor ed = acDoc.Editor;

      //Start transaction
      using (Transaction tr = acDb.TransactionManager.StartTransaction())
      {
        //Select Polyline
        PromptEntityOptions pEntOpts = new PromptEntityOptions("\nSelect a 2D Polyline: ");
        PromptEntityResult pEntRes = ed.GetEntity(pEntOpts);

        if (pEntRes.Status == PromptStatus.OK)
        {
          Polyline pline = (Polyline)tr.GetObject(pEntRes.ObjectId, OpenMode.ForRead);

          //Select startpoint
          PromptEntityOptions opStart = new PromptEntityOptions("\nSelect a STARTPOINT: ");
          PromptEntityResult resStart = ed.GetEntity(opStart);

          if (resStart.Status == PromptStatus.OK)
          {
            BlockReference startPtRef = (BlockReference)tr.GetObject(resStart.ObjectId, OpenMode.ForRead);
            Point3d pt1 = startPtRef.Position;
            double x1 = pt1.X;
            double y1 = pt1.Y;
            // Station of the start block, measured along the polyline from its first vertex; the
            // block is expected to lie on the polyline.
            double sta1 = pline.GetDistAtPoint(new Point3d(x1, y1, pline.Elevation));
            double z1 = Convert.ToDouble(GetAttribute(tr, startPtRef, "ELEV"));

            //Select endpoint
            PromptEntityOptions opEnd = new PromptEntityOptions("\nSelect an ENDPOINT: ");
            PromptEntityResult resEnd = ed.GetEntity(opEnd);

            if (resEnd.Status == PromptStatus.OK)
            {
              BlockReference endPtRef = (BlockReference)tr.GetObject(resEnd.ObjectId, OpenMode.ForRead);
              Point3d pt2 = endPtRef.Position;
              double x2 = pt2.X;
              double y2 = pt2.Y;
              double sta2 = pline.GetDistAtPoint(new Point3d(x2, y2, pline.Elevation));
              double z2 = Convert.ToDouble(GetAttribute(tr, endPtRef, "ELEV"));

              double deltaSta = sta2 - sta1;
              // Elevation change per unit station, later applied from sta1. Example: z1 100, z2
              // 106, sta1 10, sta2 70 gives slope 0.1.
              double slope = (z2 - z1) / deltaSta;

              PromptDoubleOptions pint = new PromptDoubleOptions("\nStation increment: ");
              pint.AllowZero = false;
              PromptDoubleResult pres = ed.GetDouble(pint);
              if (pres.Status == PromptStatus.OK)
              {
                double interval = pres.Value;

                string tempFileName = Path.GetTempPath() + "TEMP.csv";

                //Wirte one and two regardless
                StationPointXY one = new StationPointXY
                {
                  station = sta1,
                  elev = z1,
                  X = x1,
                  Y = y1
                };

                StationPointXY two = new StationPointXY
                {
                  station = sta2,
                  elev = z2,
                  X = x2,
                  Y = y2
                };

                //Create array based on initial points;
                List<StationPointXY> arrStations = new List<StationPointXY>
                {
                  one,two
                };

                //"Weave in" new points
                addRecord(sta1, z1, x1, y1, tempFileName);
                // The picked start and end are recorded first whatever their stations, and record
                // order does not matter because the sorted copy sets the final vertex order.
                addRecord(sta2, z2, x2, y2, tempFileName);

                //Write vertices to CSV
                int numVert = pline.NumberOfVertices;

                //Along station
                for (int v = 0; v <= numVert - 1; v++)
                {
                  // Each polyline vertex gets its station by distance along the polyline, and its
                  // elevation comes from the line through the start block.
                  Point3d curPt = pline.GetPoint3dAt(v);
                  double curX = curPt.X;
                  double curY = curPt.Y;

                  double curSta = pline.GetDistAtPoint(curPt);

                  if (curSta > sta1)
                  {
                    double newSta = curSta - sta1;
                    double newElev = z1 + (slope * newSta);

                    // Only vertices after the start and at or before the end are recorded.
                    // Example: a vertex at station 40 gets 100 + 0.1 × 30 = 103.
                    if (curSta >= sta1 && curSta <= sta2)
                    {
                      addRecord(curSta, newElev, curX, curY, tempFileName);
                    }
                  }
                  else if (curSta < sta1)
                  {
                    double prevSta = sta1 - curSta;
                    double newElev = z1 - (slope * prevSta);

                    if (curSta >= sta2 && curSta <= sta1)
                    {
                      addRecord(curSta, newElev, curX, curY, tempFileName);
                    }
                  }
                }

                //Increment
                double numInt = pline.Length / interval;

                for (int i = 0; i <= numInt; i++)
                {
                  double curSta = interval * i;

                  Point3d curPt = pline.GetPointAtDist(curSta);
                  double curX = curPt.X;
                  double curY = curPt.Y;

                  // A station exactly equal to sta1 enters neither branch, so the start point
                  // recorded above is not written a second time.
                  if (curSta > sta1)
                  {
                    double newSta = curSta - sta1;
                    double newElev = z1 + (slope * newSta);

                    // Of the example stations, only those from 20 to 60 fall within a 10-to-70
                    // range and are recorded, with elevations 101, 103 and 105.
                    if (curSta >= sta1 && curSta <= sta2)
                    {
                      addRecord(curSta, newElev, curX, curY, tempFileName);
                    }
                  }
                  else if (curSta < sta1)
                  {
                    double prevSta = sta1 - curSta;
                    double newElev = z1 - (slope * prevSta);

                    if (curSta >= sta2 && curSta <= sta1)
                    {
                      addRecord(curSta, newElev, curX, curY, tempFileName);
                    }
                  }
                }

                using (StreamWriter wr = new StreamWriter(tempFileName, true))
                {
                  wr.Close();
                }

                string sortedFile = Path.GetTempPath() + "TEMP-Sorted.csv";
                // The temporary file and the path read back below are handed to sortCSV, so the
                // vertex order depends on the rows it produces.
                sortCSV(tempFileName, sortedFile);

                Point3dCollection pointCollectionNew = new Point3dCollection();

                //open our csv            
                using (Polyline3d pLine = new Polyline3d())
                {
                  pLine.SetDatabaseDefaults();
                  // The new 3D polyline goes into the current space, whether that is model or
                  // paper space, and is added before any vertex is appended.
                  BlockTableRecord btr = tr.GetObject(acDb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                  btr.AppendEntity(pLine);

                  using (TextFieldParser parser = new TextFieldParser(sortedFile))
                  {
                    // Lines starting with # are skipped, fields split on commas, and quoted fields
                    // may contain commas.
                    parser.CommentTokens = new string[] { "#" };
                    parser.SetDelimiters(new string[] { "," });
                    parser.HasFieldsEnclosedInQuotes = true;

                    {
                      while (!parser.EndOfData)
                      {
                        // Columns are read as station, elevation, X, Y, matching the argument
                        // order given to addRecord; the station column is not used for the point.
                        // A row with fewer than four fields throws IndexOutOfRangeException.
                        string[] fields = parser.ReadFields();
                        string sta = fields[0];
                        string elev = fields[1];
                        string x = fields[2];
                        string y = fields[3];

                        // Parsing uses the current culture, so decimal separators in the file must
                        // match it.
                        double Z = Convert.ToDouble(elev);
                        double X = Convert.ToDouble(x);
                        double Y = Convert.ToDouble(y);


                        Autodesk.AutoCAD.Geometry.Point3d point = new Autodesk.AutoCAD.Geometry.Point3d(X, Y, Z);

                        pointCollectionNew.Add(point);

                      }
                      // All rows are read before any vertex is appended, and vertices follow the
                      // file's row order.
                      foreach (Point3d pts in pointCollectionNew)
                      {
                        using (PolylineVertex3d verts = new PolylineVertex3d(pts))
                        {
                          pLine.AppendVertex(verts);
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        //Commit changes
        tr.Commit();
      }
    }

    /// <summary>
    /// Builds a 3D polyline in the current space of the working database from a sorted CSV whose
    /// rows hold station, elevation, X and Y. The rows are read in the same way as at the end of
    /// Create3DPolyFromCL, with no prompts.
    /// </summary>
    [CommandMethod("Create3DPolyFromCSV")]
    public static void Create3DPolyFromCSV()
    {
      Database acDb = HostApplicationServices.WorkingDatabase;
      Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

      Point3dCollection pointCollectionNew = new Point3dCollection();

      //open our csv
      string sortedFile = Path.GetTempPath() + "TEMP-Sorted.csv";

      using (Polyline3d pLine = new Polyline3d())
      {
        pLine.SetDatabaseDefaults();

        //Start transaction
        using (Transaction tr = acDb.TransactionManager.StartTransaction())
        {
          BlockTableRecord btr = tr.GetObject(acDb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
          // The polyline is added to the current space before its vertices are appended, the same
          // order used in Create3DPolyFromCL.
          btr.AppendEntity(pLine);

          using (TextFieldParser parser = new TextFieldParser(sortedFile))
          {
            parser.CommentTokens = new string[] { "#" };
            parser.SetDelimiters(new string[] { "," });
            parser.HasFieldsEnclosedInQuotes = true;

            {
              while (!parser.EndOfData)
              {
                // As in Create3DPolyFromCL, only the elevation, X and Y columns shape the point,
                // and a row with fewer than four fields throws IndexOutOfRangeException.
                string[] fields = parser.ReadFields();
                string sta = fields[0];
                string elev = fields[1];
                string x = fields[2];
                string y = fields[3];

                double Z = Convert.ToDouble(elev);
                double X = Convert.ToDouble(x);
                double Y = Convert.ToDouble(y);


                Autodesk.AutoCAD.Geometry.Point3d point = new Autodesk.AutoCAD.Geometry.Point3d(X, Y, Z);

                pointCollectionNew.Add(point);

              }
              foreach (Point3d pts in pointCollectionNew)
              {
                using (PolylineVertex3d verts = new PolylineVertex3d(pts))
                {
                  pLine.AppendVertex(verts);
                }
              }
            }
          }

          //Commit changes
          tr.Commit();
        }
      }
    }

    /// <summary>
    /// Offsets a picked 3D polyline sideways by a typed distance and raises or lowers it by a typed
    /// Z delta. Its plan outline is copied into a temporary 2D polyline and offset with
    /// GetOffsetCurves. Each resulting curve becomes a new 3D polyline whose points take XY from
    /// the offset curve and height from the source vertices plus the delta.
    /// </summary>
    [CommandMethod("Offset3DPoly")]
    public static void Offset3DPoly()
    {
      Document doc = Application.DocumentManager.MdiActiveDocument;
      Database db = HostApplicationServices.WorkingDatabase;
      Editor ed = doc.Editor;

      //Start transaction
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
        // Results always go to model space, whatever the current space is.
        BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
        PromptEntityOptions pEntOpts = new PromptEntityOptions("\nSelect a 3D Polyline:");
        PromptEntityResult pEntRes = ed.GetEntity(pEntOpts);

        if (pEntRes.Status == PromptStatus.OK)
        {
          Polyline3d pline = (Polyline3d)tr.GetObject(pEntRes.ObjectId, OpenMode.ForRead);

          PromptDoubleOptions pntDbl = new PromptDoubleOptions("\nOffset:");
          PromptDoubleResult pntDblRes = ed.GetDouble(pntDbl);

          if (pntDblRes.Status == PromptStatus.OK)
          {
            double doubleRes = pntDblRes.Value;

            PromptDoubleOptions pntZDelta = new PromptDoubleOptions("\n Z Delta: ");
            PromptDoubleResult pntZDeltaRes = ed.GetDouble(pntZDelta);

            if (pntZDeltaRes.Status == PromptStatus.OK)
            {
              double zDelta = pntZDeltaRes.Value;
              //Collect the vertices in 2D
              Point2dCollection pointCollection = new Point2dCollection();
              // Enumerating a Polyline3d yields the ObjectIds of its vertices, so the array holds
              // every vertex in order and count is the vertex total.
              ObjectId[] idArr = pline.Cast<ObjectId>().ToArray();
              Point3d thisPoint;
              int count = idArr.Length;
              for (int i = 0; i < count; i++)
              {
                PolylineVertex3d vert = tr.GetObject(idArr[i], OpenMode.ForRead) as PolylineVertex3d;
                thisPoint = vert.Position;
                Autodesk.AutoCAD.Geometry.Point2d pt = new Autodesk.AutoCAD.Geometry.Point2d(thisPoint.X, thisPoint.Y);
                pointCollection.Add(pt);
              }

              // This 2D polyline serves only as input to GetOffsetCurves and is never added to the
              // drawing.
              Polyline line = new Polyline();
              line.SetDatabaseDefaults();

              foreach (Point2d pnt in pointCollection)
              {
                {
                  line.AddVertexAt(line.NumberOfVertices, pnt, 0, 0, 0);
                }
              }

              //Create offset slope
              DBObjectCollection offsetCol = line.GetOffsetCurves((doubleRes));
              foreach (Entity ent in offsetCol)
              {
                //Create instance
                Polyline pl = ent as Polyline;
                Point3dCollection pointCollectionNew = new Point3dCollection();

                using (Polyline3d pLine = new Polyline3d())
                {
                  pLine.SetDatabaseDefaults();

                  //Loop through profile and get elevations
                  int countNew = pl.NumberOfVertices;
                  for (int k = 0; k < countNew; k++)
                  {
                    // Offset vertex k takes the Z of source vertex k.
                    int j = k;
                    {
                      PolylineVertex3d vert = tr.GetObject(idArr[j], OpenMode.ForRead) as PolylineVertex3d;
                      thisPoint = vert.Position;

                      Point3d getPtLoc = pl.GetPoint3dAt(k);
                      double elevLoc = thisPoint.Z;
                      // XY comes from the offset curve and Z from a source vertex shifted by the
                      // delta. Example: a vertex at Z 100.00 with a Z delta of −0.50 gives 99.50.
                      Point3d pt = new Point3d(getPtLoc.X, getPtLoc.Y, thisPoint.Z + zDelta);
                      pointCollectionNew.Add(pt);
                    }
                  }

                  //Don't draw until this point
                  btr.AppendEntity(pLine);

                  foreach (Point3d pts in pointCollectionNew)
                  {
                    PolylineVertex3d verts = new PolylineVertex3d(pts);
                    pLine.AppendVertex(verts);
                  }
                }
              }
            }
          }
        }
        //Commit changes
        tr.Commit();
      }
    }

  }
}
