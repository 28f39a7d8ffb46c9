/*
 * Defines AutoCAD commands that create numbered point blocks from existing drawing objects, and
 * one that attaches link data to an entity. Text2Point and Node2Point turn selected TEXT and POINT
 * entities into blocks. The elevation comes from the parsed text or from the point's Z.
 * AddPtHLLine and AddPtHLLinePoly read the ELEV attribute of two picked blocks, intersect two
 * grade lines in a distance–elevation profile, and insert a block at the solved distance, along a
 * straight bearing or along a polyline. Each block command reads defaults from GetPointSettings,
 * starts numbering from GetNextPtnum and passes layer, position, number, elevation and description
 * to AddBlock.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace ACPOintTools
{
	public partial class AutoCADPoints
	{
		/// <summary>
		/// Each selected text gets its own placement prompt and description prompt. Because ipoint
		/// and desc live outside the loop, the answers given for one text become the bracketed
		/// defaults for the next.
		/// </summary>
		[CommandMethod("Text2Point")]
		public static void Text2Point()
		{
			//Set document manager to active document manager
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

			//Set database to active doc database
			Database db = doc.Database;

			//Set editor to current doc editor
			Editor ed = doc.Editor;

			// Only pointSettings[1], the default description, is used here. Each block's layer is
			// derived from its source text instead of coming from the settings.
			string[] pointSettings = GetPointSettings();
			string desc = pointSettings[1];
			string ipoint = "I";

			//Get next point number
			int ptnum = GetNextPtnum();

			// The transaction is committed at the end of the command whatever the selection
			// status, including when nothing was selected.
			using (Transaction Tx = db.TransactionManager.StartTransaction())
			{
				PromptSelectionResult psr;
				SelectionSet ss;
				// The filter on DXF code 0 restricts selection to single-line TEXT entities, so
				// MTEXT is not picked up and the DBText cast below holds for every selected id.
				TypedValue[] tvs = new TypedValue[1] {
				new TypedValue((int)DxfCode.Start, "TEXT")
			};

				SelectionFilter filter = new SelectionFilter(tvs);
				psr = ed.GetSelection(filter);

				if (psr.Status == PromptStatus.OK)
				{
					ss = psr.Value;
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Number of objects selected: " + ss.Count.ToString());
					foreach (ObjectId id in ss.GetObjectIds())
					{
						// The text is opened only for reading. The block is created through
						// AddBlock, and the text itself is left unchanged.
						DBText txt = (DBText)Tx.GetObject(id, OpenMode.ForRead);
						string txtLayer = txt.Layer;
						// Blocks go to a layer named after the text's layer, e.g. text on TOPO
						// produces blocks on TOPO-Block.
						string blockLayer = txtLayer + "-Block";

						//Create new layer for block
						CreateLayer(blockLayer);

						//Grab text value and convert string to double
						string txtValue = txt.TextString;
						// The text must hold a plain number in the current culture's format. Any
						// other text is reported and skipped.
						double elevValue;
						if (!double.TryParse(txtValue, out elevValue))
						{
							ed.WriteMessage("\nText is not a number: " + txtValue);
							// A skipped text uses no point number, because ptnum is incremented
							// only after a valid placement choice.
							continue;
						}

						PromptStringOptions pso3 = new PromptStringOptions("\nSelect I to insert point at insertion point or A to insert point at attachment point<" + ipoint + ">:");
						PromptResult pr3 = ed.GetString(pso3);
						// If this prompt does not return OK, nothing is placed for this text and
						// the loop moves on to the next one.
						if (pr3.Status == PromptStatus.OK)
						{
							if (pr3.StringResult != string.Empty)
							{
								// The answer is stored before it is checked. An invalid letter
								// therefore becomes the default shown for the next text, and an
								// empty reply there repeats the Invalid option message.
								ipoint = pr3.StringResult;
								ipoint = ipoint.ToUpper();
								if (ipoint == "I")
								{
									// Position is the text's insertion point. Its Z is passed
									// through to AddBlock unchanged; the elevation comes
									// separately from the parsed text.
									Point3d p4 = txt.Position;
									double txtX = p4.X;
									double txtY = p4.Y;
									// The number is incremented before the description prompt. The
									// first block of the command therefore receives GetNextPtnum()
									// plus one.
									ptnum = ptnum + 1;
									PromptStringOptions pso4 = new PromptStringOptions("\nDESC<" + desc + ">:");
									PromptResult pr4 = ed.GetString(pso4);
									// A non-empty answer replaces the description for this and
									// later texts, and an empty one reuses the current value. Both
									// branches call AddBlock with the same arguments apart from
									// desc.
									if (pr4.StringResult != string.Empty)
									{
										desc = pr4.StringResult;
										AddBlock(blockLayer, p4, ptnum, elevValue, desc);
										// Queues the pending graphics for flushing, so the new
										// block can appear on screen while later prompts are still
										// running.
										db.TransactionManager.QueueForGraphicsFlush();
									}
									else if (pr4.StringResult == string.Empty)
									{
										AddBlock(blockLayer, p4, ptnum, elevValue, desc);
										db.TransactionManager.QueueForGraphicsFlush();
									}
								}
								else if (ipoint == "A")
								{
									// AlignmentPoint is the text's justification point and is the
									// position used when A is chosen.
									Point3d p5 = txt.AlignmentPoint;
									double txtX = p5.X;
									double txtY = p5.Y;
									ptnum = ptnum + 1;
									PromptStringOptions pso5 = new PromptStringOptions("\nDESC<" + desc + ">:");
									PromptResult pr5 = ed.GetString(pso5);
									if (pr5.StringResult != string.Empty)
									{
										desc = pr5.StringResult;
										AddBlock(blockLayer, p5, ptnum, elevValue, desc);
										db.TransactionManager.QueueForGraphicsFlush();
									}
									else if (pr5.StringResult == string.Empty)
									{
										AddBlock(blockLayer, p5, ptnum, elevValue, desc);
										db.TransactionManager.QueueForGraphicsFlush();
									}
								}
								else
								{
									ed.WriteMessage("Invalid option");
								}
							}
							else if (pr3.StringResult == string.Empty)//Insert a block at the insertion point or at the alignment point of a text object
							{
								ipoint = ipoint.ToUpper();
								if (ipoint == "I")
								{
									Point3d p6 = txt.Position;
									double txtX = p6.X;
									double txtY = p6.Y;
									ptnum = ptnum + 1;
									PromptStringOptions pso6 = new PromptStringOptions("\nDESC<" + desc + ">:");
									PromptResult pr6 = ed.GetString(pso6);
									if (pr6.StringResult != string.Empty)
									{
										desc = pr6.StringResult;
										AddBlock(blockLayer, p6, ptnum, elevValue, desc);
										db.TransactionManager.QueueForGraphicsFlush();
									}
									else if (pr6.StringResult == string.Empty)
									{
										AddBlock(blockLayer, p6, ptnum, elevValue, desc);
										db.TransactionManager.QueueForGraphicsFlush();
									}
								}
								else if (ipoint == "A")
								{
									Point3d p7 = txt.AlignmentPoint;
									double txtX = p7.X;
									double txtY = p7.Y;
									ptnum = ptnum + 1;
									PromptStringOptions pso7 = new PromptStringOptions("\nDESC<" + desc + ">:");
									PromptResult pr7 = ed.GetString(pso7);
									if (pr7.StringResult != string.Empty)
									{
										desc = pr7.StringResult;
										AddBlock(blockLayer, p7, ptnum, elevValue, desc);
										db.TransactionManager.QueueForGraphicsFlush();
									}
									else if (pr7.StringResult == string.Empty)
									{
										AddBlock(blockLayer, p7, ptnum, elevValue, desc);
										db.TransactionManager.QueueForGraphicsFlush();
									}
								}
								else
								{
									ed.WriteMessage("Invalid option");
								}
							}
						}
					}
				}
				else
				{
					// Reached when the selection prompt does not return OK. The commit below still
					// runs.
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Number of objects slected: 0");

				}
				Tx.Commit();
			}
		}

		/// <summary>
		/// Follows the same flow as Text2Point for POINT entities, with no placement prompt: each
		/// block goes at the point's position and takes the point's Z as its elevation.
		/// </summary>
		[CommandMethod("Node2Point")]
		public static void Node2Point()
		{
			//Set document manager to active document manager
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

			//Set database to active doc database
			Database db = doc.Database;

			//Set editor to current doc editor
			Editor ed = doc.Editor;

			string[] pointSettings = GetPointSettings();
			string desc = pointSettings[1];

			//Get next point number
			int ptnum = GetNextPtnum();

			using (Transaction Tx = db.TransactionManager.StartTransaction())
			{
				PromptSelectionResult psr;
				SelectionSet ss;
				// The POINT filter ensures that each selected id opens as a DBPoint.
				TypedValue[] tvs = new TypedValue[1] {
				new TypedValue((int)DxfCode.Start, "POINT")
			};

				SelectionFilter filter = new SelectionFilter(tvs);
				psr = ed.GetSelection(filter);

				if (psr.Status == PromptStatus.OK)
				{
					ss = psr.Value;
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Number of objects selected: " + ss.Count.ToString());
					foreach (ObjectId id in ss.GetObjectIds())
					{
						DBPoint pt = (DBPoint)Tx.GetObject(id, OpenMode.ForRead);
						string ptLayer = pt.Layer;
						// Uses the same layer naming as Text2Point, e.g. a point on SURVEY
						// produces a block on SURVEY-Block.
						string blockLayer = ptLayer + "-Block";

						//Create new layer for block
						CreateLayer(blockLayer);

						//Grab point elevation
						double elevValue = pt.Position.Z;

						Point3d p8 = pt.Position;
						// Every selected point uses a number, since this loop has no skip path.
						ptnum = ptnum + 1;
						PromptStringOptions pso8 = new PromptStringOptions("\nDESC<" + desc + ">:");
						PromptResult pr8 = ed.GetString(pso8);
						// An empty answer keeps the current description, and any other text
						// replaces it for the following points.
						if (pr8.StringResult != string.Empty)
						{
							desc = pr8.StringResult;
							AddBlock(blockLayer, p8, ptnum, elevValue, desc);
						}
						else if (pr8.StringResult == string.Empty)
						{
							AddBlock(blockLayer, p8, ptnum, elevValue, desc);
						}
					}
				}
				else
				{
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Number of objects slected: 0");

				}
				Tx.Commit();
			}
		}

		/// <summary>
		/// Places a block where two grade lines meet between two picked point blocks. The grade in
		/// rises forward from the first block and the grade out rises backward from the second. The
		/// solved point is set off from the first block along the bearing toward the second.
		/// </summary>
		[CommandMethod("AddPtHLLine")]
		public static void AddPtHLLine()
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;
			Database db = doc.Database;

			//Initialize point port settings
			string[] pointSettings = GetPointSettings();
			// Slots 0 to 3 hold the block layer, description, grade in and grade out defaults.
			// Here the layer comes from the settings rather than from the picked entities.
			string blockLayerDef = pointSettings[0];
			string descDef = pointSettings[1];
			string latDef = pointSettings[2];
			string lonDef = pointSettings[3];

			//Get next point number
			int ptnum = GetNextPtnum();
			// Both picks, the grade prompts and the new block share this transaction. An early
			// return for a bad grade leaves it uncommitted, so it is disposed without a commit; no
			// block has been added at that point.
			using (Transaction Tx4 = db.TransactionManager.StartTransaction())
			{
				//Get beginning point
				PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect 1st point: ");
				PromptEntityResult per1 = ed.GetEntity(peo1);
				if (per1.Status == PromptStatus.OK)
				{
					// Each pick must be a block reference carrying an ELEV attribute. Any other
					// entity makes this cast throw InvalidCastException.
					BlockReference lblk1 = (BlockReference)Tx4.GetObject(per1.ObjectId, OpenMode.ForRead, false);
					Point3d P1 = lblk1.Position;
					double PTX1 = P1.X;
					double PTY1 = P1.Y;
					string eleve1 = GetAttribute(Tx4, lblk1, "ELEV");
					var elev1 = Convert.ToDouble(eleve1);



					//Get ending point
					PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect 2nd point: ");
					PromptEntityResult per2 = ed.GetEntity(peo2);
					if (per2.Status == PromptStatus.OK)
					{
						BlockReference lblk2 = (BlockReference)Tx4.GetObject(per2.ObjectId, OpenMode.ForRead, false);
						Point3d P2 = lblk2.Position;
						double PTX2 = P2.X;
						double PTY2 = P2.Y;
						string eleve2 = GetAttribute(Tx4, lblk2, "ELEV");

						//Calculate distance between two points
						double Dist = P1.DistanceTo(P2);
						// Dist above comes from Point3d.DistanceTo, so it includes any difference
						// in Z between the two block positions.
						var elev2 = Convert.ToDouble(eleve2);

						//Achieve the angle of the two points
						Point2d PT1 = new Point2d(PTX1, PTY1);
						Point2d PT2 = new Point2d(PTX2, PTY2);
						Vector2d vec = PT1.GetVectorTo(PT2);
						// This is the bearing from the first block to the second in the XY plane.
						// It is later used to set off the solved point from the first block.
						double ang = vec.Angle;

						// nrad is a very long run used to build each grade's far end point. The
						// two segments then behave like lines and can meet anywhere the grades
						// cross within that span.
						double nrad = 99999999;

						//Determine grade in
						PromptStringOptions pso3 = new PromptStringOptions("\nGrade in<" + latDef + "%>:");
						// Grades are entered as percentages. An empty answer keeps the bracketed
						// default from the settings.
						PromptResult pr3 = ed.GetString(pso3);
						if (pr3.Status == PromptStatus.OK)
						{
							if (pr3.StringResult != string.Empty)
							{
								latDef = pr3.StringResult;
								double gradeIn;
								// A grade that is not a number prints a message and ends the
								// command before any point number is used.
								if (!double.TryParse(latDef, out gradeIn))
								{
									ed.WriteMessage("\nGrade in must be a number.");
									return;
								}

								//Determine grade out
								PromptStringOptions pso4 = new PromptStringOptions("\nGrade out<" + lonDef + "%>:");
								PromptResult pr4 = ed.GetString(pso4);
								if (pr4.Status == PromptStatus.OK)
								{
									if (pr4.StringResult != string.Empty)
									{
										lonDef = pr4.StringResult;
										double gradeOut;
										if (!double.TryParse(lonDef, out gradeOut))
										{
											ed.WriteMessage("\nGrade out must be a number.");
											return;
										}
										// In profile coordinates, x is the distance from the first
										// block and y is the elevation. Line one runs from (0,
										// elev1) forward at grade in. Line two runs from (Dist,
										// elev2) backward at grade out. With elev1 = elev2 = 100,
										// Dist = 100 and both grades 2, y = 100 + 0.02x meets y =
										// 100 + 0.02(100 − x) at x = 50, elevation 101.
										double intIn = FindLineIntersection(0, elev1, 0 + nrad, elev1 + nrad * (gradeIn / 100), Dist, elev2, Dist - nrad, elev2 + nrad * (gradeOut / 100));
										// A result of -1 is taken as no intersection. It is the
										// only failure value checked.
										if (intIn != -1)
										{
											// The elevation is recomputed from the grade-in line
											// at the solved distance. It is rounded to two
											// decimals before being written, e.g. 101.004 becomes
											// 101.
											double elev = elev1 + (gradeIn / 100) * intIn;
											double grade = Math.Round(elev, 2);

											//Determine if point is solved using grade and distance along line.
											Point3d ParalP = PolarPoints(P1, ang, intIn);

											// A number is taken only once a point has been solved,
											// so the no-intersection case uses none. ParalP comes
											// from PolarPoints, given the first block, the bearing
											// and the solved distance.
											ptnum = ptnum + 1;

											PromptStringOptions opts = new PromptStringOptions("\nDESC<" + descDef + ">:");
											PromptResult res = ed.GetString(opts);
											if (res.StringResult != String.Empty)
											{
												descDef = res.StringResult;
												AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
											}
											else if (res.StringResult == String.Empty)
											{
												AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
											}
										}
										else if (intIn == -1)
										{
											ed.WriteMessage("No intersection found using these two points");
										}
									}
									else if (pr4.StringResult == string.Empty)
									{
										double valOut = Convert.ToDouble(lonDef);
										double intIn = FindLineIntersection(0, elev1, 0 + nrad, elev1 + nrad * (gradeIn / 100), Dist, elev2, Dist - nrad, elev2 + nrad * (valOut / 100));
										if (intIn != -1)
										{
											double elev = elev1 + (gradeIn / 100) * intIn;
											double grade = Math.Round(elev, 2);

											//Determine if point is solved using grade and distance along line.
											Point3d ParalP = PolarPoints(P1, ang, intIn);

											ptnum = ptnum + 1;

											PromptStringOptions opts = new PromptStringOptions("\nDESC<" + descDef + ">:");
											PromptResult res = ed.GetString(opts);
											if (res.StringResult != String.Empty)
											{
												descDef = res.StringResult;
												AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
											}
											else if (res.StringResult == String.Empty)
											{
												AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
											}
										}
										else if (intIn == -1)
										{
											ed.WriteMessage("No intersection found using these two points");
										}
									}
								}
							}
							else if (pr3.StringResult == string.Empty)
							{
								// Keeping the default grade in converts latDef directly. The
								// grade-out handling below mirrors the branch that used a typed
								// grade in.
								double valIn = Convert.ToDouble(latDef);

								//Determine grade out
								PromptStringOptions pso4 = new PromptStringOptions("\nGrade out<" + lonDef + "%>:");
								PromptResult pr4 = ed.GetString(pso4);
								if (pr4.Status == PromptStatus.OK)
								{
									if (pr4.StringResult != string.Empty)
									{
										lonDef = pr4.StringResult;
										double gradeOut;
										if (!double.TryParse(lonDef, out gradeOut))
										{
											ed.WriteMessage("\nGrade out must be a number.");
											return;
										}
										double intIn = FindLineIntersection(0, elev1, 0 + nrad, elev1 + nrad * (valIn / 100), Dist, elev2, Dist - nrad, elev2 + nrad * (gradeOut / 100));
										if (intIn != -1)
										{
											double elev = elev1 + (valIn / 100) * intIn;
											double grade = Math.Round(elev, 2);

											//Determine if point is solved using grade and distance along line.
											Point3d ParalP = PolarPoints(P1, ang, intIn);

											ptnum = ptnum + 1;

											PromptStringOptions opts = new PromptStringOptions("\nDESC<" + descDef + ">:");
											PromptResult res = ed.GetString(opts);
											if (res.StringResult != String.Empty)
											{
												descDef = res.StringResult;
												AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
											}
											else if (res.StringResult == String.Empty)
											{
												AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
											}
										}
										else if (intIn == -1)
										{
											ed.WriteMessage("No intersection found using these two points");
										}
									}
									else if (pr4.StringResult == string.Empty)
									{
										double valOut = Convert.ToDouble(lonDef);
										double intIn = FindLineIntersection(0, elev1, 0 + nrad, elev1 + nrad * (valIn / 100), Dist, elev2, Dist - nrad, elev2 + nrad * (valOut / 100));
										if (intIn != -1)
										{
											double elev = elev1 + (valIn / 100) * intIn;
											double grade = Math.Round(elev, 2);

											//Determine if point is solved using grade and distance along line.
											Point3d ParalP = PolarPoints(P1, ang, intIn);

											ptnum = ptnum + 1;

											PromptStringOptions opts = new PromptStringOptions("\nDESC<" + descDef + ">:");
											PromptResult res = ed.GetString(opts);
											if (res.StringResult != String.Empty)
											{
												descDef = res.StringResult;
												AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
											}
											else if (res.StringResult == String.Empty)
											{
												AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
											}
										}
										else if (intIn == -1)
										{
											ed.WriteMessage("No intersection found using these two points");
										}
									}
								}
							}
						}
					}
				}
				// Committed on every path that reaches here, including cancelled picks, which add
				// nothing.
				Tx4.Commit();
			}
		}

		/// <summary>
		/// Works like AddPtHLLine, but distances are measured along a picked polyline. Each block's
		/// position becomes a distance along it, and the grades are intersected over the difference
		/// of those distances. The new block is placed back on the polyline at the solved distance.
		/// </summary>
		[CommandMethod("AddPtHLLinePoly")]
		public static void AddPtHLLinePoly()
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;
			Database db = doc.Database;

			//Initialize point port settings
			string[] pointSettings = GetPointSettings();
			string blockLayerDef = pointSettings[0];
			string descDef = pointSettings[1];
			string latDef = pointSettings[2];
			string lonDef = pointSettings[3];

			//Get next point number
			int ptnum = GetNextPtnum();
			using (Transaction Tx4 = db.TransactionManager.StartTransaction())
			{
				//Select polyline
				PromptEntityOptions polyOpt = new PromptEntityOptions("\nSelect polyline: ");
				PromptEntityResult polyRes = ed.GetEntity(polyOpt);
				if (polyRes.Status == PromptStatus.OK)
				{
					// The first pick must be a lightweight Polyline, or this cast throws.
					Polyline pline = (Polyline)Tx4.GetObject(polyRes.ObjectId, OpenMode.ForRead, false);

					//Get beginning point
					PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect 1st point: ");
					PromptEntityResult per1 = ed.GetEntity(peo1);
					if(per1.Status == PromptStatus.OK)
					{
						BlockReference lblk1 = (BlockReference)Tx4.GetObject(per1.ObjectId, OpenMode.ForRead, false);
						Point3d P1 = lblk1.Position;
						// GetDistAtPoint measures from the polyline's start, so each block
						// position has to lie on the polyline.
						double distBeg = pline.GetDistAtPoint(P1);
						string eleve1 = GetAttribute(Tx4, lblk1, "ELEV");
						double elev1 = Convert.ToDouble(eleve1);
						
						//Get ending point
						PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect 2nd point: ");
						PromptEntityResult per2 = ed.GetEntity(peo2);
						if (per2.Status == PromptStatus.OK)
						{
							BlockReference lblk2 = (BlockReference)Tx4.GetObject(per2.ObjectId, OpenMode.ForRead, false);
							Point3d P2 = lblk2.Position;
							double distEnd = pline.GetDistAtPoint(P2);
							string eleve2 = GetAttribute(Tx4, lblk2, "ELEV");
							double elev2 = Convert.ToDouble(eleve2);


							//Calculate distance between two points
							double Dist = distEnd - distBeg;

							// Dist is the gap along the curve between the two blocks, and it is
							// negative if the second block lies before the first along the
							// polyline. nrad serves the same purpose as in the straight-line
							// command.
							double nrad = 99999999;

							//Determine grade in
							PromptStringOptions pso3 = new PromptStringOptions("\nGrade in<" + latDef + "%>:");
							PromptResult pr3 = ed.GetString(pso3);
							if (pr3.Status == PromptStatus.OK)
							{
								if (pr3.StringResult != string.Empty)
								{
									latDef = pr3.StringResult;
									double gradeIn;
									if (!double.TryParse(latDef, out gradeIn))
									{
										ed.WriteMessage("\nGrade in must be a number.");
										return;
									}

									//Determine grade out
									PromptStringOptions pso4 = new PromptStringOptions("\nGrade out<" + lonDef + "%>:");
									PromptResult pr4 = ed.GetString(pso4);
									if (pr4.Status == PromptStatus.OK)
									{
										if (pr4.StringResult != string.Empty)
										{
											lonDef = pr4.StringResult;
											double gradeOut;
											if (!double.TryParse(lonDef, out gradeOut))
											{
												ed.WriteMessage("\nGrade out must be a number.");
												return;
											}
											// Uses the same profile solve as AddPtHLLine, with x
											// measured from distBeg rather than from the
											// polyline's start.
											double intIn = FindLineIntersection(0, elev1, 0 + nrad, elev1 + nrad * (gradeIn / 100), Dist, elev2, Dist - nrad, elev2 + nrad * (gradeOut / 100));
											// The raw solved distance, including -1, is echoed to
											// the command line before it is checked.
											ed.WriteMessage(intIn.ToString());
											if (intIn != -1)
											{
												// The solved distance is relative to distBeg, so it is
												// added to the first point's station. The result follows
												// the polyline's curves rather than a straight line.
												Point3d ParalP = pline.GetPointAtDist(distBeg + intIn);
												// The elevation follows the grade-in line at the
												// solved distance and is rounded to two decimals.
												double elev = elev1 + (gradeIn / 100) * intIn;
												double grade = Math.Round(elev, 2);

												ptnum = ptnum + 1;

												PromptStringOptions opts = new PromptStringOptions("\nDESC<" + descDef + ">:");
												PromptResult res = ed.GetString(opts);
												if (res.StringResult != String.Empty)
												{
													descDef = res.StringResult;
													AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
												}
												else if (res.StringResult == String.Empty)
												{
													AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
												}
											}
											else if (intIn == -1)
											{
												ed.WriteMessage("No intersection using these two points");
											}
										}
										else if (pr4.StringResult == string.Empty)
										{
											double valOut = Convert.ToDouble(lonDef);
											double intIn = FindLineIntersection(0, elev1, 0 + nrad, elev1 + nrad * (gradeIn / 100), Dist, elev2, Dist - nrad, elev2 + nrad * (valOut / 100));
											ed.WriteMessage(intIn.ToString());
											if (intIn != -1)
											{
												Point3d ParalP = pline.GetPointAtDist(distBeg + intIn);
												double elev = elev1 + (gradeIn / 100) * intIn;
												double grade = Math.Round(elev, 2);

												ptnum = ptnum + 1;

												PromptStringOptions opts = new PromptStringOptions("\nDESC<" + descDef + ">:");
												PromptResult res = ed.GetString(opts);
												if (res.StringResult != String.Empty)
												{
													descDef = res.StringResult;
													AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
												}
												else if (res.StringResult == String.Empty)
												{
													AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
												}
											}
											else if (intIn == -1)
											{
												ed.WriteMessage("No intersection using these two points");
											}
										}
									}
								}
								else if (pr3.StringResult == string.Empty)
								{
									// Keeping the default grade in converts latDef directly. The
									// branches below mirror those that used a typed grade in.
									double valIn = Convert.ToDouble(latDef);

									//Determine grade out
									PromptStringOptions pso4 = new PromptStringOptions("\nGrade out<" + lonDef + "%>:");
									PromptResult pr4 = ed.GetString(pso4);
									if (pr4.Status == PromptStatus.OK)
									{
										if (pr4.StringResult != string.Empty)
										{
											lonDef = pr4.StringResult;
											double gradeOut;
											if (!double.TryParse(lonDef, out gradeOut))
											{
												ed.WriteMessage("\nGrade out must be a number.");
												return;
											}
											double intIn = FindLineIntersection(0, elev1, 0 + nrad, elev1 + nrad * (valIn / 100), Dist, elev2, Dist - nrad, elev2 + nrad * (gradeOut / 100));
											ed.WriteMessage(intIn.ToString());
											if (intIn != -1)
											{
												Point3d ParalP = pline.GetPointAtDist(distBeg + intIn);
												double elev = elev1 + (valIn / 100) * intIn;
												double grade = Math.Round(elev, 2);

												ptnum = ptnum + 1;

												PromptStringOptions opts = new PromptStringOptions("\nDESC<" + descDef + ">:");
												PromptResult res = ed.GetString(opts);
												if (res.StringResult != String.Empty)
												{
													descDef = res.StringResult;
													AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
												}
												else if (res.StringResult == String.Empty)
												{
													AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
												}
											}
											else if (intIn == -1)
											{
												ed.WriteMessage("No intersection using these two points");
											}
										}
										else if (pr4.StringResult == string.Empty)
										{
											double valOut = Convert.ToDouble(lonDef);
											double intIn = FindLineIntersection(0, elev1, 0 + nrad, elev1 + nrad * (valIn / 100), Dist, elev2, Dist - nrad, elev2 + nrad * (valOut / 100));
											ed.WriteMessage(intIn.ToString());
											if (intIn != -1)
											{
												Point3d ParalP = pline.GetPointAtDist(distBeg + intIn);
												double elev = elev1 + (valIn / 100) * intIn;
												double grade = Math.Round(elev, 2);


												ptnum = ptnum + 1;

												PromptStringOptions opts = new PromptStringOptions("\nDESC<" + descDef + ">:");
												PromptResult res = ed.GetString(opts);
												if (res.StringResult != String.Empty)
												{
													descDef = res.StringResult;
													AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
												}
												else if (res.StringResult == String.Empty)
												{
													AddBlock(blockLayerDef, ParalP, ptnum, grade, descDef);
												}
											}
											else if (intIn == -1)
											{
												ed.WriteMessage("No intersection using these two points");
											}
										}
									}
								}
							}
						}
					}
				}
				// Committed on every path that reaches here. A cancelled pick adds nothing, and a
				// bad grade returns before this point.
				Tx4.Commit();
			}
		}

		/// <summary>
		/// Attaches XData to one picked entity under the LPPointLink application name. The record
		/// holds a label, the entity's handle and the string form of a remoting ObjRef created for
		/// it.
		/// </summary>
		[CommandMethod("SXD")]
		public static void SetXData()
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;
			//Select object
			PromptEntityOptions peo = new PromptEntityOptions("\nSelect entity: ");
			PromptEntityResult per = ed.GetEntity(peo);
			if (per.Status == PromptStatus.OK)
			{
				// The transaction starts only after a successful pick, so a cancelled pick leaves
				// the drawing untouched.
				using (Transaction Tx4 = doc.TransactionManager.StartTransaction())
				{
					//Open object for creating xdata
					DBObject dbobj = Tx4.GetObject(per.ObjectId, OpenMode.ForWrite);
					//Create Link to the object using Handle and ObjRef
					Type type = typeof(DBObject);
					// CreateObjRef is the remoting method inherited from MarshalByRefObject. Only
					// the text returned by its ToString is stored.
					System.Runtime.Remoting.ObjRef objref = dbobj.CreateObjRef(type);

					//Create a registered application
					AddRegAppTableRecord("LPPointLink");

					//Create Xdata new way
					using (ResultBuffer rb = new ResultBuffer(
						   new TypedValue(1001, "LPPointLink"),
						   new TypedValue(1000, "Object"),
						   new TypedValue(1000, "Handle:" + dbobj.Handle.ToString()),
						   new TypedValue(1000, "ObjRef" + objref.ToString())))
					{
						// AutoCAD rejects XData whose 1001 name is missing from the RegApp table,
						// which is why AddRegAppTableRecord runs first. The 1000 groups are plain
						// strings. The buffer is disposed when the using block ends, so the
						// assignment must happen inside it.
						dbobj.XData = rb;
					}

					// Commit the transaction
					Tx4.Commit();
				}
			}

		}
	}
}
