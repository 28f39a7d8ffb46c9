/*
 * Planar and 3D geometry helpers built on three nested types: a mutable point with an existence
 * flag, a contour that holds a list of points, and a vector given by a start and an end point.
 * Static functions measure angles in radians counterclockwise from +X, intersect lines and
 * segments, test whether a direction lies inside an angle, and sample polylines made of line and
 * arc segments into point contours. The interior-point search reverses the caller's contour in
 * place to make it counterclockwise, while OffsetXY orients a copy before walking consecutive
 * vertex triples. A point whose IsExist is false is how these functions report that no result
 * exists, and most of them pass a tolerance on to qNMath comparisons.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace WelveTra
{
    public partial class qNGeom
    {
        #region поля
        #endregion
        #region методы
        /// <summary>
        /// Returns the constant 2.54 whatever string is passed; every point, contour and vector
        /// constructor stores this value in its q_Kofficient field.
        /// </summary>
        public static double qF_CurrentImperialorMetric(string q_mm)
        {
            return 2.54;
        }

        /// <summary>
        /// Gives the counterclockwise sweep at pt2 from the ray toward pt1 to the ray toward pt3. A
        /// negative difference is raised by 2π before CheckAngle, so with rays at 6.0 (pt1) and 0.5
        /// (pt3) the result is about 0.78, not −5.5.
        /// </summary>
        public static double qF_GetAngle3Pts(qPoint q_pt1, qPoint q_pt2, qPoint q_pt3, double q_prec)//q_pt2 is angle point; calculates angle as a difference and result as a module
        {
            double q_a = q_pt2.GetAngle(q_pt3) - q_pt2.GetAngle(q_pt1);
            if (q_a< 0)
            {
                q_a += 2 * Math.PI;
            }
            return qNMath.CheckAngle(q_a, q_prec);
        }

        /// <summary>
        /// Returns the angle between sides a and b, which is the angle opposite c; for sides 3, 4,
        /// 5 the cosine is (9 + 16 − 25) / 24 = 0, giving π/2. Lengths that cannot form a triangle,
        /// or a zero a or b, make Math.Acos return NaN.
        /// </summary>
        public static double qF_GetAngleFrom3Sides(double q_a, double q_b, double q_c)
        {
            // триугольник ABC, обозначим сторону BС = а, сторону AС = b и сторону AB = c
            // cosβ = (a2 + c2–b2) / (2ас).cosʏ = (a2 + b2–с2) / (2ab).cosα = (с2 + b2–a2) / (2сb).
            double qKoef = qF_CurrentImperialorMetric("mm");

            return Math.Acos((q_a * q_a + q_b * q_b - q_c * q_c) / (2 * q_a * q_b));
        }
        /// <summary>
        /// Uses 3D distances with AB and AC as the enclosing sides and BC as the opposite side, so
        /// the angle returned is the one at p1.
        /// </summary>
        public static double qF_GetAngleFrom3Sides(qPoint q_p1, qPoint q_p2, qPoint q_p3)
        {
            double q_lenSideAB = q_p1.GetDistance(q_p2);
            double q_lenSideAC = q_p1.GetDistance(q_p3);
            double q_lenSideBC = q_p2.GetDistance(q_p3);

            return qNGeom.qF_GetAngleFrom3Sides(q_lenSideAB, q_lenSideAC, q_lenSideBC);
        }

        /// <summary>
        /// Takes the direction of ray pt2-&gt;pt1 and adds half of the 3-point angle at pt2.
        /// </summary>
        public static double qF_GetBissAngleFromBy3Pts(qPoint q_pt1, qPoint q_pt2, qPoint q_pt3, double q_prec)//q_pt2 is angle point; calculates angle between ort and some point
        {
            // Half of the counterclockwise sweep added to the pt1 direction gives the bisector of
            // that sweep, and OffsetXY moves each vertex along it.
            return qNMath.CheckAngle(q_pt2.GetAngle(q_pt1) + qF_GetAngle3Pts(q_pt1, q_pt2, q_pt3, q_prec) / 2, q_prec);
        }

        /// <summary>
        /// One point is returned as the stored instance itself, two give their midpoint, and three
        /// give the crossing of two medians, which is the triangle's centroid. With four or more
        /// points the result is the midpoint of the longest XY diagonal that leaves its vertex into
        /// the interior angle and crosses no edge. If no diagonal qualifies, the origin is returned
        /// with IsExist true.
        /// </summary>
        public static qNGeom.qPoint qF_GetFakeCentroidPointInsideContour(qContour qq, double q_pres)
        {
            qPoint Middle = new qPoint();
            if (qq.Count() == 1)
            {
                return (qq.Contour[0]);
            }
            if (qq.Count() == 2)
            {
                return (qq.Contour[0].GetMidPoint(qq.Contour[1]));
            }
            if (qq.Count() == 3)
            {
                return qFM_GetInterSection2D(qq.Contour[0], qq.Contour[1].GetMidPoint(qq.Contour[2]), qq.Contour[1], qq.Contour[0].GetMidPoint(qq.Contour[2]), q_pres);
            }

            // The interior-angle test below expects counterclockwise order, where the inside at
            // vertex i is the sweep from the next vertex to the previous one.
            if (!qq.IsCCW(q_pres))//закрутить в CCW
            {
                qq.Reverse();
            }

            List<DPP> q_candidates = new List<DPP>();
            for (int i = 0; i < qq.Count(); i++)
            {
                qPoint q_current = qq.Contour[i];
                int q_Previous, q_Next;
                if (i == 0)
                {
                    q_Previous = qq.Count() - 1;
                }
                else
                {
                    q_Previous = i - 1;
                }


                if (i == qq.Count() - 1)
                {
                    q_Next = 0;
                }
                else
                {
                    q_Next = i + 1;
                }

                // Only vertices from i + 2 to Count − 1 are paired with i, so each unordered pair
                // is tested once. For i = 0 the last vertex is the previous neighbour and is
                // rejected.
                int q_reserve = i + 2;
                for (int j = qq.Count() - q_reserve - 1 + 1; j > 0; j--)
                {
                    // q_touch is false, so a diagonal that runs exactly along an edge direction is
                    // rejected.
                    if (q_reserve != q_Previous && q_reserve != q_Next && qF_IsPtInsideAngle(qq.Contour[q_Next], qq.Contour[i], qq.Contour[q_Previous], qq.Contour[q_reserve], false, q_pres))
                    {
                        //если в этом "диагональном" отрезке нету заступлений за периметр qq

                        bool q_Intersects = false;
                        // Checks every edge (k, k2), with k2 wrapping to 0; for 4 points these are
                        // (0,1), (1,2), (2,3) and (3,0). The k2 update in the loop header runs
                        // after k++ in the body. Edges that share an endpoint with the diagonal
                        // are skipped because they always meet it there.
                        for (int k = 0, k2 = 1; !q_Intersects && !(k == qq.Count()); k2 = k == qq.Count() - 1 ? 0 : k2 + 1)
                        {
                            if ((!q_Intersects) && k != i && k != q_reserve && k2 != i && k2 != q_reserve && qNGeom.qFM_GetInterSection2D(qq.Contour[i], qq.Contour[q_reserve], qq.Contour[k], qq.Contour[k2], true, q_pres).IsExist)
                            {
                                q_Intersects = true;
                            }
                            k++;
                        }
                        if (!q_Intersects)
                        {
                            q_candidates.Add(new DPP(qq.Contour[i].GetDistanceXY(qq.Contour[q_reserve]), new qPoint(qq.Contour[i]), new qPoint(qq.Contour[q_reserve])));
                        }
                    }
                    q_reserve++;
                }
            }
            if (q_candidates.Count > 0)
            {
                // The strict comparison keeps the first of several equally long diagonals. If
                // every candidate has zero length, both ends stay at the origin.
                double max_dist = 0;
                qPoint q_pt1 = new qPoint(false);
                qPoint q_pt2 = new qPoint(false);
                foreach (DPP item in q_candidates)
                {
                    if (item.distance > max_dist)
                    {
                        max_dist = item.distance;
                        q_pt1 = item.pt1;
                        q_pt2 = item.pt2;
                    }
                }
                return new qPoint(q_pt1.GetMidPoint(q_pt2));
            }
            else
            {
                return Middle;
            }
        }

        #region замутить ммм
        //метод для вычисления линейной интерполяции z-координаты проекта на съёмке
        public static double? qF_GetLambdaIterpol(qPoint q_Cpt1, qPoint q_Cpt2, qPoint q_Cpt3, double q_prec)
        {
            // Only XY projections are used. The result is λ with P1 = P3 + λ·(P3 − P2); for P1
            // (1,1), P2 (0,0) and P3 (2,2) both ratios are (1 − 2) / (2 − 0) = −0.5.
            qPoint ProjP1 = new qPoint(q_Cpt1.z0());
            qPoint ProjP2 = new qPoint(q_Cpt2.z0());
            qPoint ProjP3 = new qPoint(q_Cpt3.z0());
            // Any two coinciding projections return 0 before any division is made, which also
            // keeps P3 − P2 nonzero in the branches below.
            if ((ProjP1.IsEqualTo(ProjP2, q_prec) || ProjP2.IsEqualTo(ProjP3, q_prec)) || ProjP1.IsEqualTo(ProjP3, q_prec))
                return 0;
            if (qNMath.IsSameNumbers(ProjP1.x, ProjP2.x, ProjP3.x, q_prec))
                return (ProjP1.y - ProjP3.y) / (ProjP3.y - ProjP2.y);
            if (qNMath.IsSameNumbers(ProjP1.y, ProjP2.y, ProjP3.y, q_prec))
                return (ProjP1.x - ProjP3.x) / (ProjP3.x - ProjP2.x);
            // Both ratios must exist and agree within q_prec, which holds only for collinear
            // projections. Otherwise null is returned, and also when P3 − P2 is parallel to an
            // axis but the points are not aligned on it.
            if (!qNMath.IsSameNumbers(ProjP3.x, ProjP2.x, q_prec) && !qNMath.IsSameNumbers(ProjP3.y, ProjP2.y, q_prec))
                if (qNMath.IsSameNumbers((ProjP1.x - ProjP3.x) / (ProjP3.x - ProjP2.x), (ProjP1.y - ProjP3.y) / (ProjP3.y - ProjP2.y), q_prec))
                    return (ProjP1.x - ProjP3.x) / (ProjP3.x - ProjP2.x);

            return null;
        }
        #endregion
        /// <summary>
        /// Returns true when the direction from pt2 to pt4 lies strictly inside the
        /// counterclockwise sweep from the pt1 direction to the pt3 direction. If it matches either
        /// bounding direction, the result is q_touch. When the sweep crosses 0 (a1 ≥ a2), a1 = 5.5
        /// with a2 = 1.0 accepts 0.3 and rejects 3.0.
        /// </summary>
        public static bool qF_IsPtInsideAngle(qPoint q_pt1, qPoint q_pt2, qPoint q_pt3, qPoint q_pt4, bool q_touch, double q_pres)
        {//is q_pt1 inside angle q_pt3-q_pt2-q_pt4, with angle point q_pt2.
            double q_a1 = q_pt2.GetAngle(q_pt1);
            double q_a2 = q_pt2.GetAngle(q_pt3);
            double q_a3 = q_pt2.GetAngle(q_pt4);
            if (qNMath.IsSameNumbers(q_a1, q_a3, q_pres) || qNMath.IsSameNumbers(q_a2, q_a3, q_pres))
            {
                return q_touch;
            }
            else if (q_a1 < q_a2)
            {
                return q_a1 < q_a3 && q_a3 < q_a2;
            }
            else
            {
                return q_a1 < q_a3 || q_a3 < q_a2;
            }
        }
        //метод для возвращения контура из характеристик разных типов сегментов в полилинии (и KWLine, и ДУС)
        public static qContour qF_PolygonalSegmentalizationMeasureRules(List<ArrayList> polySegments, bool closed, double q_step, double q_stepAng, double q_presDouble, double q_diviation)
        {
            // In each ArrayList, [0] == 0 marks a straight segment, [1] is its start and [2] its
            // end. Arcs add [3] centre, [4] and [5] start and end angles, [6] radius and [7]
            // direction. Each segment adds its start and samples but not its end, and q_startpoint
            // keeps the last end.
            qPoint q_startpoint = new qPoint();
            qContour qCnt = new qContour();
            foreach (ArrayList polySegment in polySegments)
            {
                if (qNMath.IsSameNumbers((double)polySegment[0], 0, q_presDouble))                //т.е. это линейный сегмент
                {
                    qPoint pt1 = (qPoint)polySegment[1];
                    q_startpoint = (qPoint)polySegment[2];
                    qCnt.Add(pt1);
                    double chordlen = pt1.GetDistanceXY(q_startpoint);
                    double anglE = pt1.GetAngle(q_startpoint);
                    // Samples every q_step until within q_diviation of the end: for chord 10, step
                    // 3 and deviation 0.5, samples fall at 3, 6 and 9. A zero step is skipped,
                    // because wolk would never grow and the loop would never end.
                    double wolk = q_step;
                    if (!qNMath.IsSameNumbers(q_step, 0, q_presDouble))
                    {
                        while (pt1.GetDistanceXY(pt1.Polar(anglE, wolk)) < chordlen - q_diviation && !qNMath.IsSameNumbers(pt1.GetDistanceXY(pt1.Polar(anglE, wolk)), chordlen, q_presDouble))
                        {
                            qCnt.Add(pt1.Polar(anglE, wolk));
                            wolk += q_step;
                        }
                    }
                }
                else//если это сегмент-окружность или дуга
                {
                    qPoint center = (qPoint)polySegment[3];
                    qPoint pt1 = (qPoint)polySegment[1];
                    q_startpoint = (qPoint)polySegment[2];
                    bool turndir = (bool)polySegment[7];
                    double sang = (double)polySegment[4];
                    double eanglE = (double)polySegment[5];
                    double radius = (double)polySegment[6];
                    double angleBeddWorld = eanglE - sang;
                    // Converts the chord length q_stepAng into the angle it subtends at the
                    // centre; radius 10 with chord 10 gives π/3. The walk starts at pt1's angle
                    // and covers eanglE − sang, so a non-positive sweep adds only pt1.
                    double step = qNGeom.qF_GetAngleFrom3Sides(radius, radius, q_stepAng);
                    double anglnow = 0;
                    double anglStart = center.GetAngle(pt1);
                    qCnt.Add(pt1);
                    if (!qNMath.IsSameNumbers(q_stepAng, 0, q_presDouble))
                    {
                        // True walks toward increasing angles and false toward decreasing ones.
                        // Samples closer than q_diviation to the segment end are dropped, but the
                        // walk still advances past them.
                        if (turndir)
                        {
                            while (anglnow + step < angleBeddWorld && !qNMath.IsSameNumbers(anglnow + step, angleBeddWorld, q_presDouble))
                            {
                                if (q_startpoint.GetDistance(center.Polar(anglnow + anglStart + step, radius)) >= q_diviation)
                                {
                                    qCnt.Add(center.Polar(anglnow + anglStart + step, radius));
                                }
                                anglnow += step;
                            }
                        }
                        else
                        {
                            while (anglnow + step < angleBeddWorld && !qNMath.IsSameNumbers(anglnow + step, angleBeddWorld, q_presDouble))
                            {
                                if (q_startpoint.GetDistance(center.Polar(anglStart - anglnow - step, radius)) >= q_diviation)
                                {
                                    qCnt.Add(center.Polar(anglStart - anglnow - step, radius));
                                }
                                anglnow += step;
                            }
                        }
                    }
                }



            }
            // An open polyline gets the last end point unless it matches the first point; a closed
            // one gets no duplicate closing point.
            if (!closed && !q_startpoint.IsEqualTo(qCnt.Contour[0], q_presDouble))
            {
                qCnt.Add(q_startpoint);
            }
            return qCnt;
        }

        /// <summary>
        /// Intersects the infinite XY lines through pt1–pt2 and pt3–pt4, writing each as y = kx + b
        /// unless its x span is below q_Precision. For (0,0)–(1,1) and (0,2)–(2,0), x = (2 − 0) /
        /// (1 + 1) = 1 and y = 1. The result has z = 0.
        /// </summary>
        public static qPoint qFM_GetInterSection2D(qPoint q_pt1,
                                     qPoint q_pt2,
                                     qPoint q_pt3,
                                     qPoint q_pt4,
                                     double q_Precision)
        {
            bool q_result1 = true;
            bool q_pt3_OX_parallel = false;
            bool q_pt2_OY_parallel = false;
            double k2 = 0;
            double k3 = 0;
            double b2 = 0;
            double b3 = 0;
            #region проверка вертикальности первого и второго отрезков
            if (Math.Abs(q_pt2.x - q_pt1.x) < q_Precision)
            {
                q_pt3_OX_parallel = true;
            }
            else
            {
                k2 = (q_pt2.y - q_pt1.y) / (q_pt2.x - q_pt1.x);
                b2 = q_pt1.y - k2 * q_pt1.x;
            }

            if (Math.Abs(q_pt4.x - q_pt3.x) < q_Precision)
            {
                q_pt2_OY_parallel = true;
            }
            else
            {
                k3 = (q_pt4.y - q_pt3.y) / (q_pt4.x - q_pt3.x);
                b3 = q_pt3.y - k3 * q_pt3.x;
            }

            // Both lines vertical, or slopes within q_Precision of each other, count as parallel
            // and yield qPoint(false).
            if (q_pt3_OX_parallel && q_pt2_OY_parallel) q_result1 = false;
            /// проверка паралельности двух отрезков    
            if (k3.GetType().Name.ToUpper() == "DOUBLE")
                if (k2.GetType().Name.ToUpper() == "DOUBLE")
                    if (!q_pt3_OX_parallel && !q_pt2_OY_parallel)
                        if (Math.Abs(k3 - k2) <= q_Precision) q_result1 = false;
            #endregion
            if (q_result1)//всё в порядке с данными - не самопересекаются и не паралельны
            {
                q_result1 = true;
                if (q_pt3_OX_parallel)
                {
                    return new qPoint(q_pt2.x, k3 * q_pt2.x + b3, 0);
                }
                else if (q_pt2_OY_parallel)
                {
                    return new qPoint(q_pt4.x, k2 * q_pt4.x + b2, 0);
                }
                else return new qPoint((b3 - b2) / (k2 - k3), k2 * (b3 - b2) / (k2 - k3) + b2, 0);
            }
            return new qPoint(false);
        }
        //метод пересечения 2D отрезков
        public static qPoint qFM_GetInterSection2D(qPoint q_pt1,
                                     qPoint q_pt2,
                                     qPoint q_pt3,
                                     qPoint q_pt4,
                                     bool inside,
                                     double q_Precision)
        {
            qPoint q_PP = qNGeom.qFM_GetInterSection2D(q_pt1, q_pt2, q_pt3, q_pt4, q_Precision);
            // With inside true, the crossing must fall within both segments' x and y ranges,
            // endpoints included, with no tolerance; since it lies on both lines, this places it
            // on both segments.
            if ((q_PP.IsExist & inside) && !(
                (((q_pt1.x <= q_PP.x) && (q_PP.x <= q_pt2.x)) || ((q_pt2.x <= q_PP.x) && (q_PP.x <= q_pt1.x))) &&
                (((q_pt1.y <= q_PP.y) && (q_PP.y <= q_pt2.y)) || ((q_pt2.y <= q_PP.y) && (q_PP.y <= q_pt1.y))) &&
                (((q_pt3.x <= q_PP.x) && (q_PP.x <= q_pt4.x)) || ((q_pt4.x <= q_PP.x) && (q_PP.x <= q_pt3.x))) &&
                (((q_pt3.y <= q_PP.y) && (q_PP.y <= q_pt4.y)) || ((q_pt4.y <= q_PP.y) && (q_PP.y <= q_pt3.y)))
                ))
            {
                return new qPoint(false);
            }
            return q_PP;
        }
        public static void qqq()
        {
        }
        #endregion

        #region структуры
        /// <summary>
        /// A candidate diagonal: its XY length and copies of its two end points.
        /// </summary>
        public struct DPP
        {
            public double distance;
            public qPoint pt1;
            public qPoint pt2;
            public DPP(double _distance, qPoint _pt1, qPoint _pt2)
            {
                distance = _distance;
                pt1 = _pt1;
                pt2 = _pt2;
            }
        }
        #endregion
        #region классы
        /// <summary>
        /// Open, Reverse, the rotations and the minus operator change the contour or its points in
        /// place and return the same object.
        /// </summary>
        public class qContour              //(множество точек и методы над этим множеством)
        {
            #region поля
            public List<qPoint> Contour;
            public bool IsExist;
            public double q_Kofficient;
            #endregion
            #region конструкторы
            public qContour()
            {
                Contour = new List<qPoint>();
                IsExist = true;
                q_Kofficient = qF_CurrentImperialorMetric("mm");
                IsExist = false;
            }
            /// <summary>
            /// Deep copy: every point becomes a new qPoint, and the source's IsExist is kept.
            /// </summary>
            public qContour(qContour q_c)
            {
                Contour = new List<qPoint>();
                IsExist = true;
                q_Kofficient = qF_CurrentImperialorMetric("mm");
                foreach (qPoint item in q_c.Contour)
                {
                    this.Contour.Add(new qNGeom.qPoint(item));
                }
                this.IsExist = q_c.IsExist;
            }
            #endregion
            #region методы
            public void Add(qPoint q_pt)
            {
                Contour.Add(new qPoint(q_pt));
            }
            public int Count()
            {
                return Contour.Count;
            }
            //for internals
            public List<int> FindEqualPointsIndeces(qPoint q_pt, double q_prec)
            {
                // Returns the indices, in ascending order, of points equal to q_pt in all three
                // coordinates; an empty list means no match.
                List<int> ints = new List<int>();
                for (int i = 0; i < Contour.Count; i++)
                {
                    if (Contour[i].IsEqualTo(q_pt, q_prec))
                    {
                        ints.Add(i);
                    }
                }
                return ints;
            }
            /// <summary>
            /// Uses the rightmost vertex, taking the lowest among ties, whose neighbours both lie
            /// to its left. Counterclockwise travel then turns up, so the direction to the next
            /// vertex is the smaller angle. For the square (0,0), (1,0), (1,1), (0,1) this gives
            /// π/2 &lt; π, so true. An empty contour throws.
            /// </summary>
            public bool IsCCW(double q_prec)
            {
                int q_maxindx = this.LowestRightestPointInd(q_prec);
                qPoint q_current = new qPoint(Contour[q_maxindx]);
                qPoint q_Previous = new qPoint();
                qPoint q_Next = new qPoint();
                if (q_maxindx == 0)
                {
                    q_Previous = Contour[Contour.Count - 1];
                }
                else
                {
                    q_Previous = Contour[q_maxindx - 1];
                }
                if (q_maxindx == Contour.Count - 1)
                {
                    q_Next = Contour[0];
                }
                else
                {
                    q_Next = Contour[q_maxindx + 1];
                }
                double q_A1 = q_current.GetAngle(q_Next);
                double q_A2 = q_current.GetAngle(q_Previous);
                return q_A1 < q_A2;

            }
            /// <summary>
            /// The scan moves to a point with greater x, or with x equal within q_prec and lower y.
            /// </summary>
            public int LowestRightestPointInd(double q_prec)
            {
                int q_maxindx = 0;
                for (int i = 1; i < Contour.Count; i++)
                { //pt_corner - это самая правая-нижняя точка многоугольника
                    if (qNMath.IsSameNumbers(Contour[q_maxindx].x, Contour[i].x, q_prec) && Contour[q_maxindx].y > Contour[i].y)
                    {
                        q_maxindx = i;
                    }
                    else
                    {
                        if (Contour[q_maxindx].x < Contour[i].x)
                        {
                            q_maxindx = i;
                        }
                    }
                }
                return q_maxindx;
            }
            /// <summary>
            /// Works on an opened copy, oriented clockwise for inside offsets and counterclockwise
            /// for outside ones, so the bisector points to the requested side. The result is
            /// reversed back to the input order.
            /// </summary>
            public qContour OffsetXY(double q_offset, bool q_side, bool q_close, double q_prec)
            {//q_side=true(offseted inside), q_side=false(offseted outside)
                qContour q_offsetCntr = new qContour();
                q_offsetCntr.IsExist = true;
                qContour q_workingCntr = new qContour(this);
                bool q_revsd = false;
                q_workingCntr.Open(q_prec);
                if ((q_side && q_workingCntr.IsCCW(q_prec))
                        ||
                    (!q_side && !q_workingCntr.IsCCW(q_prec)))
                {
                    q_workingCntr.Reverse();
                    q_revsd = true;
                }

                // Padding gives each real vertex two neighbours. A closed [A, B, C, D] becomes [D,
                // A, B, C, D, A]. An open contour gets mirrored end points such as A' = A + (A −
                // B), which makes the end corners straight so their offset is perpendicular.
                if (q_close)
                {
                    q_workingCntr.Contour.Reverse();
                    q_workingCntr.Contour.Add(q_workingCntr.Contour[0]);
                    q_workingCntr.Contour.Reverse();
                    q_workingCntr.Contour.Add(q_workingCntr.Contour[1]);
                }
                else
                {
                    int last_indx = q_workingCntr.Count() - 1;
                    q_workingCntr.Contour.Reverse();
                    q_workingCntr.Contour.Add(q_workingCntr.Contour[last_indx].Polar(q_workingCntr.Contour[last_indx - 1].GetAngle(q_workingCntr.Contour[last_indx]), q_workingCntr.Contour[last_indx].GetDistance(q_workingCntr.Contour[last_indx - 1])));
                    last_indx = q_workingCntr.Count() - 1;
                    q_workingCntr.Contour.Reverse();
                    q_workingCntr.Contour.Add(q_workingCntr.Contour[last_indx].Polar(q_workingCntr.Contour[last_indx - 1].GetAngle(q_workingCntr.Contour[last_indx]), q_workingCntr.Contour[last_indx].GetDistance(q_workingCntr.Contour[last_indx - 1])));

                }
                // The padding entries are skipped, giving one offset point per real vertex. The
                // distance q_offset / |sin(half angle)| keeps the point q_offset from both edges;
                // an outside square corner has half angle 3π/4, giving about 1.414·q_offset.
                for (int i = 1; i < q_workingCntr.Contour.Count - 1; i++)
                {
                    qNGeom.qPoint q_pt1 = new qPoint(q_workingCntr.Contour[i - 1]);
                    qNGeom.qPoint q_pt2 = new qPoint(q_workingCntr.Contour[i]);
                    qNGeom.qPoint q_pt3 = new qPoint(q_workingCntr.Contour[i + 1]);
                    double q_A1 = qF_GetBissAngleFromBy3Pts(q_pt1, q_pt2, q_pt3, q_prec);
                    double q_A2 = qF_GetAngle3Pts(q_pt1, q_pt2, q_pt3, q_prec) / 2;
                    q_offsetCntr.Add(q_pt2.Polar(q_A1, q_offset / Math.Abs(Math.Cos(q_A2 - Math.PI / 2))));
                }
                if (q_revsd)
                {
                    q_offsetCntr.Reverse();
                }
                return q_offsetCntr;
            }
            /// <summary>
            /// Shifts by −q_p by changing each stored point, so the left operand itself is modified
            /// and then returned.
            /// </summary>
            public static qContour operator -(qContour q_c, qPoint q_p)
            {
                foreach (qNGeom.qPoint point in q_c.Contour)
                {
                    point.x = point.x - q_p.x;
                    point.y = point.y - q_p.y;
                    point.z = point.z - q_p.z;
                }
                return q_c;
            }

            /// <summary>
            /// Removes at most one closing point, and only when it repeats the first point within
            /// q_prec.
            /// </summary>
            public qContour Open(double q_prec)
            {
                if (Contour[0].IsEqualTo(Contour[this.Count() - 1], q_prec))
                {
                    Contour.RemoveAt(this.Count() - 1);
                }
                return this;
            }
            public qContour Reverse()
            {
                Contour.Reverse();
                return this;
            }
            /// <summary>
            /// Rotates about the Z axis through the origin and writes the result back into the
            /// existing point objects, so outside references to them see the change.
            /// </summary>
            public qContour RotateOXY(double q_a, double q_prec)
            {
                foreach (qPoint item in Contour)
                {
                    qPoint slav = new qPoint();
                    slav = item.RotateOXY(q_a, q_prec);
                    item.x = slav.x;
                    item.y = slav.y;
                    item.z = slav.z;
                }
                return this;
            }
            public qContour RotateOYZ(double q_a, double q_prec)
            {
                foreach (qPoint item in Contour)
                {
                    qPoint slav = new qPoint();
                    slav = item.RotateOYZ(q_a, q_prec);
                    item.x = slav.x;
                    item.y = slav.y;
                    item.z = slav.z;
                }
                return this;
            }
            #endregion
        }

        /// <summary>
        /// Mutable 3D point. IsExist false marks "no point found", and q_prec is an integer
        /// tolerance that GetAngle passes to qNMath; every constructor sets it to 0 first.
        /// </summary>
        public class qPoint
        {
            #region поля
            public double x, y, z;
            public int q_prec;
            public bool IsExist;
            public double q_Kofficient;
            #endregion
            #region конструкторы
            public qPoint()
            {
                q_Kofficient = qNGeom.qF_CurrentImperialorMetric("mm");
                q_prec = 0;
                IsExist = true;
                x = 0;
                y = 0;
                z = 0;
            }
            /// <summary>
            /// new qPoint(false) is the usual "no result" value: the origin with IsExist false.
            /// </summary>
            public qPoint(bool q_Flag)
            {
                q_Kofficient = qNGeom.qF_CurrentImperialorMetric("mm");
                q_prec = 0;
                IsExist = true;
                x = 0;
                y = 0;
                z = 0;
                this.IsExist = q_Flag;
            }
            /// <summary>
            /// Copies only x, y and z; the copy's IsExist is always true and its q_prec is 0.
            /// </summary>
            public qPoint(qPoint _pt)
            {
                q_Kofficient = qNGeom.qF_CurrentImperialorMetric("mm");
                q_prec = 0;
                IsExist = true;
                x = _pt.x;
                y = _pt.y;
                z = _pt.z;
                this.IsExist = true;
            }
            public qPoint(double _x, double _y, double _z)
            {
                q_Kofficient = qNGeom.qF_CurrentImperialorMetric("mm");
                q_prec = 0;
                IsExist = true;
                x = _x;
                y = _y;
                z = _z;
            }
            public qPoint(double _x, double _y, double _z, int _q_prec)
            {
                q_Kofficient = qNGeom.qF_CurrentImperialorMetric("mm");
                q_prec = 0;
                IsExist = true;
                x = _x;
                y = _y;
                z = _z;
                this.q_prec = _q_prec;
            }
            #endregion
            #region методы от примитивов
            public qPoint Divide(double q_n)
            {
                return new qPoint(this.x / q_n, this.y / q_n, this.z / q_n);
            }
            public qPoint Divide(qPoint q_pt)
            {
                return new qPoint(this.x / q_pt.x, this.y / q_pt.y, this.z / q_pt.z);
            }
            /// <summary>
            /// When the x values are the same within this point's q_prec, the result is π/2 if q_pt
            /// is higher and 3π/2 otherwise, coinciding points included. Otherwise the arctangent
            /// is shifted by π when q_pt lies to the left and by 2π otherwise: (0,0) to (−1,1)
            /// gives 3π/4, and to (1,−1) gives 7π/4.
            /// </summary>
            public double GetAngle(qPoint q_pt)
            {//начало отсчета в точке this
                if (qNMath.IsSameNumbers(this.x, q_pt.x, this.q_prec))
                {
                    if (this.y < q_pt.y)
                    {
                        return Math.PI / 2;
                    }
                    else return 3 * Math.PI / 2;
                }
                else
                {
                    double slav = Math.Atan((q_pt.y - this.y) / (q_pt.x - this.x));
                    if (this.x > q_pt.x)
                    {
                        slav = Math.PI + slav;
                    }
                    else
                    {
                        slav = 2 * Math.PI + slav;
                    }
                    return qNMath.CheckAngle(slav, q_prec);
                }
            }
            public double GetDistance(qPoint q_pt)
            {//3D
                return Math.Sqrt((x - q_pt.x) * (x - q_pt.x) + (y - q_pt.y) * (y - q_pt.y) + (z - q_pt.z) * (z - q_pt.z));
            }
            public double GetDistanceXY(qPoint q_pt)
            {//2D
                return Math.Sqrt((x - q_pt.x) * (x - q_pt.x) + (y - q_pt.y) * (y - q_pt.y));
            }
            public double GetDistanceXZ(qPoint q_pt)
            {//2D
                return Math.Sqrt((x - q_pt.x) * (x - q_pt.x) + (z - q_pt.z) * (z - q_pt.z));
            }
            public double GetDistanceYZ(qPoint q_pt)
            {//2D
                return Math.Sqrt((y - q_pt.y) * (y - q_pt.y) + (z - q_pt.z) * (z - q_pt.z));
            }
            public qPoint GetMidPoint(qPoint q_pt)
            {
                return new qPoint((x + q_pt.x) / 2, (y + q_pt.y) / 2, (z + q_pt.z) / 2);
            }
            /// <summary>
            /// Ignores this point and returns the foot of the perpendicular from pt3 on the line
            /// pt1–pt2. A tolerance of double.Epsilon means only exactly equal x values count as
            /// vertical.
            /// </summary>
            public qPoint GetPerpendicular2D(qPoint q_pt1, qPoint q_pt2, qPoint q_pt3)//точка 1-я, и 2-я отрезка, 3-я на продолжение отрезка до пересечения с перпендикуляром
            {
                double q_A1 = q_pt1.GetAngle(q_pt2) + Math.PI / 2;
                qPoint q_pt4 = q_pt3.Polar(q_A1, 10000);
                return qFM_GetInterSection2D(q_pt1, q_pt2, q_pt3, q_pt4, double.Epsilon);
            }

            //методы от примитивов
            public bool IsEqualTo(qPoint q_pt2, double q_prec)
            {
                return qNMath.IsSameNumbers(this.x, q_pt2.x, q_prec) && qNMath.IsSameNumbers(this.y, q_pt2.y, q_prec) && qNMath.IsSameNumbers(this.z, q_pt2.z, q_prec);
            }
            /// <summary>
            /// Horizontal compares only z; IsParallelToX and IsParallelToY also require equal y or
            /// equal x, and IsVertical compares only x and y.
            /// </summary>
            public bool IsHorizontal(qPoint q_pt2, double q_prec)
            {
                return qNMath.IsSameNumbers(this.z, q_pt2.z, q_prec);
            }

            public bool IsParallelToX(qPoint q_pt2, double q_prec)
            {
                return this.IsHorizontal(q_pt2, q_prec) && qNMath.IsSameNumbers(this.y, q_pt2.y, q_prec);
            }
            public bool IsParallelToY(qPoint q_pt2, double q_prec)
            {
                return this.IsHorizontal(q_pt2, q_prec) && qNMath.IsSameNumbers(this.x, q_pt2.x, q_prec);
            }
            public bool IsVertical(qPoint q_pt2, double q_prec)
            {
                return qNMath.IsSameNumbers(this.x, q_pt2.x, q_prec) && qNMath.IsSameNumbers(this.y, q_pt2.y, q_prec);
            }
            public qNGeom.qPoint Multiply(double q_n)
            {
                return new qPoint(this.x * q_n, this.y * q_n, this.z * q_n);
            }
            public qNGeom.qPoint Multiply(qNGeom.qPoint q_pt)
            {
                return new qPoint(this.x * q_pt.x, this.y * q_pt.y, this.z * q_pt.z);
            }

            public static qNGeom.qPoint operator +(double q_n, qNGeom.qPoint q_pt1)
            {
                return new qPoint(q_n + q_pt1.x, q_n + q_pt1.y, q_n + q_pt1.z);
            }
            public static qNGeom.qPoint operator +(qNGeom.qPoint q_pt1, double q_n)
            {
                return new qPoint(q_n + q_pt1.x, q_n + q_pt1.y, q_n + q_pt1.z);
            }
            public static qNGeom.qPoint operator +(qNGeom.qPoint q_pt1, qNGeom.qPoint q_pt2)
            {
                return new qPoint(q_pt1.x + q_pt2.x, q_pt1.y + q_pt2.y, q_pt1.z + q_pt2.z);
            }
            public static qNGeom.qPoint operator +(qNGeom.qPoint q_pt1, qNGeom.qVector q_vc1)
            {
                return new qPoint(q_vc1.EndPoint - q_vc1.StartPoint) + q_pt1;
            }

            public static qNGeom.qPoint operator -(double q_n, qNGeom.qPoint q_pt1)
            {
                return new qPoint(q_n - q_pt1.x, q_n - q_pt1.y, q_n - q_pt1.z);
            }
            public static qNGeom.qPoint operator -(qNGeom.qPoint q_pt1, double q_n)
            {
                return new qPoint(q_pt1.x - q_n, q_pt1.y - q_n, q_pt1.z - q_n);
            }
            public static qNGeom.qPoint operator -(qNGeom.qPoint q_pt1, qNGeom.qPoint q_pt2)
            {
                return new qPoint(q_pt1.x - q_pt2.x, q_pt1.y - q_pt2.y, q_pt1.z - q_pt2.z);
            }
            public static qNGeom.qPoint operator -(qNGeom.qPoint q_pt1, qNGeom.qVector q_vc1)
            {
                return new qPoint(q_pt1 - (q_vc1.EndPoint - q_vc1.StartPoint));
            }
            public qPoint Polar(double q_ang, double q_dist)
            {
                return new qPoint(this.x + q_dist * Math.Cos(q_ang), this.y + q_dist * Math.Sin(q_ang), this.z);
            }


            /// <summary>
            /// After q_a is negated, this is the usual counterclockwise rotation about Z: (1, 0, z)
            /// turned by π/2 becomes (0, 1, z).
            /// </summary>
            public qPoint RotateOXY(double q_a, double q_prec)
            {
                q_a = -q_a;
                return new qPoint(this.x * Math.Cos(q_a) + this.y * Math.Sin(q_a), -1 * this.x * Math.Sin(q_a) + this.y * Math.Cos(q_a), this.z);
            }
            /// <summary>
            /// Rotation about the X axis that turns +Y toward +Z: (x, 1, 0) turned by π/2 becomes
            /// (x, 0, 1).
            /// </summary>
            public qPoint RotateOYZ(double q_a, double q_prec)
            {
                q_a = -q_a;
                return new qPoint(this.x, this.y * Math.Cos(q_a) + this.z * Math.Sin(q_a), this.z * Math.Cos(q_a) - this.y * Math.Sin(q_a));
            }
            //z = 0
            public qPoint z0()
            {
                return new qPoint(this.x, this.y, 0);
            }
            #endregion
        }

        /// <summary>
        /// Both constructors copy the given points, and the one-argument form starts at the origin.
        /// </summary>
        public class qVector
        {
            #region поля
            public qPoint EndPoint;
            public bool IsExist;
            public double q_Kofficient;
            public qPoint StartPoint;
            #endregion
            #region конструкторы
            public qVector(qPoint _EndPoint)
            {
                this.IsExist = true;
                q_Kofficient = qF_CurrentImperialorMetric("mm");
                this.StartPoint = new qPoint(0, 0, 0); //точка начат координат
                this.EndPoint = new qPoint(_EndPoint);
            }
            public qVector(qPoint _StartPoint, qPoint _EndPoint)
            {
                this.IsExist = true;
                q_Kofficient = qF_CurrentImperialorMetric("mm");
                this.StartPoint = new qPoint(_StartPoint);
                this.EndPoint = new qPoint(_EndPoint);
            }
            #endregion
            #region методы
            public qVector Divide(double q_t)
            {
                return new qVector(this.StartPoint.Divide(q_t), this.EndPoint.Divide(q_t));
            }
            public double GetDistance()
            {
                return this.StartPoint.GetDistance(this.EndPoint);
            }
            /// <summary>
            /// Cross product of the two unit vectors, returned from the origin; X × Y gives
            /// (0,0,1). Its length is the sine of the angle between the inputs.
            /// </summary>
            public qVector MultiplyByVectorOrt(qVector q_v)
            {
                qVector q_v1 = this.Ort();
                qVector q_v2 = q_v.Ort();
                return new qVector(new qPoint(
                                q_v1.EndPoint.y * q_v2.EndPoint.z - q_v1.EndPoint.z * q_v2.EndPoint.y,
                                q_v1.EndPoint.z * q_v2.EndPoint.x - q_v1.EndPoint.x * q_v2.EndPoint.z,
                                q_v1.EndPoint.x * q_v2.EndPoint.y - q_v1.EndPoint.y * q_v2.EndPoint.x
                                ));
            }
            public static qNGeom.qVector operator -(qNGeom.qVector q_v, qNGeom.qPoint q_p)
            {
                return new qVector(q_v.StartPoint - q_p, q_v.EndPoint - q_p);
            }
            /// <summary>
            /// Moves the vector to start at the origin and scales it to unit length; a zero-length
            /// vector gives NaN components.
            /// </summary>
            public qVector Ort()
            {
                return (this - this.StartPoint).Divide(this.GetDistance());
            }
            #endregion
        }
        #endregion

        #region =====Point rotaion around vector=====
        /// <summary>
        /// Maps a point from a local frame on the axis OrtStart→OrtFinish: y runs along a
        /// horizontal direction perpendicular to the axis, z along the axis crossed with it, and x
        /// is not read. For the axis (0,0,0)→(1,0,0), y = 2 and z = 3 land at (0,2,3) + OrtStart.
        /// </summary>
        public static qPoint TranslatePointByOrt(qPoint PointToTranslate, qPoint OrtStart, qPoint OrtFinish)
        {
            // основано на www.euclideanspace.com/maths/geometry/rotations/conversions
            // также https://en.wikipedia.org/wiki/Rotation_matrix#Basic_rotations

            // задаём вектор оси hрasheningHatching в матрицу вращения
            qNGeom.qVector HatchOrtVector = new qVector(OrtStart, OrtFinish);
            qNGeom.qVector HVector_Ort = HatchOrtVector.Ort();
            qNGeom.qPoint ZeroPoint = new qPoint(0, 0, 0);
            qNGeom.qPoint preDefOrtPoint = new qPoint(ZeroPoint.Polar(ZeroPoint.GetAngle(HVector_Ort.EndPoint.z0()) + Math.PI / 2, 1)); ;

            qNGeom.qVector preDefOrtVector = new qVector(preDefOrtPoint);
            qNGeom.qPoint pRimVector = new qPoint(HVector_Ort.MultiplyByVectorOrt(preDefOrtVector).EndPoint.Multiply(PointToTranslate.z));
            qNGeom.qPoint EndPoint = new qPoint(pRimVector.Polar(ZeroPoint.GetAngle(HVector_Ort.EndPoint.z0()) + Math.PI / 2, PointToTranslate.y));
            return EndPoint + HatchOrtVector.StartPoint;
        }
        #endregion

    }
}
