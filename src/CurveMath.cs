/*
 * Rotates a point about a center by measuring its angle and distance from that center, then
 * rebuilding it at the shifted angle with cosine and sine. The private angle helper handles
 * axis-aligned and coincident points directly and uses the arctangent per quadrant otherwise.
 */
using System;

namespace AlveNia {
    public class CurveMath {
        #region
        /// <summary>
        /// 求P点相对于O点的方位角（(1,0)方向为0度）
        /// </summary>
        private static double radPOX(Point O, double p_x, double p_y) {
            double o_x = O.x;
            double o_y = O.y;

            // A point on the center gets angle 0; its distance is 0, so rotating it returns the
            // center.
            if (p_x == o_x && p_y == o_y) return 0;

            else if (p_y == o_y && p_x > o_x) return 0;

            else if (p_y == o_y && p_x < o_x) return Math.PI;

            else if (p_x == o_x && p_y > o_y) return Math.PI / 2;

            else if (p_x == o_x && p_y < o_y) return 3 * Math.PI / 2;

            else if (p_x > o_x && p_y > o_y) return Math.Atan((p_y - o_y) / (p_x - o_x));

            else if (p_x < o_x && p_y > o_y) return Math.PI - Math.Atan((p_y - o_y) / (-(p_x - o_x)));

            else if (p_x < o_x && p_y < o_y) return Math.PI + Math.Atan((p_y - o_y) / (p_x - o_x));

            else if (p_x > o_x && p_y < o_y) return 2 * Math.PI - Math.Atan(-(p_y - o_y) / (p_x - o_x));

            else return 0;

        }

        /// <summary>
        /// 顺时针或者逆时针旋转点a为点p，圆心为点o
        /// </summary>
        /// <param name="rad">弧度</param>
        public static Point RotatePoint(Point A, Point P, Point O, double rad, bool isClockwise = true) {
            double dis = A.DistanceTo(O);
            double oriRad = radPOX(O, A.x, A.y);
            // Clockwise subtracts rad: A=(1,0), O=(0,0), rad=π/2 gives resRad=-π/2, so the result
            // is about (0,-1).
            double resRad = oriRad - (isClockwise ? 1 : -1) * rad;
            return new Point(dis * Math.Cos(resRad) + O.x, dis * Math.Sin(resRad) + O.y);
        }

        #endregion

        public struct Point {
            public double x;
            public double y;
            public Point(double x, double y) {
                this.x = x;
                this.y = y;
            }
            public double DistanceTo(Point p) {
                return Math.Sqrt((p.x - x) * (p.x - x) + (p.y - y) * (p.y - y));
            }
            public override string ToString() {
                // Three decimals, joined by a comma: (1.23456, 2) prints as 1.235,2.000.
                return x.ToString("#0.000") + ',' + y.ToString("#0.000");
            }
        }

    }
}
