/*
 * Turns a run of Civil 3D pipes into an ordered list of sampled 3D points and then into a 3D
 * polyline at the pipe invert plus an offset. GeneratePointsList walks the pipes in one
 * transaction. Straight pipes add structure-face connection points and end points. Curved pipes
 * are sampled along their arc through CreatePolylineBasedOnCurve, which appends to the same list.
 * The combined list is then re-sequenced by nearest-neighbour chaining in OrderPoints.
 * DrawPolyline takes that ordered list, drops each point from pipe centre to invert, adds the
 * offset, and builds an unsaved Polyline3d.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CydeVio.Services
{
    public class CreatePolylineForPipes
    {
        /// <summary>
        /// These are read once, when the object is constructed, so an instance must be created
        /// while a drawing is active and stays tied to that drawing.
        /// </summary>
        Document doc = Application.DocumentManager.MdiActiveDocument;
        Database db = Application.DocumentManager.MdiActiveDocument.Database;
        CivilDocument civilDoc = CivilApplication.ActiveDocument;

        private Document acadDoc;
        /// <summary>
        /// Every point is stored with its owning pipe so that DrawPolyline can later read that
        /// pipe's inner size. Curved pipes are sampled every interval drawing units, and the result
        /// comes back already reordered.
        /// </summary>
        public  List<Tuple<Pipe, Point3d>> GeneratePointsList(List<Pipe> pipes, double interval = 0.5)
        {
            int pipeCounter = 0;
            List<Tuple<Pipe, Point3d>> pointsWithPipes = new List<Tuple<Pipe, Point3d>>();

            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                foreach (Pipe pipe in pipes)
                {
                    Point3d startPoint = pipe.StartPoint;
                    Point3d endPoint = pipe.EndPoint;
                    Vector3d pipeDirection = (endPoint - startPoint).GetNormal();

                    // Connection point for the start of the pipe
                    if (pipe.Radius == 0)
                    {
                        if (pipe.StartStructureId != ObjectId.Null && !pipe.StartStructureId.IsErased)
                        {
                            Structure startStructure = trans.GetObject(pipe.StartStructureId, OpenMode.ForRead) as Structure;
                            // Pipes after the first start half a structure diameter inside the
                            // pipe, past the face of the start structure.
                            if (startStructure != null && pipeCounter != 0)
                            {
                                double structureDiameter = startStructure.DiameterOrWidth;
                                double? structureHeight = startStructure.Height;
                                // Calculate offset start point considering structure and pipe radius
                                Point3d connectionPoint = GetConnectionPoint(startPoint, pipeDirection, structureDiameter, true);
                                pointsWithPipes.Add(new Tuple<Pipe, Point3d>(pipe, connectionPoint));
                            }
                            // The first pipe keeps its raw start point, so the run begins exactly
                            // at that pipe's start.
                            if (startStructure != null && pipeCounter == 0)
                            {
                                pointsWithPipes.Add(new Tuple<Pipe, Point3d>(pipe, startPoint));
                            }
                        }
                        else if (pipeCounter == 0)
                        {
                            pointsWithPipes.Add(new Tuple<Pipe, Point3d>(pipe, startPoint));
                        }
                        if (pipe.EndStructureId != ObjectId.Null && !pipe.EndStructureId.IsErased)
                        {
                            Structure endStructure = trans.GetObject(pipe.EndStructureId, OpenMode.ForRead) as Structure;
                            if (endStructure != null)
                            {
                                // Calculate offset end point considering structure and pipe radius
                                double structureDiameter = endStructure.DiameterOrWidth;
                                double? structureHeight = endStructure.Height;
                                Point3d connectionPoint = GetConnectionPoint(endPoint, pipeDirection, structureDiameter, false);
                                pointsWithPipes.Add(new Tuple<Pipe, Point3d>(pipe, connectionPoint));
                            }
                        }
                        // The raw end point is always added, whether or not an end structure
                        // exists. The next pipe's connection points and nearest-neighbour ordering
                        // then sequence it among them.
                        pointsWithPipes.Add(new Tuple<Pipe, Point3d>(pipe, endPoint));

                    }

                    // Create polyline based on 3D arc points
                    if (pipe.Radius != 0)
                    {
                        CreatePolylineBasedOnCurve(pipe, pointsWithPipes, interval);
                    }

                    // The counter also advances for curved pipes, so only the first pipe in the
                    // input list is treated as the run start.
                    pipeCounter++;
                }
                trans.Commit();
            }
            // The order of the input pipe list does not decide the final sequence; OrderPoints
            // does.
            pointsWithPipes = OrderPoints(pointsWithPipes);
            return pointsWithPipes;
        }
        /// <summary>
        /// Appends the start point, numberOfPoints − 1 interior arc points and the end point to
        /// pointsWithPipes. The model space record is opened, but no entity is added to it.
        /// </summary>
        public void CreatePolylineBasedOnCurve(Pipe pipe, List<Tuple<Pipe, Point3d>> pointsWithPipes, double interval)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                Point3d startPoint = pipe.StartPoint;
                Point3d endPoint = pipe.EndPoint;
                double radius = pipe.Radius;

                // Calculate chord length and central angle
                double chordLength = startPoint.DistanceTo(endPoint);
                // For radius 10 and chord 10 this gives 2·asin(0.5) = π/3 ≈ 1.047 rad. The arc
                // length is then ≈ 10.47, so with interval 0.5 there are 21 segments, each
                // stepping about 0.0499 rad.
                double centralAngle = 2 * System.Math.Asin(chordLength / (2 * radius));

                // Determine the arc length
                double arcLength = radius * centralAngle;

                // Calculate the number of points based on the interval
                int numberOfPoints = (int)System.Math.Ceiling(arcLength / interval);

                // Calculate the angle increment
                double angleIncrement = centralAngle / numberOfPoints;

                // Calculate the center point
                Point3d center = new Point3d((startPoint.X + endPoint.X) / 2, (startPoint.Y + endPoint.Y) / 2, (startPoint.Z + endPoint.Z) / 2);

                // Calculate the perpendicular vector to the chord
                Vector3d chord = endPoint - startPoint;
                Vector3d chordPerpendicular = chord.GetPerpendicularVector();

                // Determine the direction vector for the center of the circle
                Vector3d directionToCenter = chordPerpendicular.GetNormal();

                // Calculate the distance from the midpoint of the chord to the center of the circle
                double distanceToCenter = System.Math.Sqrt(radius * radius - chordLength / 2 * (chordLength / 2));

                // Calculate the center of the circle based on the direction and distance
                Point3d adjustedCenter = center + directionToCenter * distanceToCenter;

                // Check if the curve is downward
                bool isDownward = pipe.Bearing > 0;
                // Rotating by π about the chord midpoint mirrors the centre to the opposite side
                // of the chord in plan, and leaves Z unchanged.
                if (isDownward)
                {
                    // Rotate the adjusted center to the other side
                    adjustedCenter = RotatePoint(adjustedCenter, center, System.Math.PI);
                }

                // Check if the arc is clockwise
                chord = endPoint - startPoint;
                Vector3d chordRelative = chord.GetNormal();
                chord = adjustedCenter - startPoint;
                Vector3d startRelativeToCenter = chord.GetNormal();
                // This is the Z part of the 2D cross product of the chord direction with the
                // start-to-centre direction. A negative sign means the centre lies to the right of
                // the chord, and the arc is then stepped clockwise.
                double crossProductZ = chordRelative.X * startRelativeToCenter.Y - chordRelative.Y * startRelativeToCenter.X;
                bool isClockwise = crossProductZ < 0;

                // Calculate the points on the arc
                pointsWithPipes.Add(new Tuple<Pipe, Point3d>(pipe, startPoint));

                // The loop starts at 1 and stops before numberOfPoints because the exact start and
                // end points are added separately.
                for (int i = 1; i < numberOfPoints; i++)
                {
                    double angle = i * angleIncrement;
                    Point3d pointOnCurve = CalculatePointOnCurve(adjustedCenter, startPoint, endPoint, radius, angle, isClockwise, isDownward);

                    pointsWithPipes.Add(new Tuple<Pipe, Point3d>(pipe, pointOnCurve));
                }
                pointsWithPipes.Add(new Tuple<Pipe, Point3d>(pipe, endPoint));

                // Commit the transaction
                tr.Commit();
            }
        }

        /// <summary>
        /// Places a point on the circle, angle radians from the start point's polar angle around
        /// the centre, in the clockwise or counter-clockwise sense. Z is interpolated linearly by
        /// how far the new point lies along the sweep from the start to the end point.
        /// </summary>
        private static Point3d CalculatePointOnCurve(Point3d center, Point3d start, Point3d end, double radius, double angle, bool isClockwise, bool isDownward)
        {
            double startAngle = System.Math.Atan2(start.Y - center.Y, start.X - center.X);

            // Determine the angle based on the direction of the curve
            var pointAngle = isClockwise ? startAngle - angle : startAngle + angle;

            double x = center.X + radius * System.Math.Cos(pointAngle);
            double y = center.Y + radius * System.Math.Sin(pointAngle);

            // Interpolate the height between the start and end points
            double startX = start.X;
            double endX = end.X;
            double startZ = start.Z;
            double endZ = end.Z;

            // For example, a point a quarter of the way along the sweep gets t = 0.25, so Z sits a
            // quarter of the way from start Z to end Z.
            double endAngle = System.Math.Atan2(end.Y - center.Y, end.X - center.X);
            double sweep = isClockwise ? startAngle - endAngle : endAngle - startAngle;
            if (sweep <= 0) sweep += 2 * System.Math.PI;
            double t = angle / sweep;
            double z = startZ + t * (endZ - startZ);

            return new Point3d(x, y, z);
        }
        /// <summary>
        /// A standard 2D rotation about origin in the XY plane, with Z carried over unchanged.
        /// </summary>
        private static Point3d RotatePoint(Point3d point, Point3d origin, double angle)
        {
            double cosTheta = System.Math.Cos(angle);
            double sinTheta = System.Math.Sin(angle);

            // Translate the point to the origin
            double translatedX = point.X - origin.X;
            double translatedY = point.Y - origin.Y;

            // Rotate the point
            double rotatedX = origin.X + (translatedX * cosTheta - translatedY * sinTheta);
            double rotatedY = origin.Y + (translatedX * sinTheta + translatedY * cosTheta);

            return new Point3d(rotatedX, rotatedY, point.Z);
        }
        private Point3d GetConnectionPoint(Point3d point, Vector3d direction, double diameter, bool isStart)
        {
            // Start points move forward along the pipe direction and end points move backward,
            // each by half the structure diameter. A structure diameter of 1.2 shifts the point
            // 0.6 toward the pipe interior.
            return point + direction * (isStart ? diameter / 2 : -diameter / 2);
        }
        /// <summary>
        /// Returns null for fewer than two points. The polyline is created but not added to any
        /// block table record, and the caller receives the adjusted points alongside it.
        /// </summary>
        public Tuple<Polyline3d, List<Point3d>> DrawPolyline(List<Tuple<Pipe, Point3d>> pointsWithPipes, double offset, Transaction tr)
        {

            if (pointsWithPipes.Count > 1)
            {
                List<Point3d> pointsToConnect = new List<Point3d>();

                foreach (var tuple in pointsWithPipes)
                {
                    Pipe pipe = tuple.Item1;
                    Point3d point = tuple.Item2;
                    // need to offset the Z value
                    double diameter = pipe.InnerDiameterOrWidth;
                    // Inner height is used only when it is positive; otherwise the inner diameter
                    // or width sets the invert drop.
                    double? height = pipe.InnerHeight > 0 ? pipe.InnerHeight : (double?)null;

                    Point3d out_pipeInvertPoint = FindInvertPoint(point, diameter, height);
                    // For a centre Z of 100, inner diameter 0.6 and offset 0.1, the point lands at
                    // 100 − 0.3 + 0.1 = 99.8.
                    Point3d tempPoint = new Point3d(out_pipeInvertPoint.X, out_pipeInvertPoint.Y, out_pipeInvertPoint.Z + offset);
                    pointsToConnect.Add(tempPoint);
                }

                Polyline3d finalpl = new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(pointsToConnect.ToArray()), false);
                return new Tuple<Polyline3d, List<Point3d>>(finalpl, pointsToConnect);

            }
            return null;
        }
        /// <summary>
        /// Assumes centerPoint lies on the pipe's centreline, so half the inner height or diameter
        /// below it is the invert.
        /// </summary>
        private Point3d FindInvertPoint(Point3d centerPoint, double diameterOrWidth, double? height = null)
        {
            double zCoordinate;
            if (height.HasValue)
            {
                zCoordinate = centerPoint.Z - height.Value / 2;
            }
            else
            {
                zCoordinate = centerPoint.Z - diameterOrWidth / 2;
            }

            return new Point3d(centerPoint.X, centerPoint.Y, zCoordinate);
        }
        private List<Tuple<Pipe, Point3d>> OrderPoints(List<Tuple<Pipe, Point3d>> pointsWithPipes)
        {
            if (pointsWithPipes.Count < 2)
                return pointsWithPipes;

            List<Tuple<Pipe, Point3d>> orderedPoints = new List<Tuple<Pipe, Point3d>>();
            // Tuple compares by its items, so entries with the same pipe and equal point collapse
            // into one, and the ordered result can be shorter than the input.
            HashSet<Tuple<Pipe, Point3d>> remainingPoints = new HashSet<Tuple<Pipe, Point3d>>(pointsWithPipes);

            Tuple<Pipe, Point3d> currentPoint = pointsWithPipes[0];
            orderedPoints.Add(currentPoint);
            remainingPoints.Remove(currentPoint);

            // This is a greedy nearest-neighbour chain from the first entry, which runs in
            // quadratic time in the number of points.
            while (remainingPoints.Count > 0)
            {
                Tuple<Pipe, Point3d> closestPoint = FindClosestPoint(currentPoint.Item2, remainingPoints);
                orderedPoints.Add(closestPoint);
                remainingPoints.Remove(closestPoint);
                currentPoint = closestPoint;
            }

            return orderedPoints;
        }

        private Tuple<Pipe, Point3d> FindClosestPoint(Point3d referencePoint, HashSet<Tuple<Pipe, Point3d>> remainingPoints)
        {
            Tuple<Pipe, Point3d> closestPoint = null;
            double minDistance = double.MaxValue;

            foreach (Tuple<Pipe, Point3d> point in remainingPoints)
            {
                double distance = referencePoint.DistanceTo(point.Item2);
                // The comparison is strictly less than, so on equal distances the first entry met
                // in the set's enumeration is kept.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestPoint = point;
                }
            }

            return closestPoint;
        }
    }
}
