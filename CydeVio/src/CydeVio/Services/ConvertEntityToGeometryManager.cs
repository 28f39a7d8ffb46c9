/*
 * Turns drawing and civil-model entities into NetTopologySuite points and line strings that keep
 * elevation. ConvertEntityToGeometry switches on the runtime type and hands each entity to one
 * static converter. Every converter applies the same transform: X and Y become (value + offset) *
 * scaleFactor, while Z is passed through with no offset or scale. Curved pieces (bulged polyline
 * segments, arcs and circles) are split into straight chords whose count comes from arc length
 * divided by interval. Pipes, structures and alignments take their points from helpers in
 * Functions and CreatePolylineForPipes; no state is shared between calls.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Common;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;
using Geometry = NetTopologySuite.Geometries.Geometry;
using AcEntity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace CydeVio.Services
{
    /// <summary>
    /// Has only static members, so callers never need an instance and calls can be made in any
    /// order.
    /// </summary>
    public class ConvertEntityToGeometryManager
    {
        /// <summary>
        /// Returns null both for entity types that have no case and for circles whose assetType
        /// matches none of the three handled strings, so callers must check for null. The interval
        /// is in drawing units, because it is compared with arc lengths before scaling is applied.
        /// </summary>
        public static Geometry ConvertEntityToGeometry(AcEntity entity, double xOffset, double yOffset, double scaleFactor, double interval, string assetType = "")
        {
            switch (entity)
            {
                case Autodesk.AutoCAD.DatabaseServices.Polyline polyline:

                    // Both branches return a LineString. The closed branch appends the first
                    // vertex again when needed, so the output is a closed ring; the open branch
                    // leaves the ends as they are.
                    if (polyline.Closed)
                    {
                        // Handle closed polylines as polygons
                        return ConvertPolylineToPolygonGeometry(polyline, xOffset, yOffset, scaleFactor, interval);
                    }
                    else
                    {
                        // Handle open polylines as lines
                        return ConvertPolylineToGeometry(polyline, xOffset, yOffset, scaleFactor, interval);
                    }
                case Autodesk.AutoCAD.DatabaseServices.BlockReference blockReference:
                    return ConvertBlockReferenceToGeometry(blockReference, xOffset, yOffset, scaleFactor);
                case Autodesk.AutoCAD.DatabaseServices.Line line:
                    return ConvertLineToGeometry(line, xOffset, yOffset, scaleFactor);
                // The assetType comparisons are exact and case-sensitive, so the default empty
                // string falls through to null.
                case Autodesk.AutoCAD.DatabaseServices.Circle circle:
                    // Handle different output based on assetType
                    if (assetType == "Polyline")
                    {
                        return ConvertCircleToGeometry(circle, xOffset, yOffset, scaleFactor, interval);
                    }
                    else if (assetType == "Polygon")
                    {
                        return ConvertCircleToPolygonGeometry(circle, xOffset, yOffset, scaleFactor, interval);
                    }
                    else if (assetType == "Point")
                    {
                        return ConvertCircleCenterPtToGeometry(circle.Center, xOffset, yOffset, scaleFactor);
                    }
                    else
                    {
                        return null;
                    }
                case Autodesk.AutoCAD.DatabaseServices.Arc arc:
                    return ConvertArcToGeometry(arc, xOffset, yOffset, scaleFactor, interval);
                case Autodesk.AutoCAD.DatabaseServices.DBPoint dbPoint:
                    return ConvertDBPointToGeometry(dbPoint, xOffset, yOffset, scaleFactor);
                case Autodesk.AutoCAD.DatabaseServices.Polyline3d polyLine3D:
                    return Convert3DPolyToGeometry(polyLine3D, xOffset, yOffset, scaleFactor, interval);
                case Autodesk.Civil.DatabaseServices.Pipe pipe:
                    return ConvertPipeToGeometry(pipe, xOffset, yOffset, scaleFactor, interval);
                case Autodesk.Civil.DatabaseServices.Structure structure:
                    return ConvertStrToGeometry(structure, xOffset, yOffset, scaleFactor);
                case Autodesk.Civil.DatabaseServices.CogoPoint grpPoint:
                    return ConvertPointGroupToGeometry(grpPoint, xOffset, yOffset, scaleFactor);
                case Autodesk.Civil.DatabaseServices.Alignment alignment:
                    return ConvertAlignToGeometry(alignment, xOffset, yOffset, scaleFactor, interval);
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Walks the vertices in order and densifies each bulged segment into chords. It then makes
        /// the first and last points match so the line string forms a closed ring. The closing
        /// segment, from the last vertex back to the first, is densified like the others.
        /// </summary>
        public static LineString ConvertPolylineToPolygonGeometry(Autodesk.AutoCAD.DatabaseServices.Polyline polyline, double xOffset, double yOffset, double scaleFactor, double interval)
{
    List<Point3d> segmentVertices = new List<Point3d>();
    int count = polyline.NumberOfVertices;

    for (int i = 0; i < count; i++)
    {
        Point3d current = polyline.GetPoint3dAt(i);
        segmentVertices.Add(current);

        // GetSegmentType reports Arc only for segments with a nonzero bulge, so straight segments
        // add just their start vertex.
        if (polyline.GetSegmentType(i) == SegmentType.Arc)
        {
            CircularArc3d arc = polyline.GetArcSegmentAt(i);
            Point3d next = polyline.GetPoint3dAt((i + 1) % count);

            double bulge = polyline.GetBulgeAt(i);
            double dist = current.DistanceTo(next);
            double sagitta = bulge * dist / 2.0;
            double radius = arc.Radius;
            Point3d center = arc.Center;

            Vector2d v1 = new Vector2d(current.X - center.X, current.Y - center.Y);
            Vector2d v2 = new Vector2d(next.X - center.X, next.Y - center.Y);

            // Both angles are measured counter-clockwise from the X axis around the arc centre, so
            // their difference is the raw sweep before the direction correction.
            double startAngle = v1.Angle;
            double endAngle = v2.Angle;

            // The sign of the bulge gives the direction, and the sweep is wrapped to match it. For
            // example, with a start of 350° and an end of 10°, the raw sweep is -340°; with a
            // positive bulge it becomes +20°. With a start of 10° and an end of 350° and a
            // negative bulge, the raw sweep of +340° becomes -20°.
            double sweep = endAngle - startAngle;

            if (bulge < 0)
            {
                // Clockwise sweep
                if (sweep > 0) sweep -= 2 * Math.PI;
            }
            else
            {
                // Counter-clockwise sweep
                if (sweep < 0) sweep += 2 * Math.PI;
            }

            // The count is the arc length divided by interval, truncated and never below 2. For
            // example, radius 10 and a sweep of π/2 give a length of 15.7, so an interval of 1
            // yields 15 chords and an interval of 20 yields 0, which is raised to 2.
            int segments = Math.Max(2, (int)(Math.Abs(sweep) * Math.Abs(radius) / interval));
            double angleStep = sweep / segments;

            for (int j = 1; j <= segments; j++)
            {
                // j starts at 1 so the start vertex, which has already been added, is not
                // generated again. When j equals segments, the angle reaches the end of the sweep
                // at the next vertex.
                double angle = startAngle + j * angleStep;
                double x = center.X + radius * Math.Cos(angle);
                double y = center.Y + radius * Math.Sin(angle);
                // Elevation is interpolated linearly by the fraction j/segments between the two
                // vertex Z values. Halfway along an arc from Z 10 to Z 14, the point gets Z 12.
                double z = current.Z + (next.Z - current.Z) * (j / (double)segments);
                segmentVertices.Add(new Point3d(x, y, z));
            }

            segmentVertices.Add(next);
        }
    }

    // Close the loop for polygon
    if (!ArePointsEqual(segmentVertices[0], segmentVertices[segmentVertices.Count - 1], 0.0001))
    {
        // The ends count as equal when each axis differs by less than 0.0001 in raw drawing units,
        // before offset and scale are applied.
        segmentVertices.Add(segmentVertices[0]);
    }

    // The offset is added before scaling. For example, X 100 with xOffset -50 and scaleFactor 2
    // becomes 100, while Z stays as it was in the drawing.
    Coordinate[] coordinates = segmentVertices
        .Select(p => new CoordinateZ((p.X + xOffset) * scaleFactor, (p.Y + yOffset) * scaleFactor, p.Z))
        .ToArray();

    return new LineString(coordinates);
}
        /// <summary>
        /// Each axis is checked on its own with a strict less-than, so the tolerance forms a box
        /// rather than a sphere; a difference of exactly the tolerance counts as different.
        /// </summary>
        private static bool ArePointsEqual(Point3d p1, Point3d p2, double tolerance = 0.0001)
        {
            return Math.Abs(p1.X - p2.X) < tolerance &&
                   Math.Abs(p1.Y - p2.Y) < tolerance &&
                   Math.Abs(p1.Z - p2.Z) < tolerance;
        }


        /// <summary>
        /// Uses the same bulge densification as the closed version but does not close the ring. It
        /// makes sure the polyline's EndPoint is the last collected point, and keeps the points in
        /// their order through the offset and scale transform.
        /// </summary>
        public static LineString ConvertPolylineToGeometry(Autodesk.AutoCAD.DatabaseServices.Polyline polyline, double xOffset, double yOffset, double scaleFactor, double interval)
        {
            List<Point3d> segmentVertices = new List<Point3d>();
            int numberOfVertices = polyline.NumberOfVertices;

            for (int i = 0; i < numberOfVertices; i++)
            {
                Point3d currentVertex = polyline.GetPoint3dAt(i);
                segmentVertices.Add(currentVertex);

                if (i < numberOfVertices - 1 && polyline.GetSegmentType(i) == Autodesk.AutoCAD.DatabaseServices.SegmentType.Arc)
                {
                    // Handle arc segments
                    CircularArc3d arcSegment = polyline.GetArcSegmentAt(i);
                    Point3d nextVertex = polyline.GetPoint3dAt(i + 1);
                    

                    double bulge = polyline.GetBulgeAt(i);
                    double distance = currentVertex.DistanceTo(nextVertex);
                    double sagitta = bulge * distance / 2;
                    double radius = arcSegment.Radius;
                    Point3d midpoint = new Point3d((currentVertex.X + nextVertex.X) / 2, (currentVertex.Y + nextVertex.Y) / 2, (currentVertex.Z + nextVertex.Z) / 2);
                    Vector3d perpendicular = (nextVertex - currentVertex).GetPerpendicularVector().GetNormal() * (sagitta < 0 ? -1 : 1);
                    Point3d arcCenter = arcSegment.Center;

                    // Calculate start and end angles of the arc
                    Vector2d startVec = new Vector2d(currentVertex.X - arcCenter.X, currentVertex.Y - arcCenter.Y);
                    Vector2d endVec = new Vector2d(nextVertex.X - arcCenter.X, nextVertex.Y - arcCenter.Y);
                    double startAngle = startVec.Angle;
                    double endAngle = endVec.Angle;
                    double totalAngle = endAngle - startAngle;


                    // Applies the same direction correction as the closed version: a negative
                    // bulge forces a clockwise sweep and a positive bulge a counter-clockwise one,
                    // adding or removing one full turn when the raw difference has the wrong sign.
                    if (bulge < 0)
                    {
                        if (totalAngle > 0) totalAngle -= 2 * Math.PI;
                    }

                    else
                    {
                        if (totalAngle < 0) totalAngle += 2 * Math.PI;
                    }

                    // Calculate the number of segments to create for the arc
                    int segments = Math.Max(2, (int)(Math.Abs(totalAngle) * Math.Abs(radius) / interval));
                    // A negative totalAngle gives a negative increment, so the loop below walks
                    // clockwise without needing a separate branch.
                    double angleIncrement = totalAngle / segments;

                    for (int j = 1; j <= segments; j++)
                    {
                        double angle = startAngle + j * angleIncrement;
                        double x = arcCenter.X + radius * Math.Cos(angle);
                        double y = arcCenter.Y + radius * Math.Sin(angle);
                        // Z is interpolated along the segment index, not along the true arc
                        // distance, which gives the same result here because the chords are
                        // equal-angle steps.
                        double z = currentVertex.Z + (nextVertex.Z - currentVertex.Z) * (j / (double)segments); // Interpolating elevation
                        segmentVertices.Add(new Point3d(x, y, z));
                    }

                    // Add the end point of the arc
                    segmentVertices.Add(nextVertex);
                }
            }

            // Ensure the last point is added if it's not already
            if (segmentVertices[segmentVertices.Count - 1] != polyline.EndPoint)
            {
                // This is appended only when the last collected point differs from the polyline's
                // EndPoint.
                segmentVertices.Add(polyline.EndPoint);
            }

            // Convert to coordinates with offsets
            Coordinate[] coordinates = segmentVertices.Select(p => new CoordinateZ((p.X + xOffset) * scaleFactor, (p.Y + yOffset) * scaleFactor, p.Z)).ToArray();
            return new LineString(coordinates);

        }

        /// <summary>
        /// Reads the vertex positions of a 3D polyline exactly as stored, so every output segment
        /// is straight and Z comes from each vertex. Vertices are opened through a transaction
        /// started on the polyline's own database.
        /// </summary>
        public static LineString Convert3DPolyToGeometry(Autodesk.AutoCAD.DatabaseServices.Polyline3d polyline3D, double xOffset, double yOffset, double scaleFactor, double interval)
        {
            List<Point3d> segmentVertices = new List<Point3d>();

            // The transaction is disposed without a commit. Since everything is opened ForRead,
            // aborting it discards no changes.
            using (Transaction trans = polyline3D.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId vertext in polyline3D)
                {
                    // The pattern match keeps only PolylineVertex3d objects, so anything else
                    // returned by the enumeration is skipped.
                    if (trans.GetObject(vertext, OpenMode.ForRead) is PolylineVertex3d polyVertex)
                    {
                        segmentVertices.Add(polyVertex.Position);
                    }
                }
            }

            // Convert to coordinates with offsets
            Coordinate[] coordinates = segmentVertices.Select(p => new CoordinateZ((p.X + xOffset) * scaleFactor, (p.Y + yOffset) * scaleFactor, p.Z)).ToArray();
            return new LineString(coordinates);

        }

        /// <summary>
        /// Outputs only the block's insertion point, with its Z; the geometry inside the block
        /// definition is not read.
        /// </summary>
        public static Point ConvertBlockReferenceToGeometry(Autodesk.AutoCAD.DatabaseServices.BlockReference blockRef, double xOffset, double yOffset, double scaleFactor)
        {

            List<Geometry> geometries = new List<Geometry>();
            ObjectId blockRecordId = blockRef.BlockTableRecord;
            Point3d position = blockRef.Position;

            return new Point(new CoordinateZ((position.X + xOffset) * scaleFactor, (position.Y + yOffset) * scaleFactor, position.Z));
        }

        /// <summary>
        /// Outputs a two-point line string from the start and end points, each keeping its own Z.
        /// </summary>
        public static LineString ConvertLineToGeometry(Autodesk.AutoCAD.DatabaseServices.Line line, double xOffset, double yOffset, double scaleFactor)
        {
            Point3d startPoint = line.StartPoint;
            Point3d endPoint = line.EndPoint;

            Coordinate[] coordinates = new[]
            {
               new CoordinateZ((startPoint.X + xOffset) * scaleFactor, (startPoint.Y + yOffset) * scaleFactor, startPoint.Z),  // Include 3D coordinates with Z-value
               new CoordinateZ((endPoint.X + xOffset) * scaleFactor, (endPoint.Y + yOffset) * scaleFactor, endPoint.Z)
            };
            return new LineString(coordinates);
        }

        /// <summary>
        /// Approximates the circle in the XY plane, starting at angle 0 and going
        /// counter-clockwise. The count is ceil(circumference / interval) chords, with one extra
        /// point because the loop includes the end. For example, radius 5 and interval 2 give a
        /// circumference of 31.4, so 16 chords and 17 points. Every point takes the centre's Z.
        /// </summary>
        public static LineString ConvertCircleToGeometry(Autodesk.AutoCAD.DatabaseServices.Circle circle, double xOffset, double yOffset, double scaleFactor, double interval)
        {
            List<CoordinateZ> coordinates = new List<CoordinateZ>();
            double centerX = circle.Center.X;
            double centerY = circle.Center.Y;
            double radius = circle.Radius;

            // Calculate the circumference of the circle
            double circumference = 2 * Math.PI * radius;

            // Calculate the number of segments based on the specified interval
            int numberOfSegments = (int)Math.Ceiling(circumference / interval);

            // Generate the vertices of the circle
            for (int i = 0; i <= numberOfSegments; i++)
            {
                // When i equals numberOfSegments, the angle is 2π, so the last point falls on the
                // first and the line string comes back to its start.
                double angle = (2 * Math.PI * i) / numberOfSegments;
                double x = centerX + radius * Math.Cos(angle);
                double y = centerY + radius * Math.Sin(angle);
                coordinates.Add(new CoordinateZ((x + xOffset) * scaleFactor, (y + yOffset) * scaleFactor, circle.Center.Z));
            }

            // Convert the list of coordinates to an array
            Coordinate[] coords = coordinates.ToArray();

            // Create a closed polyline geometry
            return new LineString(coords);
        }

        /// <summary>
        /// Builds the same ring as ConvertCircleToGeometry, then checks whether the first and last
        /// coordinates match after the transform has already been applied.
        /// </summary>
        public static LineString ConvertCircleToPolygonGeometry(Autodesk.AutoCAD.DatabaseServices.Circle circle, double xOffset, double yOffset, double scaleFactor, double interval)
        {
            List<CoordinateZ> coordinates = new List<CoordinateZ>();
            double centerX = circle.Center.X;
            double centerY = circle.Center.Y;
            double radius = circle.Radius;

            // Calculate the circumference of the circle
            double circumference = 2 * Math.PI * radius;

            // Calculate the number of segments based on the specified interval
            int numberOfSegments = (int)Math.Ceiling(circumference / interval);

            // Generate the vertices of the circle
            for (int i = 0; i <= numberOfSegments; i++)
            {
                double angle = (2 * Math.PI * i) / numberOfSegments;
                double x = centerX + radius * Math.Cos(angle);
                double y = centerY + radius * Math.Sin(angle);
                coordinates.Add(new CoordinateZ((x + xOffset) * scaleFactor, (y + yOffset) * scaleFactor, circle.Center.Z));
            }

            // Ensure the polygon is closed by repeating the first coordinate at the end
            if (!coordinates[0].Equals(coordinates[coordinates.Count - 1]))
            {
                // This is appended only when the closing point produced at angle 2π is not equal
                // to the first coordinate.
                coordinates.Add(coordinates[0]);
            }

            // Convert the list of coordinates to an array
            Coordinate[] coords = coordinates.ToArray();

            // Create a closed polyline geometry
            return new LineString(coords);
        }

        /// <summary>
        /// Takes only a centre point, so the circle's radius plays no part in the result.
        /// </summary>
        public static Point ConvertCircleCenterPtToGeometry(Point3d point, double xOffset, double yOffset, double scaleFactor)
        {
            return new Point(new CoordinateZ((point.X + xOffset) * scaleFactor, (point.Y + yOffset) * scaleFactor, point.Z));
        }

        /// <summary>
        /// Converts the point's position directly into a single Z-aware point.
        /// </summary>
        public static Point ConvertDBPointToGeometry(Autodesk.AutoCAD.DatabaseServices.DBPoint point, double xOffset, double yOffset, double scaleFactor)
        {
            Autodesk.AutoCAD.Geometry.Point3d position = point.Position;
            return new Point(new CoordinateZ((position.X + xOffset) * scaleFactor, (position.Y + yOffset) * scaleFactor, position.Z));
        }

        /// <summary>
        /// Samples the arc from StartAngle to EndAngle counter-clockwise around its centre in the
        /// XY plane. Both ends are included, and all points take the centre's Z.
        /// </summary>
        public static LineString ConvertArcToGeometry(Autodesk.AutoCAD.DatabaseServices.Arc arc, double xOffset, double yOffset, double scaleFactor, double interval)
        {
            List<Point3d> segmentVertices = new List<Point3d>();

            double startAngle = arc.StartAngle;
            double endAngle = arc.EndAngle;
            double radius = arc.Radius;
            Point3d centerPoint = arc.Center;

            // Arcs run counter-clockwise; an arc crossing angle zero ends below its start angle
            if (endAngle < startAngle)
            {
                // For example, a start of 300° and an end of 60° makes the end 420°, giving a
                // sweep of 120° instead of -240°.
                endAngle += 2 * Math.PI;
            }

            double arcLen = radius * Math.Abs(endAngle - startAngle);
            // The count of chords is rounded up. For example, radius 10 and a sweep of 2.094
            // radians give a length of 20.9, so an interval of 5 gives 5 chords and 6 points.
            int arcSegmentSize = (int)Math.Ceiling(arcLen / interval);

            for (int arcSegmentIndex = 0; arcSegmentIndex <= arcSegmentSize; ++arcSegmentIndex)
            {
                // Each angle is computed as a fraction of the whole sweep rather than by adding
                // steps, so the last index lands exactly on endAngle.
                double angle = startAngle + ((endAngle - startAngle) * arcSegmentIndex) / arcSegmentSize;

                // Calculate the new points on the arc
                Point3d arcPtAdd = new Point3d(
                    centerPoint.X + (radius * Math.Cos(angle)),
                    centerPoint.Y + (radius * Math.Sin(angle)),
                    centerPoint.Z
                );
                segmentVertices.Add(arcPtAdd);
            }
            Coordinate[] coordinates = segmentVertices
            .Select(p => new CoordinateZ((p.X + xOffset) * scaleFactor, (p.Y + yOffset) * scaleFactor, p.Z))
            .ToArray();

            // Return LineString geometry
            return new LineString(coordinates);
        }

        /// <summary>
        /// Uses the point's Location, keeping its elevation as Z.
        /// </summary>
        public static Point ConvertPointGroupToGeometry(Autodesk.Civil.DatabaseServices.CogoPoint point, double xOffset, double yOffset, double scaleFactor)
        {
            return new Point(new CoordinateZ((point.Location.X + xOffset) * scaleFactor, (point.Location.Y + yOffset) * scaleFactor, point.Location.Z));
        }

        /// <summary>
        /// Gets the sampled points for this single pipe from
        /// CreatePolylineForPipes.GeneratePointsList. Only the Point3d part of each tuple is kept,
        /// in the order it is returned.
        /// </summary>
        public static LineString ConvertPipeToGeometry(Autodesk.Civil.DatabaseServices.Pipe pipe, double xOffset, double yOffset, double scaleFactor, double interval)
        {

            CreatePolylineForPipes createPolyline = new CreatePolylineForPipes();
            int count = 0;
            List<Tuple<Autodesk.Civil.DatabaseServices.Pipe, Point3d>> points = new List<Tuple<Autodesk.Civil.DatabaseServices.Pipe, Point3d>>();
            points = createPolyline.GeneratePointsList(new List<Autodesk.Civil.DatabaseServices.Pipe>() { pipe }, interval);
            count = points.Count;
            // The array is sized from the returned list, so the line string has exactly as many
            // vertices as points were generated.
            CoordinateZ[] coords = new CoordinateZ[count];

            for (int i = 0; i < count; i++)
            {
                Point3d currPt = points[i].Item2;
                coords[i] = new CoordinateZ(((currPt.X + xOffset) * scaleFactor), ((currPt.Y + yOffset) * scaleFactor), currPt.Z);
            }

            return new LineString(coords);
        }

        /// <summary>
        /// Passes a one-element list to Functions.GetStructureCenterPoint and uses element [0] of
        /// the result as the structure's location.
        /// </summary>
        public static Point ConvertStrToGeometry(Autodesk.Civil.DatabaseServices.Structure str, double xOffset, double yOffset, double scaleFactor)
        {

            List<Point3d> structureCenterPoint = new List<Point3d>();
            structureCenterPoint = Functions.GetStructureCenterPoint(new List<Autodesk.Civil.DatabaseServices.Structure>() { str });

            return new Point(new CoordinateZ(((structureCenterPoint[0].X + xOffset) * scaleFactor), ((structureCenterPoint[0].Y + yOffset) * scaleFactor), structureCenterPoint[0].Z));
        }

        /// <summary>
        /// Samples the alignment at interval spacing through Functions.ConvertAlignmentTo3DPoints,
        /// then applies the same offset and scale to X and Y while keeping the Z that was returned.
        /// </summary>
        public static LineString ConvertAlignToGeometry(Autodesk.Civil.DatabaseServices.Alignment align, double xOffset, double yOffset, double scaleFactor, double interval)
        {
            try
            {
                // Convert alignment to 3D points (elevation included)
                List<Point3d> points3D = Functions.ConvertAlignmentTo3DPoints(align, interval);

                // Convert points to coordinate array
                int count = points3D.Count;
                CoordinateZ[] coords = new CoordinateZ[count];

                for (int i = 0; i < count; i++)
                {
                    Point3d currPt = points3D[i];
                    coords[i] = new CoordinateZ(
                        (currPt.X + xOffset) * scaleFactor,
                        (currPt.Y + yOffset) * scaleFactor,
                        currPt.Z // Preserve original elevation
                    );
                }

                return new LineString(coords);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime exceptions are wrapped, with the alignment name added and
                // the original kept as the inner exception. Other exception types pass through
                // unchanged.
                throw new System.Exception($"Error generating shapefile for alignment '{align.Name}': {ex.Message}", ex);
            }
           
        }

    }
}
