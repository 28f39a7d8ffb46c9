/*
 * Adds Civil 3D COGO points to the active drawing and exports them. It reads points from a CSV
 * file, writes selected points with their station and offset along an alignment, and places new
 * points by straight-line interpolation of elevation between two picked points. That interpolation
 * runs along the plan line between the points, along an alignment, or at fixed increments. The
 * interpolation commands take the point number and description defaults from GetPointSettings,
 * entries 0 and 1, and create points through AddCOGOPt. The import uses AddCOGOPt2, and the export
 * writes rows with addRecord and then calls sortStaElevCSV. Each drawing-changing command opens
 * one outer transaction, prompts for entities inside it and commits it at the end, so points
 * placed before a cancel are kept.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Civil.DatabaseServices;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools
{
	public partial class AutoCADPoints
	{
		/// <summary>
		/// Imports points from a CSV file. The file's first line is a header, and each later row
		/// gives, in order, point number, description, elevation, station, easting and northing.
		/// Each row becomes a new point at easting, northing and elevation.
		/// </summary>
		[CommandMethodAttribute("ImportStaElevCOGOCSV")]
		public static void ImportStaElevCOGOCSV()
		{//Command that may read and write

			// Only the first settings entry is read, and that same value is passed as the last
			// argument to AddCOGOPt2 for every imported row.
			string descVal = GetPointSettings()[0];

			Editor ed = acApp.DocumentManager.MdiActiveDocument.Editor;

			// The third argument limits the listed files to the csv extension, and the flag keeps
			// remote files from being transferred.
			Autodesk.AutoCAD.Windows.OpenFileDialog dlg = new Autodesk.AutoCAD.Windows.OpenFileDialog("Select PSOXY CSV file to Import",
																		null,
																		"csv;",
																		"CSVFileToLink",
																		Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);

			// Any result other than OK ends the command without reading a file or adding a point.
			DialogResult dlgResult = dlg.ShowDialog();

			if (dlgResult == System.Windows.Forms.DialogResult.OK)
			{
				ed.WriteMessage("\nFile selected was \"{0}\".", dlg.Filename);
				// TextFieldParser splits each line on the delimiters set below, and it honours
				// quotes so a quoted field holding commas stays one field.
				using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(dlg.Filename))
				{
					// Lines that start with # are skipped, so they are neither read as the header
					// nor as a point.
					parser.CommentTokens = new string[] { "#" };
					parser.SetDelimiters(new string[] { "," });
					parser.HasFieldsEnclosedInQuotes = true;

					// Skip over header line.
					parser.ReadLine();

					// One point is added per data row until the parser reports end of data, so a
					// file with only a header adds nothing.
					while (!parser.EndOfData)
					{
						// Fields are taken by position, so a row with fewer than six fields throws
						// at the index access below; rows handled before it have already been
						// added.
						string[] values = parser.ReadFields();
						string poiNum = values[0];
						string pointDesc = values[1];
						string elev = values[2];
						string station = values[3];
						string easting = values[4];
						string northing = values[5];

						double eastingVal = Convert.ToDouble(easting);
						double northingVal = Convert.ToDouble(northing);
						double elevVal = Convert.ToDouble(elev);

						Document acDoc = acApp.DocumentManager.MdiActiveDocument;
						Database acDocDB = acDoc.Database;

						// The elevation goes in twice, once as the Z of the location and once as
						// its own argument. For example, the row 101,EP,12.5,0+50,1000,2000 gives
						// Point3d(1000, 2000, 12.5) with number "101".
						AddCOGOPt2(new Point3d(eastingVal, northingVal, elevVal), poiNum, elevVal, descVal);
					}
				}
			}
		}

		/// <summary>
		/// Exports points with station and offset. It asks for a selection of points, then an
		/// alignment, then a save path, writes one row per point after a header, and finally
		/// produces a sorted copy next to the file.
		/// </summary>
		[CommandMethodAttribute("ExportStaElevCOGOCSV")]
		public static void ExportStaElevCOGOCSV()
		{//Command that only reads from a Civil 3D file
			Editor ed = acApp.DocumentManager.MdiActiveDocument.Editor;
			Database acCurDb = acApp.DocumentManager.MdiActiveDocument.Database;

			try
			{

				//Open the Transaction Manager
				using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
				{

					// The pickfirst result is replaced on the next line by GetSelection, so the
					// exported set is always the one picked at that prompt.
					PromptSelectionResult selectImplied = ed.SelectImplied();
					selectImplied = ed.GetSelection();

					if (selectImplied.Status == PromptStatus.OK)
					{

						SelectionSet ss = selectImplied.Value;
						// The count is shown before the alignment prompt, so the user can check
						// the selection size.
						Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(("Number of objects selected: " + ss.Count.ToString()));
						var options = new PromptEntityOptions("\nSelect Polyline: ");
						var results = ed.GetEntity(options);

						// The picked entity must be an Alignment; any other type throws
						// InvalidCastException, which the catch below reports on the command line.
						Alignment curAlign = (Alignment)acTrans.GetObject(results.ObjectId, OpenMode.ForRead);

						//Saving the file
						System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
						// The dialog lists only .csv files, and a cancel skips the whole export
						// with nothing written.
						sfd.Filter = "*.csv Files|*.csv";
						if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							// headerLine for column header
							const string headerLine = "PTNUM,STATION,ELEV,OFFSET,X,Y";
							// file to save
							string sfdFile = sfd.FileName;
							// File.Delete does nothing when the file does not exist; for an
							// existing file, the header below becomes the first record of a fresh
							// file.
							System.IO.File.Delete(sfdFile);
							addRecord(headerLine, sfdFile);

							foreach (ObjectId selectedObjId in ss.GetObjectIds())
							{
								// Every selected object is cast to CogoPoint, so a non-point in
								// the selection throws, leaving the rows written before it in the
								// file.
								CogoPoint cPoint = (CogoPoint)acTrans.GetObject(selectedObjId, OpenMode.ForWrite);

								double eastingX = cPoint.Location.X;
								double northingY = cPoint.Location.Y;
								double elevZ = cPoint.Elevation;
								uint pNum = cPoint.PointNumber;
								Point3d cPointLocation = cPoint.Location;


								// Passing false keeps the closest point on the alignment itself, so
								// a point beyond either end is measured to that end.
								Point3d closestPoint = curAlign.GetClosestPointTo(cPointLocation, false);

								// The distance is measured in plan only, because the point's own X
								// and Y are paired with the closest point's Z. For example, a
								// point at (10,5,100) with closest point (10,0,0) gives an offset
								// of 5, and the value carries no left or right sign.
								double distFromAlign = closestPoint.DistanceTo(new Point3d(eastingX, northingY, closestPoint.Z));
								// An offset of exactly zero means the point lies on the alignment,
								// so its own location is measured; otherwise the closest point is.
								// Both branches add StartingStation, so a point 250 along an
								// alignment starting at station 1000 is written with station 1250.
								if (distFromAlign == 0)
								{
									double closestStation = curAlign.StartingStation + curAlign.GetDistAtPoint(cPointLocation);
									addRecord(pNum.ToString(), closestStation, elevZ.ToString(), distFromAlign, eastingX, northingY, sfdFile);
								}
								else
								{
									double closestStation = curAlign.StartingStation + curAlign.GetDistAtPoint(closestPoint);
									addRecord(pNum.ToString(), closestStation, elevZ.ToString(), distFromAlign, eastingX, northingY, sfdFile);
								}
							}
							//close file
							using (StreamWriter sw = new StreamWriter(sfdFile, true))
							{
								// The writer is opened in append mode and closed at once, so it
								// adds nothing to the file.
								sw.Close();
							}

							// Every ".csv" in the path is replaced, so C:\out\pts.csv gives
							// C:\out\pts-Sorted.csv as the target for the sorted copy.
							string filePathsorted = sfdFile.Replace(".csv", "-Sorted.csv");
							sortStaElevCSV(sfdFile, filePathsorted);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any exception from the prompts, casts or file writes ends the export and prints
				// its full text.
				ed.WriteMessage(ex.ToString());
			}
		}

		/// <summary>
		/// Places new points on the straight plan line between two picked points. The user picks
		/// the points, then repeatedly enters an elevation, and each valid one adds a point where
		/// the straight grade between them reaches that value.
		/// </summary>
		[CommandMethodAttribute("InterpElevCOGOPt")]
		public static void InterpElevCOGOPt()
		{//Command that modifies a Civil 3D file
			Document acDoc = acApp.DocumentManager.MdiActiveDocument;
			Database acCurDB = acDoc.Database;
			Editor ed = acDoc.Editor;

			// Entry 0 becomes the number value and entry 1 the starting description; "0.00" is the
			// elevation default shown in the prompt until the user types another value.
			string[] pointSettings = GetPointSettings();
			string numValue = pointSettings[0];
			string descValue = pointSettings[1];
			string elevValue = "0.00";

			//Open transaction manager
			using (Transaction acTrans = acCurDB.TransactionManager.StartTransaction())
			{

				//Select start cogo point
				PromptEntityOptions peoStart = new PromptEntityOptions("\nSelect a COGO point: ");
				// If either pick is not OK, the command skips straight to committing the outer
				// transaction with nothing changed.
				PromptEntityResult perStart = ed.GetEntity(peoStart);

				if (perStart.Status == PromptStatus.OK)
				{


					//Assign a variable to the current selected point
					CogoPoint InitPoint = (CogoPoint)acTrans.GetObject(perStart.ObjectId, OpenMode.ForRead);
					Point3d StartPntLoc = InitPoint.Location;

					//assign variables for X and Y
					double StartPntX = StartPntLoc.X;
					// Only X and Y are kept in the 2D points below, so the distance and the
					// interpolation work in plan.
					double StartPntY = StartPntLoc.Y;

					//Assign Id for start point
					Point2d StartPntId = new Point2d(StartPntX, StartPntY);

					//Assign elevation
					double StartPntElevation = InitPoint.Elevation;


					//Select end cogo point
					PromptEntityOptions peoEnd = new PromptEntityOptions("\nSelect a COGO point: ");
					PromptEntityResult perEnd = ed.GetEntity(peoEnd);

					if (perEnd.Status == PromptStatus.OK)
					{

						//Assign variable to current selected point
						CogoPoint EndPoint = (CogoPoint)acTrans.GetObject(perEnd.ObjectId, OpenMode.ForRead);
						Point3d EndPntLoc = EndPoint.Location;

						//assign varialbes for X and Y
						double EndPntX = EndPntLoc.X;
						double EndPntY = EndPntLoc.Y;

						//Assign Id for end point
						Point2d EndPntId = new Point2d(EndPntX, EndPntY);


						double EndPntElevation = EndPoint.Elevation;

						// This is the horizontal distance between the two picks. If both share X
						// and Y, it is 0 and the grade below becomes infinite or NaN.
						double d = StartPntId.GetDistanceTo(EndPntId);

						// The grade is the rise per unit of horizontal distance. For example, with
						// a start at 100, an end at 110 and 50 apart, it is 0.2.
						double e = (EndPntElevation - StartPntElevation) / d;

						// The result is declared outside the loop so the while condition can read
						// the last elevation prompt's status; any non-OK status ends the loop.
						PromptResult dlgResult;

						do //Allows user to use multiple elevations while COGO points are selected
						{

							// Each pass commits its own transaction inside the command's, so points
							// already placed are kept once the command's transaction commits.
							using (Transaction ca = acCurDB.TransactionManager.StartTransaction())
							{
								// Display a dialog asking for the elevation
								PromptStringOptions pStrOpts = new PromptStringOptions("\nELEV for interpolated COGO point" + "<" + elevValue + ">" + ": ");
								// Pressing Enter with no text gives an empty StringResult, which
								// takes the second branch below and reuses the last elevation.
								dlgResult = ed.GetString(pStrOpts);


								// Typed text becomes the new default before it is parsed.
								if (dlgResult.StringResult != string.Empty)
								{
									elevValue = dlgResult.StringResult;

									double CElevation;
									// A non-numeric entry breaks out of the loop before ca.Commit,
									// which ends the prompts. Points placed on earlier passes
									// stay, because their own transactions have already committed.
									if (!double.TryParse(elevValue, out CElevation)) { ed.WriteMessage("\nValue is not a number."); break; }

									if (dlgResult.Status == PromptStatus.OK)
									{
										// Assumes that the gradient is a straight line.
										if (EndPntElevation > StartPntElevation && (CElevation >= StartPntElevation) && (EndPntElevation >= CElevation))
										{
											// Here f is the horizontal distance from the start
											// point. For example, (104 - 100) / 0.2 = 20.
											double f = (CElevation - StartPntElevation) / e;

											// The two-vertex polyline is never added to the
											// drawing. It only serves to find the point at
											// distance f from the start along the plan line, and
											// the elevation reaches AddCOGOPt as its own argument.
											Polyline interpLine = new Polyline();
											interpLine.AddVertexAt(0, StartPntId, 0, 0, 0);
											interpLine.AddVertexAt(1, EndPntId, 0, 0, 0);

											var pntInterp = interpLine.GetPointAtDist(f);


											PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
											PromptResult dlgResult2 = ed.GetString(pStrOpts2);
											// Non-empty text replaces the description and becomes
											// the default for later passes. Enter keeps the
											// current one, and a non-OK status places no point.
											if (dlgResult2.Status == PromptStatus.OK && dlgResult2.StringResult != string.Empty)
											{
												descValue = dlgResult2.StringResult;
												AddCOGOPt(pntInterp, descValue, CElevation, numValue);
											}
											else if (dlgResult2.Status == PromptStatus.OK)
											{
												AddCOGOPt(pntInterp, descValue, CElevation, numValue);
											}


										}

										//Profile goes downhill
										else if (StartPntElevation > EndPntElevation && CElevation >= EndPntElevation && (StartPntElevation >= CElevation))
										{
											// Downhill, both the grade and the numerator are
											// negative, so f stays positive. For example, with a
											// start at 110, an end at 100 and 50 apart, e is -0.2,
											// and an elevation of 106 gives f = (106 - 110) / -0.2
											// = 20.
											double f = (CElevation - StartPntElevation) / e;

											Polyline interpLine = new Polyline();
											interpLine.AddVertexAt(0, StartPntId, 0, 0, 0);
											interpLine.AddVertexAt(1, EndPntId, 0, 0, 0);

											var pntInterp = interpLine.GetPointAtDist(f);


											PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
											PromptResult dlgResult2 = ed.GetString(pStrOpts2);
											if (dlgResult2.Status == PromptStatus.OK && dlgResult2.StringResult != string.Empty)
											{
												descValue = dlgResult2.StringResult;
												AddCOGOPt(pntInterp, descValue, CElevation, numValue);
											}
											else if (dlgResult2.Status == PromptStatus.OK)
											{
												AddCOGOPt(pntInterp, descValue, CElevation, numValue);
											}
										}

										else
										{
											// The point is skipped, and the loop still commits and
											// asks for the next elevation.
											ed.WriteMessage("\nElevation was not between points.");
										}

									}
								}
								else if (dlgResult.StringResult == string.Empty)//else statement for if enter was clicked instead of having text in setting box
								{
									// This reuses the last typed elevation, or "0.00" on the first
									// pass, so Enter repeats the previous value.
									double CElevation = Convert.ToDouble(elevValue);

									if (dlgResult.Status == PromptStatus.OK)
									{
										// Assumes that the gradient is a straight line.
										if (EndPntElevation > StartPntElevation && (CElevation >= StartPntElevation) && (EndPntElevation >= CElevation))
										{
											double f = (CElevation - StartPntElevation) / e;

											Polyline interpLine = new Polyline();
											interpLine.AddVertexAt(0, StartPntId, 0, 0, 0);
											interpLine.AddVertexAt(1, EndPntId, 0, 0, 0);

											var pntInterp = interpLine.GetPointAtDist(f);


											PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
											PromptResult dlgResult2 = ed.GetString(pStrOpts2);
											if (dlgResult2.Status == PromptStatus.OK && dlgResult2.StringResult != string.Empty)
											{
												descValue = dlgResult2.StringResult;
												AddCOGOPt(pntInterp, descValue, CElevation, numValue);
											}
											else if (dlgResult2.Status == PromptStatus.OK)
											{
												AddCOGOPt(pntInterp, descValue, CElevation, numValue);
											}

										}

										//Profile goes downhill
										else if (StartPntElevation > EndPntElevation && CElevation >= EndPntElevation && (StartPntElevation >= CElevation))
										{
											double f = (CElevation - StartPntElevation) / e;

											Polyline interpLine = new Polyline();
											interpLine.AddVertexAt(0, StartPntId, 0, 0, 0);
											interpLine.AddVertexAt(1, EndPntId, 0, 0, 0);

											var pntInterp = interpLine.GetPointAtDist(f);


											PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
											PromptResult dlgResult2 = ed.GetString(pStrOpts2);
											if (dlgResult2.Status == PromptStatus.OK && dlgResult2.StringResult != string.Empty)
											{
												descValue = dlgResult2.StringResult;
												AddCOGOPt(pntInterp, descValue, CElevation, numValue);
											}
											else if (dlgResult2.Status == PromptStatus.OK)
											{
												AddCOGOPt(pntInterp, descValue, CElevation, numValue);
											}

										}

										else
										{
											ed.WriteMessage("\nElevation was not between points.");
										}
									}
								}
								// Each pass commits its own transaction, whether or not a point
								// was placed.
								ca.Commit();
							}

							// Queuing a graphics flush lets points placed on this pass show while
							// the next prompt waits.
							acCurDB.TransactionManager.QueueForGraphicsFlush();
						}
						while (dlgResult.Status == PromptStatus.OK);
					}


				}

				// Commit the changes and dispose of the transaction
				acTrans.Commit();
			}

		}

		/// <summary>
		/// Works like the plan-line command but measures along a picked alignment. Each picked
		/// point is projected onto the alignment, and new points are placed at the alignment
		/// distance where the straight grade reaches the entered elevation.
		/// </summary>
		[CommandMethodAttribute("InterpElevAlignmentCOGOPt")]
		public static void InterpElevAlignmentCOGOPt()
		{
			//Command that modifies a Civil 3D file
			Document acDoc = acApp.DocumentManager.MdiActiveDocument;
			Database acCurDB = acDoc.Database;
			Editor ed = acDoc.Editor;

			string[] pointSettings = GetPointSettings();
			string numValue = pointSettings[0];
			string descValue = pointSettings[1];
			// This is the elevation default shown in the prompt and reused when Enter is pressed
			// with no text.
			string elevValue = "0.00";

			//Open transaction manager
			using (Transaction acTrans = acCurDB.TransactionManager.StartTransaction())
			{

				//Select start cogo point
				PromptEntityOptions peoStart = new PromptEntityOptions("\nSelect a COGO point: ");
				PromptEntityResult perStart = ed.GetEntity(peoStart);

				if (perStart.Status == PromptStatus.OK)
				{
					//Assign a variable to the current selected point
					CogoPoint InitPoint = (CogoPoint)acTrans.GetObject(perStart.ObjectId, OpenMode.ForRead);
					Point3d StartPntLoc = InitPoint.Location;

					//Assign elevation
					double StartPntElevation = InitPoint.Elevation;

					//Select end cogo point
					PromptEntityOptions peoEnd = new PromptEntityOptions("\nSelect a COGO point: ");
					PromptEntityResult perEnd = ed.GetEntity(peoEnd);

					if (perEnd.Status == PromptStatus.OK)
					{

						//Assign variable to current selected point
						CogoPoint EndPoint = (CogoPoint)acTrans.GetObject(perEnd.ObjectId, OpenMode.ForRead);
						Point3d EndPntLoc = EndPoint.Location;

						double EndPntElevation = EndPoint.Elevation;

						//select alignment
						PromptEntityOptions peoAlign = new PromptEntityOptions("\nSelect an alignment: ");
						PromptEntityResult perAlign = ed.GetEntity(peoAlign);

						if (perAlign.Status == PromptStatus.OK)
						{
							// The third pick must be an Alignment, otherwise the cast throws.
							Alignment intAlignment = (Alignment)acTrans.GetObject(perAlign.ObjectId, OpenMode.ForRead);

							// Each point is measured along the alignment at its closest point on
							// it, so the points may lie off the alignment.
							double startStation = intAlignment.GetDistAtPoint(intAlignment.GetClosestPointTo(StartPntLoc, false));
							double finalStation = intAlignment.GetDistAtPoint(intAlignment.GetClosestPointTo(EndPntLoc, false));

							// The order of the projections sets the direction: new points sit at
							// startStation + f when the end lies further along, and at
							// startStation - f when it lies earlier. Equal distances match neither
							// branch, so no elevation is asked for.
							if (finalStation > startStation)
							{
								double d = finalStation - startStation;

								// For example, a start at distance 200 with elevation 100 and an
								// end at 300 with elevation 110 give e = 0.1, and an elevation of
								// 105 gives f = 50, placed at distance 250.
								double e = (EndPntElevation - StartPntElevation) / d;

								PromptResult dlgResult;

								do //Allows user to use multiple elevations while COGO points are selected
								{

									using (Transaction ca = acCurDB.TransactionManager.StartTransaction())
									{
										// Display a dialog asking for the elevation
										PromptStringOptions pStrOpts = new PromptStringOptions("\nELEV of interpolated point" + "<" + elevValue + ">" + ": ");
										dlgResult = ed.GetString(pStrOpts);
										if (dlgResult.StringResult != string.Empty)
										{
											elevValue = dlgResult.StringResult;

											double interpElevation;
											// A non-numeric entry leaves the loop without
											// committing this pass, and points from earlier passes
											// remain.
											if (!double.TryParse(elevValue, out interpElevation)) { ed.WriteMessage("\nValue is not a number."); break; }

											if (dlgResult.Status == PromptStatus.OK)
											{
												// Assumes that the gradient is a straight line.
												if (EndPntElevation > StartPntElevation && (interpElevation >= StartPntElevation) && (EndPntElevation >= interpElevation))
												{
													double f = (interpElevation - StartPntElevation) / e;

													// The result is a point on the alignment itself, not
													// on a line between the two picks.
													Point3d interpPntLoc = intAlignment.GetPointAtDist(startStation + f);

													PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
													PromptResult dlgResult2 = ed.GetString(pStrOpts2);
													// Only the text is tested here, not the prompt
													// status. Non-empty text becomes the description and
													// default, and otherwise the current description is
													// used.
													if (dlgResult2.StringResult != string.Empty)
													{
														descValue = dlgResult2.StringResult;
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
													else if (dlgResult2.StringResult == string.Empty)
													{
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}


												}

												//Profile goes downhill
												else if (StartPntElevation > EndPntElevation && interpElevation > EndPntElevation && (StartPntElevation > interpElevation))
												{
													double f = (interpElevation - StartPntElevation) / e;

													Point3d interpPntLoc = intAlignment.GetPointAtDist(startStation + f);

													PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
													PromptResult dlgResult2 = ed.GetString(pStrOpts2);
													if (dlgResult2.StringResult != string.Empty)
													{
														descValue = dlgResult2.StringResult;
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
													else if (dlgResult2.StringResult == string.Empty)
													{
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
												}

												else
												{
													ed.WriteMessage("\nElevation not between points.");
												}
											}

										}
										else if (dlgResult.StringResult == string.Empty)
										{//for if enter is pressed instead of text in prompt box
											// With no text typed, the last elevation, or "0.00",
											// is parsed again.
											double interpElevation = Convert.ToDouble(elevValue);

											if (dlgResult.Status == PromptStatus.OK)
											{
												// Assumes that the gradient is a straight line.
												if (EndPntElevation > StartPntElevation && (interpElevation >= StartPntElevation) && (EndPntElevation >= interpElevation))
												{
													double f = (interpElevation - StartPntElevation) / e;

													Point3d interpPntLoc = intAlignment.GetPointAtDist(startStation + f);

													PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
													PromptResult dlgResult2 = ed.GetString(pStrOpts2);
													if (dlgResult2.StringResult != string.Empty)
													{
														descValue = dlgResult2.StringResult;
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
													else if (dlgResult2.StringResult == string.Empty)
													{
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}

												}

												//Profile goes downhill
												else if (StartPntElevation > EndPntElevation && interpElevation > EndPntElevation && (StartPntElevation > interpElevation))
												{
													double f = (interpElevation - StartPntElevation) / e;

													Point3d interpPntLoc = intAlignment.GetPointAtDist(startStation + f);

													PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
													PromptResult dlgResult2 = ed.GetString(pStrOpts2);
													if (dlgResult2.StringResult != string.Empty)
													{
														descValue = dlgResult2.StringResult;
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
													else if (dlgResult2.StringResult == string.Empty)
													{
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}

												}

												else
												{
													ed.WriteMessage("\nElevation not between points.");
												}
											}

										}

										// Each elevation pass is committed on its own, so placed
										// points survive a later cancel.
										ca.Commit();
									}


									// The flush makes new points visible before the next elevation
									// prompt.
									acCurDB.TransactionManager.QueueForGraphicsFlush();
								} while (dlgResult.Status == PromptStatus.OK);
							}

							else if (startStation > finalStation)

							{
								// The distance is kept positive, so the sign of e comes only from
								// the elevation difference, as in the forward case.
								double d = startStation - finalStation;

								double e = (EndPntElevation - StartPntElevation) / d;

								PromptResult dlgResult;

								do //Allows user to use multiple elevations while COGO points are selected
								{

									using (Transaction ca = acCurDB.TransactionManager.StartTransaction())
									{
										// Display a dialog asking for the elevation
										PromptStringOptions pStrOpts = new PromptStringOptions("\nELEV of interpolated point" + "<" + elevValue + ">" + ": ");
										dlgResult = ed.GetString(pStrOpts);
										if (dlgResult.StringResult != string.Empty)
										{
											elevValue = dlgResult.StringResult;

											double interpElevation;
											if (!double.TryParse(elevValue, out interpElevation)) { ed.WriteMessage("\nValue is not a number."); break; }

											if (dlgResult.Status == PromptStatus.OK)
											{
												// Assumes that the gradient is a straight line.
												if (EndPntElevation > StartPntElevation && (interpElevation >= StartPntElevation) && (EndPntElevation >= interpElevation))
												{
													double f = (interpElevation - StartPntElevation) / e;

													// Subtracting f walks back toward the alignment's
													// start. For example, a start at 300 with elevation
													// 100 and an end at 200 with elevation 110 give e =
													// 0.1, and an elevation of 104 gives f = 40, placed
													// at distance 260.
													Point3d interpPntLoc = intAlignment.GetPointAtDist(startStation - f);

													PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
													PromptResult dlgResult2 = ed.GetString(pStrOpts2);
													if (dlgResult2.StringResult != string.Empty)
													{
														descValue = dlgResult2.StringResult;
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
													else if (dlgResult2.StringResult == string.Empty)
													{
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}


												}

												//Profile goes downhill
												else if (StartPntElevation > EndPntElevation && interpElevation > EndPntElevation && (StartPntElevation > interpElevation))
												{
													// Downhill, f is again positive because both
													// (elevation - start) and e are negative.
													double f = (interpElevation - StartPntElevation) / e;

													Point3d interpPntLoc = intAlignment.GetPointAtDist(startStation - f);

													PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
													PromptResult dlgResult2 = ed.GetString(pStrOpts2);
													if (dlgResult2.StringResult != string.Empty)
													{
														descValue = dlgResult2.StringResult;
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
													else if (dlgResult2.StringResult == string.Empty)
													{
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
												}

												else
												{
													ed.WriteMessage("\nElevation not between points.");
												}
											}

										}
										else if (dlgResult.StringResult == string.Empty)
										{//for if enter is pressed instead of text in prompt box
											// As in the forward case, Enter reuses the previous
											// elevation.
											double interpElevation = Convert.ToDouble(elevValue);

											if (dlgResult.Status == PromptStatus.OK)
											{
												// Assumes that the gradient is a straight line.
												if (EndPntElevation > StartPntElevation && (interpElevation >= StartPntElevation) && (EndPntElevation >= interpElevation))
												{
													double f = (interpElevation - StartPntElevation) / e;

													Point3d interpPntLoc = intAlignment.GetPointAtDist(startStation - f);

													PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
													PromptResult dlgResult2 = ed.GetString(pStrOpts2);
													if (dlgResult2.StringResult != string.Empty)
													{
														descValue = dlgResult2.StringResult;
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
													else if (dlgResult2.StringResult == string.Empty)
													{
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}

												}

												//Profile goes downhill
												else if (StartPntElevation > EndPntElevation && interpElevation > EndPntElevation && (StartPntElevation > interpElevation))
												{
													double f = (interpElevation - StartPntElevation) / e;

													Point3d interpPntLoc = intAlignment.GetPointAtDist(startStation - f);

													PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
													PromptResult dlgResult2 = ed.GetString(pStrOpts2);
													if (dlgResult2.StringResult != string.Empty)
													{
														descValue = dlgResult2.StringResult;
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}
													else if (dlgResult2.StringResult == string.Empty)
													{
														AddCOGOPt(interpPntLoc, descValue, interpElevation, numValue);
													}

												}

												else
												{
													ed.WriteMessage("\nElevation not between points.");
												}
											}

										}

										// The commit happens once per pass, after the prompts and
										// any point placement.
										ca.Commit();
									}


									acCurDB.TransactionManager.QueueForGraphicsFlush();
								} while (dlgResult.Status == PromptStatus.OK);
							}


						}
					}


				}

				// Commit the changes and dispose of the transaction
				acTrans.Commit();
			}
		}

		/// <summary>
		/// Adds points at a fixed horizontal increment from the start pick toward the end pick.
		/// Each point gets the elevation of the straight grade between the picks, rounded to two
		/// places, and the description is asked for point by point.
		/// </summary>
		[CommandMethodAttribute("AddStatCOGOPts")]
		public static void AddStatCOGOPts()
		{//Command that modifies a Civil 3D file
			Document acDoc = acApp.DocumentManager.MdiActiveDocument;
			Database acCurDB = acDoc.Database;
			Editor ed = acDoc.Editor;

			string[] pointSettings = GetPointSettings();
			string numValue = pointSettings[0];
			string descValue = pointSettings[1];

			//Open transaction manager
			using (Transaction acTrans = acCurDB.TransactionManager.StartTransaction())
			{

				//Select start cogo point
				PromptEntityOptions peoStart = new PromptEntityOptions("\nSelect a start COGO point:");
				PromptEntityResult perStart = ed.GetEntity(peoStart);

				if (perStart.Status == PromptStatus.OK)
				{


					//Assign a variable to the current selected point
					CogoPoint InitPoint = (CogoPoint)acTrans.GetObject(perStart.ObjectId, OpenMode.ForRead);
					Point3d StartPntLoc = InitPoint.Location;

					//Assign elevation
					double StartPntElevation = InitPoint.Elevation;


					//Select end cogo point
					PromptEntityOptions peoEnd = new PromptEntityOptions("\nSelect an end COGO point:");
					PromptEntityResult perEnd = ed.GetEntity(peoEnd);

					if (perEnd.Status == PromptStatus.OK)
					{

						//Assign variable to current selected point
						CogoPoint EndPoint = (CogoPoint)acTrans.GetObject(perEnd.ObjectId, OpenMode.ForRead);
						Point3d EndPntLoc = EndPoint.Location;


						double EndPntElevation = EndPoint.Elevation;

						// The plan distance between the picks sets both the grade and the number
						// of points.
						double d = new Point2d(StartPntLoc.X, StartPntLoc.Y).GetDistanceTo(new Point2d(EndPntLoc.X, EndPntLoc.Y));

						double e = (EndPntElevation - StartPntElevation) / d;

						// The temporary two-vertex polyline is only used to locate points at a
						// given distance from the start, and it is never added to the drawing.
						Polyline interpLine = new Polyline();


						interpLine.AddVertexAt(0, new Point2d(StartPntLoc.X, StartPntLoc.Y), 0, 0, 0);
						interpLine.AddVertexAt(1, new Point2d(EndPntLoc.X, EndPntLoc.Y), 0, 0, 0);

						PromptDoubleOptions intervalPrompt = new PromptDoubleOptions("\nStation increment:");
						// Rejecting zero keeps the division below defined. A negative increment
						// gives a negative count, so the loop adds nothing.
						intervalPrompt.AllowZero = false;
						PromptDoubleResult intervalPrompt2 = ed.GetDouble(intervalPrompt);

						if (intervalPrompt2.Status == PromptStatus.OK)
						{
							double setStation = intervalPrompt2.Value;
							// For example, a distance of 100 with an increment of 30 gives 3.33,
							// and the loop places points at 30, 60 and 90. The start point is
							// never repeated, and the end point gets a new point only when the
							// distance is an exact multiple of the increment.
							double finalNum = d / setStation;

							for (int addPts = 1; addPts <= finalNum; addPts++)
							{
								double addPtsValue = setStation * addPts;
								Point3d pntinterp = interpLine.GetPointAtDist(addPtsValue);


								// For example, with a grade of 0.1 and a start elevation of 100,
								// the point at 30 gets 103.
								double calcElevation = (e * addPtsValue) + StartPntElevation;

								// Math.Round with two digits uses the default midpoint rule,
								// rounding to even.
								double interpElevation = Math.Round(calcElevation, 2);

								PromptStringOptions pStrOpts2 = new PromptStringOptions("\nDESC" + "<" + descValue + ">" + ": ");
								// The description is asked for every point. Typed text becomes the
								// default for the following points, and empty text keeps the
								// current one.
								PromptResult dlgResult2 = ed.GetString(pStrOpts2);


								if (dlgResult2.StringResult != string.Empty)
								{
									descValue = dlgResult2.StringResult;
									AddCOGOPt(pntinterp, descValue, interpElevation, numValue);
									// No transaction is opened per point here, and acTrans commits
									// once after the loop; the flush only refreshes the display
									// between prompts.
									acCurDB.TransactionManager.QueueForGraphicsFlush();

								}
								else if (dlgResult2.StringResult == string.Empty)
								{
									AddCOGOPt(pntinterp, descValue, interpElevation, numValue);
									acCurDB.TransactionManager.QueueForGraphicsFlush();

								}

							}


						}

					}

				}
				// Commit the changes and dispose of the transaction
				acTrans.Commit();

			}
		}



	}
}
