/*
 * Geometry helpers that work on fitting results: the intersection of two fitted lines, the
 * midpoint and distance of two circle centres, the direction angle between two points, and a
 * point's projection onto, and distance from, a fitted line. Each internal class does one
 * calculation, and CDmvtGeoLocator exposes them as static methods and adds the projection and
 * distance itself. Lines arrive as an equation type and two coefficients from
 * GetLineFittingOutput. Failure is reported through the return value: null arrays, -1 distances, 0
 * angles or a (-1, -1) projection.
 */
using System;
using System.Drawing;

namespace Delta
{
    internal class CDmvtLineIntersection
    {

        /// <summary>
        /// The branches treat form 0 as x = a·y + b and form 1 as y = a·x + b, and the result goes
        /// to out_pos as (x, y). Returns false when out_pos is null or shorter than 2, when either
        /// form is 2 or more, or when the lines are parallel. Zero coefficients get their own
        /// branches, so no division uses a zero coefficient.
        /// </summary>
        private static bool Get_Lines_Intersection(Int32 line1_form, float line1_a, float line1_b, Int32 line2_form,float line2_a, float line2_b,double[] out_pos)
        {
            double x, y, targetx, targety;

            if (out_pos == null)
            {
                return false;
            }
            if (out_pos.Length < 2)
            {
                return false;
            }
            // The outputs are zeroed first so that any false return below leaves (0, 0) rather
            // than stale values.
            out_pos[0] = 0;
            out_pos[1] = 0;
            if (line1_form >= 2 || line2_form >= 2)
            {
                return false;
            }
            if (line1_a == 0)
            {
                if (line2_a != 0)
                {
                    if (line1_form == 0)
                    {
                        y = 0;
                        x = (Double)line1_b;
                        if (line2_form == 0)
                        {
                            out_pos[0] = x;
                            out_pos[1] = (x - line2_b) / (Double)(line2_a);
                        }
                        else
                        {
                            out_pos[0] = x;
                            out_pos[1] = (x * line2_a) + line2_b;
                        }
                    }
                    else
                    {
                        x = 0;
                        y = (Double)line1_b;
                        if (line2_form == 0)
                        {
                            out_pos[0] = y * line2_a + line2_b;
                            out_pos[1] = y;
                        }
                        else
                        {
                            out_pos[0] = (y - line2_b) / (Double)line2_a;
                            out_pos[1] = y;
                        }
                    }
                }
                else
                {
                    // Both coefficients are zero. Two lines of the same form are parallel or
                    // identical and yield no point. Otherwise one line gives x and the other gives
                    // y directly.
                    if (line1_form == line2_form)
                    {
                        return false;
                    }
                    if (line1_form == 0)
                    {
                        out_pos[0] = (Double)line1_b;
                    }
                    else
                    {
                        out_pos[1] = (Double)line1_b;
                    }
                    if (line2_form == 0)
                    {
                        out_pos[0] = (Double)line2_b;
                    }
                    else
                    {
                        out_pos[1] = (Double)line2_b;
                    }
                }
            }
            else if (line2_a != 0)
            {
                if (line1_form == 1)
                {
                    targetx = line1_a;
                    targety = -line1_b;
                }
                else
                {
                    targetx = 1 / (Double)line1_a;
                    targety = (Double)line1_b / (Double)line1_a;
                }
                if (line2_form == 1)
                {
                    y = line2_a;
                    x = -line2_b;
                }
                else
                {
                    y = 1 / (Double)(line2_a);
                    x = (Double)line2_b / (Double)line2_a;
                }
                // An exact slope ratio of 1 counts as parallel. Nearly parallel lines pass this
                // test and yield a distant crossing point.
                double ratio = targetx / y;
                if (ratio == 1)
                {
                    return false;
                }
                // denom is m2 - m1, giving x = (k1 - k2)/(m2 - m1) and y = (m2·k1 - m1·k2)/(m2 -
                // m1). Example: y = 2x + 1 and y = -x + 4 give targetx 2, targety -1, y -1, x -4
                // and denom -3, so out_pos = (-3/-3, -9/-3) = (1, 3).
                double denom = targetx * (-1) - (y * (-1));
                out_pos[0] = (targety * (-1) - (x * (-1))) / denom;
                out_pos[1] = (x * targetx - y * targety) / denom;
            }
            else
            {
                if (line2_form == 0)
                {
                    out_pos[0] = (Double)line2_b;
                    if (line1_form == 0)
                    {
                        out_pos[1] = ((Double)line2_b - (Double)line1_b) / (Double)(line1_a);
                    }
                    else
                    {
                        out_pos[1] = (Double)line2_b * line1_a + line1_b;
                    }
                }
                else
                {
                    out_pos[1] = (Double)line2_b;
                    if (line1_form == 0)
                    {
                        out_pos[0] = (Double)line2_b * line1_a + line1_b;
                    }
                    else
                    {
                        out_pos[0] = ((Double)line2_b - (Double)line1_b) / (Double)(line1_a);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a one-element array holding the crossing point, or null when a line is null, a
        /// fit failed or the lines do not cross at a single point. The equation-type enums are cast
        /// to Int32 as form codes, so the 0/1 meaning in Get_Lines_Intersection depends on their
        /// numeric values.
        /// </summary>
        public static PointF[] GetResult(CDmvtLineFitting line1, CDmvtLineFitting line2)
        {
            PointF[] pos;
            double[] res;
            CDMVT_LINE_EQUATION_TYPE type1, type2;
            float a1, a2, b1, b2;

            pos = null;

            type1 = CDMVT_LINE_EQUATION_TYPE.LINE_FITTING_IS_FAILURE;
            type2 = CDMVT_LINE_EQUATION_TYPE.LINE_FITTING_IS_FAILURE;
            if (line1 != null && line2 != null)
            {
                line1.GetLineFittingOutput(out type1, out a1, out b1, out _);
                line2.GetLineFittingOutput(out type2, out a2, out b2, out _);


                if (type1 != CDMVT_LINE_EQUATION_TYPE.LINE_FITTING_IS_FAILURE && type2 != CDMVT_LINE_EQUATION_TYPE.LINE_FITTING_IS_FAILURE)
                {
                    res = new double[2];
                    if (Get_Lines_Intersection((Int32)type1, a1, b1, (Int32)type2, a2, b2, res))
                    {
                        pos = new PointF[1];
                        pos[0].X = (float)(res[0]);
                        pos[0].Y = (float)(res[1]);
                    }
                }
            }

            return pos;
        }
    }

    internal class CDmvtAverageCenter
    {
        /// <summary>
        /// Averages the two circle centres in double; centres (10, 20) and (30, 40) give (20, 30).
        /// The &amp;&amp; chain stops at the first null circle or failed GetCircleXY and leaves
        /// point null.
        /// </summary>
        public static PointF[] GetResult(CDmvtCircleFitting circle1, CDmvtCircleFitting circle2)
        {
            PointF[] point;
            float x1, y1;
            float x2, y2;

            point = null;
            x1 = 0.00000f;
            y1 = 0.00000f;
            x2 = 0.00000f;
            y2 = 0.00000f;

            if (circle1 != null && circle2 != null && circle1.GetCircleXY(out x1, out y1) && circle2.GetCircleXY(out x2, out y2))
            {
                point = new PointF[1];
                point[0].X = (float)(((Double)x2 + (Double)x1) * 0.5);
                point[0].Y = (float)(((Double)y2 + (Double)y1) * 0.5);
            }
            return point;
        }
    }

    internal class CDmvtPtToPtDist
    {
        /// <summary>
        /// Euclidean distance. The squares are summed in double and narrowed to float before the
        /// square root, so points (0, 0) and (3, 4) give 5.
        /// </summary>
        private static float CalculatePointToPointDist(float x1, float y1, float x2, float y2)
        {
            return (float)(System.Math.Sqrt((float)((Double)(x1 - x2) * (Double)(x1 - x2) + (Double)(y1 - y2) * (Double)(y1 - y2))));
        }

        public static float GetResult(CDmvtCircleFitting circle1, CDmvtCircleFitting circle2)
        {
            float x1, y1;
            float x2, y2;

            x1 = 0.00000f;
            y1 = 0.00000f;
            x2 = 0.00000f;
            y2 = 0.00000f;
            if (circle1 != null && circle2 != null && circle1.GetCircleXY(out x1, out y1) && circle2.GetCircleXY(out x2, out y2))
            {
                return CalculatePointToPointDist(x1, y1, x2, y2);
            }
            // A real distance is never negative, so -1 marks a null circle or a centre that could
            // not be read.
            return -1;
        }

        public static float GetResult(PointF pt1, PointF pt2)
        {
            return CalculatePointToPointDist(pt1.X, pt1.Y, pt2.X, pt2.Y);
        }
    }

    internal class CDmvtLineAngle
    {
        /// <summary>
        /// Direction from point 1 to point 2 in degrees, from Atan2, so in the range -180..180.
        /// Axis-aligned cases are special-cased by a 1e-10 tolerance and agree with Atan2: a vertical
        /// pair gives 90 or -90 by the sign of dy, a horizontal pair 0 or 180 by the sign of dx.
        /// Coincident points give 0.
        /// </summary>
        private static float GetPointsAngle(float x1, float y1, float x2, float y2)
        {
            float c;
            float dx, dy, tmpdx;
            float ret;

            dx = x2 - x1;
            dy = y2 - y1;
            tmpdx = System.Math.Abs(dx);
            if (tmpdx < 1e-10 && System.Math.Abs(dy) < 1e-10)
            {
                ret = 0.00000f;
            }
            else if (tmpdx < 1e-10)
            {
                ret = dy > 0 ? (float)90 : (float)-90;
            }
            else if (System.Math.Abs(dy) < 1e-10)
            {
                ret = dx > 0 ? (float)0 : (float)180;
            }
            else
            {
                // The conversion uses 3.14159 for pi, so a pair along (1, 1) gives about 45.00004
                // rather than exactly 45.
                c = (float)((float)(System.Math.Atan2(dy, dx)) * (Double)180 / (Double)3.14159f);
                ret = c;
            }
            return ret;
        }

        public static float GetResult(CDmvtCircleFitting circle1, CDmvtCircleFitting circle2)
        {
            float x1, y1;
            float x2, y2;

            x1 = 0.00000f;
            y1 = 0.00000f;
            x2 = 0.00000f;
            y2 = 0.00000f;
            if (circle1 != null && circle2 != null && circle1.GetCircleXY(out x1, out y1) && circle2.GetCircleXY(out x2, out y2))
            {
                return GetPointsAngle(x1, y1, x2, y2);
            }
            // On failure this returns 0, the same value as a real pair that points along +x.
            return 0.00000f;
        }

        public static float GetResult(PointF pt1, PointF pt2)
        {
            return GetPointsAngle(pt1.X, pt1.Y, pt2.X, pt2.Y);
        }
    }

    /// <summary>
    /// The angle, distance, intersection and average-centre methods forward to the internal helpers
    /// above, while projection and point-to-line distance are computed here.
    /// </summary>
    public class CDmvtGeoLocator : CDmvtAlgoBase
    {
        public static float GetAngle(CDmvtCircleFitting circle1, CDmvtCircleFitting circle2)
        {
            return CDmvtLineAngle.GetResult(circle1, circle2);
        }

        public static float GetAngle(PointF pt1, PointF pt2)
        {
            return CDmvtLineAngle.GetResult(pt1, pt2);
        }

        public static float GetPointToPointDist(CDmvtCircleFitting circle1, CDmvtCircleFitting circle2)
        {
            return CDmvtPtToPtDist.GetResult(circle1, circle2);
        }

        public static float GetPointToPointDist(PointF pt1, PointF pt2)
        {
            return CDmvtPtToPtDist.GetResult(pt1, pt2);
        }

        /// <summary>
        /// Rewrites the line as A·x + B·y + C = 0 and returns the foot of the perpendicular: ((B²x
        /// - ABy - AC)/(A²+B²), (A²y - ABx - BC)/(A²+B²)). A null line or any other type, including
        /// a failed fit, returns (-1, -1).
        /// </summary>
        public static PointF GetProjectPoint(CDmvtLineFitting line, PointF pt)
        {
            float coeff_a, coeff_b, coeff_c;
            double a, b, c, g;
            CDMVT_LINE_EQUATION_TYPE type;
            PointF pos;
            float coefficient_a = 0.00000f, coefficient_b = 0.00000f;

            pos = new PointF();
            type = CDMVT_LINE_EQUATION_TYPE.LINE_FITTING_IS_FAILURE;
            pos.X = -1.00000f;
            pos.Y = -1.00000f;
            if (line != null)
            {
                line.GetLineFittingOutput(out type, out coefficient_a, out coefficient_b, out _);
                // x = a·y + b becomes x - a·y - b = 0, and y = a·x + b becomes a·x - y + b = 0.
                if (type == CDMVT_LINE_EQUATION_TYPE.X_EQUAL_AY_ADD_B)
                {
                    coeff_a = 1;
                    coeff_b = -coefficient_a;
                    coeff_c = -coefficient_b;
                }
                else if (type == CDMVT_LINE_EQUATION_TYPE.Y_EQUAL_AX_ADD_B)
                {
                    coeff_a = coefficient_a;
                    coeff_b = -1;
                    coeff_c = coefficient_b;
                }
                else
                {
                    return pos;
                }
                // g is never zero because A or B is ±1. Example: y = x (A 1, B -1, C 0) and pt (2,
                // 0) give a = 2, c = 2 and g = 2, so the result is (1, 1).
                a = (float)((Double)(pt.X) * coeff_b * coeff_b - (Double)(pt.Y) * coeff_a * coeff_b - (Double)coeff_c * coeff_a);
                b = ((Double)coeff_b * (Double)coeff_b);
                c = (float)((Double)(pt.Y) * coeff_a * coeff_a - (Double)(pt.X) * coeff_a * coeff_b - (Double)coeff_c * coeff_b);
                g = ((Double)(coeff_a) * (Double)(coeff_a) + b);
                pos.X = (float)(a / g);
                pos.Y = (float)(c / g);
            }
            return pos;

        }

        /// <summary>
        /// Computes the perpendicular distance |A·x + B·y + C| / sqrt(A² + B²) with the same
        /// general form as GetProjectPoint. Returns -1 for a null line or a failed fit. Any other
        /// type that is not X_EQUAL_AY_ADD_B is treated as y = a·x + b.
        /// </summary>
        public static float GetPointToLineDist(CDmvtLineFitting line, PointF pt)
        {
            float coeff_a, coeff_b, coeff_c;
            CDMVT_LINE_EQUATION_TYPE type;
            float ret;
            double c, d, e;

            float coefficient_a = 0.00000f, coefficient_b = 0.00000f;


            ret = -1;
            type = CDMVT_LINE_EQUATION_TYPE.LINE_FITTING_IS_FAILURE;
            if (line != null)
            {
                line.GetLineFittingOutput(out type, out coefficient_a, out coefficient_b, out _);
                if (type == CDMVT_LINE_EQUATION_TYPE.LINE_FITTING_IS_FAILURE)
                {
                    return -1;
                }
                if (type == CDMVT_LINE_EQUATION_TYPE.X_EQUAL_AY_ADD_B)
                {
                    coeff_a = 1;
                    coeff_b = -coefficient_a;
                    coeff_c = -coefficient_b;
                }
                else
                {
                    coeff_a = coefficient_a;
                    coeff_b = -1;
                    coeff_c = coefficient_b;
                }
                // Example: y = x with pt (2, 0) gives |2 - 0 + 0| / sqrt(2) ≈ 1.414.
                e = ((Double)(pt.Y) * coeff_b);
                d = ((Double)(coeff_b));
                c = ((Double)(coeff_a));
                ret = (float)(System.Math.Abs((Double)(pt.X) * coeff_a + e + coeff_c) / System.Math.Sqrt(c * c + d * d));
            }
            return ret;
        }

        public static PointF[] GetLineIntersection(CDmvtLineFitting line1, CDmvtLineFitting line2)
        {
            return CDmvtLineIntersection.GetResult(line1, line2);
        }

        public static PointF[] GetAvgCenter(CDmvtCircleFitting circle1, CDmvtCircleFitting circle2)
        {
            return CDmvtAverageCenter.GetResult(circle1, circle2);
        }

       
    }
}
