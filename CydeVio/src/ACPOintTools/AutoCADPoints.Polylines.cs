/*
 * Two commands build polylines from points the user picks. Add3DPolyLine collects points until a
 * prompt returns anything but OK, and if there are at least two it adds a Polyline3d to the
 * current space. AddPolyline draws rubber-band segments while the user picks. Only when input ends
 * with Enter does it project the points onto the plane of the current UCS, add a lightweight
 * Polyline to model space and regenerate.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace ACPOintTools
{
	public partial class AutoCADPoints
	{
		[CommandMethod("Add3DPolyLine")]
		public void Add3DPolyLine()
		{
			// Get the current database and start a transaction
			Database acCurDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

			Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.
				Core.Application.DocumentManager.MdiActiveDocument.Editor;

			// Collect the picked points
			Point3dCollection polyVertices = new Point3dCollection();
			PromptPointResult pr = null;

			// More points can be read until the user
			// cancels with the Esc key
			do
			{
				// Request for a point
				pr = acDocEd.GetPoint("Pick a 3d point");

				// Read and save the point
				if (pr.Status == PromptStatus.OK)
				{
					// Each accepted pick is kept in order. The first result that is not OK, such
					// as Esc, ends the loop.
					polyVertices.Add(pr.Value);

				}
				else { break; }
			} while (pr.Status == PromptStatus.OK);

			// Create a polyline through the picked points
			Transaction acTrans = acCurDb.TransactionManager.StartTransaction();
			using (acTrans)
			{
				// With zero or one point nothing is drawn, but the transaction is still committed.
				if (polyVertices.Count >= 2)
				{
					using (Polyline3d acPoly = new Polyline3d())
					{
						acPoly.SetDatabaseDefaults();

						// Open the Block table record for write
						using (BlockTableRecord acBlkTblRec = acTrans.GetObject(
												 acCurDb.CurrentSpaceId,
												 OpenMode.ForWrite) as BlockTableRecord)
						{
							// Add the new object to the block table record and the transaction
							acBlkTblRec.AppendEntity(acPoly);
							// The polyline is appended and registered before any vertex is added,
							// and each vertex is then registered in turn.
							acTrans.AddNewlyCreatedDBObject(acPoly, true);

							// Add the vertices to the polyline
							foreach (Point3d point in polyVertices)
							{
								using (PolylineVertex3d acPolyVert = new PolylineVertex3d(point))
								{
									acPoly.AppendVertex(acPolyVert);
									acTrans.AddNewlyCreatedDBObject(acPolyVert, true);
								}
							}
						}
					}
				}
				acTrans.Commit();
			}
		}

		[CommandMethod("AddPolyLine")]
		public void AddPolyline()
		{
			Document doc =
				 Autodesk.AutoCAD.ApplicationServices.
				 Core.Application.DocumentManager.MdiActiveDocument;

			Database db = doc.Database;
			Editor ed = doc.Editor;

			Color polylinecolor = doc.Database.Cecolor;

			Point3dCollection ptcoll = new Point3dCollection();

			PromptPointOptions options = new PromptPointOptions("\nSelect polyline vertex: ");
			// AllowNone makes a bare Enter return PromptStatus.None, which ends input and triggers
			// creation below.
			options.AllowNone = true;
			PromptPointResult prRes = ed.GetPoint(options);

			while (prRes.Status == PromptStatus.OK)
			{
				ptcoll.Add(prRes.Value);

				options.UseBasePoint = true;
				options.BasePoint = prRes.Value;

				prRes = ed.GetPoint(options);

				if (prRes.Status == PromptStatus.OK)
				{
					// DrawVector draws only a temporary segment in the current colour index. It
					// vanishes on regeneration.
					ed.DrawVector(ptcoll[ptcoll.Count - 1], prRes.Value,
						(int)polylinecolor.ColorIndex, false);
				}
			}

			// Only Enter builds the polyline. Esc returns Cancel and the picked points are
			// discarded.
			if (prRes.Status == PromptStatus.None && ptcoll.Count >= 2)
			{
				Matrix3d curUCS = ed.CurrentUserCoordinateSystem;

				Point3d curOrigin = new Point3d(0, 0, 0);
				// This vector is the UCS Z axis carried into world coordinates, which is the UCS
				// normal. It sets both the plane and the polyline's Normal.
				Vector3d curUcsXAxisDirection = new Vector3d(0.0d, 0.0d, 1.0d);
				curUcsXAxisDirection = curUcsXAxisDirection.TransformBy(curUCS);

				Plane plane = new Plane(curOrigin, curUcsXAxisDirection);

				Polyline acPoly =
					new Polyline(ptcoll.Count);

				acPoly.Normal = curUcsXAxisDirection;
				acPoly.Elevation = curUCS.CoordinateSystem3d.Origin.GetAsVector().DotProduct(curUcsXAxisDirection);

				foreach (Point3d pt in ptcoll)
				{
					// Picked points are in UCS coordinates. The UCS matrix turns them into world
					// coordinates, and ParameterOf then gives their 2D coordinates on the plane
					// through the world origin.
					Point3d ptNew = pt.TransformBy(curUCS);

					// Each vertex goes at the end with zero bulge and zero widths, so every
					// segment is straight.
					acPoly.AddVertexAt(acPoly.NumberOfVertices,
						plane.ParameterOf(ptNew), 0.0F, 0.0d, 0.0d);
				}

				// Add the new object to the block table record
				// and add new objects to the transaction
				using (Transaction Tx = db.TransactionManager.StartTransaction())
				{
					BlockTable bt =
						(BlockTable)Tx.
						GetObject(db.BlockTableId, OpenMode.ForRead);
					BlockTableRecord btr =
						(BlockTableRecord)Tx.
						GetObject(bt[BlockTableRecord.ModelSpace],
						OpenMode.ForWrite);
					// Unlike Add3DPolyLine, this always writes to model space.
					ObjectId objectId = btr.AppendEntity(acPoly);
					Tx.AddNewlyCreatedDBObject(acPoly, true);
					Tx.Commit();
				}
			}
			ed.Regen();
		}

	}
}
