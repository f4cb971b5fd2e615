/*
 * Builds the outline of a repeating pole shape with rounded corners, plus an optional mark-hole
 * outline, from a GarveNorPole parameter set, draws a preview, and sends the outline to a laser
 * marker card as a command list. CreatCurve fills the per-card CurvePt3d with corner points,
 * chamfer centres, signed arc angles and arc point lists, and fills the two base lists
 * PoleBaseCurve and MarkHoleBaseCurve. CheckCurveIsOutOfLimit then rejects sizes that cannot be
 * built, and AddImage repeats the base lists into the full curve kept in PoleCurvePt. LaserWork
 * runs MarkPoleCurveBySplit or MarkPoleCurveByFollow on background threads; these read CutCurve,
 * CutOptimize, CutModulate, CutEnergyFollow and CurvePt3D for the card. LaserWorking marks a card
 * as busy, and the three parameter setters do nothing while it is set. Every X step is multiplied
 * by +1 when m_bFlyDirIsRightToLeft is set and by -1 otherwise, and CurveMirrorY flips the Y
 * offsets in the same way.
 */
using JczLaser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using PoleCurve;

namespace AlveNia
{
    /// <summary>
    /// 极耳曲线拟合与激光随行切割
    /// </summary>
    public class AlveNia : LaserBase
    {
        #region 全局参数

        /*拟合用临时添加的点集*/
        private List<Pt2d> PoleBaseCurve;
        /// <summary>
        /// Both lists are recreated on every CreatCurve call. PoleBaseCurve holds one pole outline
        /// and this list holds one mark-hole outline, both before any OriginX or repeat offset is
        /// added. GetMarkHole stores this same list object in CurvePt3D as MarkHolePointList, so
        /// the marking code reads these points directly.
        /// </summary>
        private List<Pt2d> MarkHoleBaseCurve;

        #endregion

        /// <summary>
        /// 创建曲线，此处曲线为一个完整流程模组！
        /// </summary>
        /// <param name="nCard">曲线创建对应的动态库</param>
        /// <param name="poleCurve">拟合后的曲线</param>
        public bool CreatCurve(int nCard, GarveNorPole poleCurve)
        {
            bool bRst = false;
            // Fresh lists keep points from an earlier call out of the new outline. The Get calls
            // below then append to them in outline order.
            PoleBaseCurve = new List<Pt2d>();
            MarkHoleBaseCurve = new List<Pt2d>();
            // The parameter object is stored before any check runs, and a new CurvePt3d clears
            // every point, angle and point list for this card. A failed check therefore still
            // leaves these replaced, and only the preview and PoleCurvePt are not updated.
            CutCurve[nCard] = poleCurve;
            CurvePt3D[nCard] = new CurvePt3d();
            // GetAngle must run first, because each chamfer routine reads the sign of its stored
            // angle to choose the rotation direction.
            GetAngle(nCard, poleCurve);
            GetA1B1(nCard, poleCurve);
            GetA2B2(nCard, poleCurve);
            // GetA4B4 runs before GetA3B3 even though its corner comes later in the outline. It
            // only computes points, while GetA3B3 reads A4 and O4 and then appends both the
            // top-right and the bottom-right arcs, so PoleBaseCurve stays in outline order.
            GetA4B4(nCard, poleCurve);
            GetA3B3(nCard, poleCurve);
            // The mark hole goes through the same four-step build, and its points are kept apart
            // from the pole's.
            GetMarkHole(nCard, poleCurve);
            // A null result means every size check passed. Otherwise the result is the first error
            // text found.
            string strRst = CheckCurveIsOutOfLimit(nCard, poleCurve);
            if (strRst == null)
            {
                // The preview and PoleCurvePt are refreshed only after the checks pass, so
                // follow-mode marking streams only curves that passed the checks.
                AddImage(nCard, poleCurve);
                bRst = true;
            }
            else
            {
                bRst = false;
                // The check's error text becomes the dialog body, and the caller gets false.
                MessageBox.Show(strRst, "曲线拟合失败！", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return bRst;
        }

        /// <summary>
        /// 检查极耳拟合参数是否超出限制
        /// </summary>
        /// <param name="nCard">曲线创建对应的动态库</param>
        /// <param name="poleCurve">拟合后的曲线</param>
        /// <returns>错误信息，拟合成功时为null</returns>
        private string CheckCurveIsOutOfLimit(int nCard, GarveNorPole poleCurve)
        {
            string strRst = null;
            // This is the signed length of the straight top edge, from B2 (end of the top-left
            // arc) to A3 (start of the top-right arc). With right-to-left flight X grows along the
            // pole, so the value must be positive; with left-to-right it must be negative. For
            // example, B2.X 2 and A3.X 8 give 6 and pass, but chamfers that push A3.X to 1 give -1
            // and fail.
            double dPoleWidth = CurvePt3D[nCard].A3.X - CurvePt3D[nCard].B2.X;
            // A zero width fails in both directions, because both sides of each test include
            // equality.
            if ((m_bFlyDirIsRightToLeft[nCard] & dPoleWidth <= 0) || (!m_bFlyDirIsRightToLeft[nCard] & dPoleWidth >= 0))
            {
                strRst = "极耳宽度不足以支持当前倒角半径或角度设置！";
                return strRst;
            }
            // The check fails when twice BottomChamfer reaches PoleHeight. For example, height 2
            // with bottom chamfer 1 fails, since 1 + 1 >= 2.
            if (poleCurve.BottomChamfer + poleCurve.BottomChamfer >= poleCurve.PoleHeight)
            {
                strRst = "极耳高度不足以支持当前倒角半径！";
                return strRst;
            }
            // One side edge holds a bottom and a top chamfer, so together they must also stay
            // below the pole height.
            if (poleCurve.TopChamfer + poleCurve.BottomChamfer >= poleCurve.PoleHeight)
            {
                strRst = "极耳高度不足以支持当前倒角半径！";
                return strRst;
            }
            // A hole on the pole must fit strictly inside the straight top edge measured above.
            // For example, an edge of 6 with a hole of 6 fails, and a hole of 5 passes.
            if (poleCurve.MarkHoleOnPole)
            {
                if (Math.Abs(dPoleWidth) <= poleCurve.MarkHoleWidth)
                {
                    strRst = "Mark孔宽度超出极耳容纳范围！";
                    return strRst;
                }
            }
            else
            {
                // A hole on the first straight line needs StartLine longer than the gap to the
                // hole plus the hole width. For example, a gap of 8 with a hole of 4 needs
                // StartLine above 12. A hole on neither place gets no length check here.
                if (poleCurve.MarkHoleOnFirstLine)
                {
                    if (poleCurve.StartLine <= poleCurve.MarkHoleWidth + poleCurve.PoleToMarkHoleDist)
                    {
                        strRst = "Mark孔位置超出起始段长度，无法容纳！";
                        return strRst;
                    }
                }
            }
            // The same sign test is reused for the hole's own straight edge, from MarkHoleB2 to
            // MarkHoleA3, so the hole chamfers cannot overlap.
            dPoleWidth = CurvePt3D[nCard].MarkHoleA3.X - CurvePt3D[nCard].MarkHoleB2.X;
            if ((m_bFlyDirIsRightToLeft[nCard] & dPoleWidth <= 0) || (!m_bFlyDirIsRightToLeft[nCard] & dPoleWidth >= 0))
            {
                strRst = "Mark孔宽度不足以支持当前Mark孔倒角半径或角度设置！";
                return strRst;
            }
            // Twice the hole's bottom chamfer must stay below MarkHoleHeight, just as for the
            // pole.
            if (poleCurve.MarkHoleBottomChamfer + poleCurve.MarkHoleBottomChamfer >= poleCurve.MarkHoleHeight)
            {
                strRst = "Mark孔极耳高度不足以支持当前Mark孔倒角半径！";
                return strRst;
            }
            // One hole side holds a top and a bottom chamfer, so their sum must also stay below
            // the hole height.
            if (poleCurve.MarkHoleTopChamfer + poleCurve.MarkHoleBottomChamfer >= poleCurve.MarkHoleHeight)
            {
                strRst = "Mark孔高度不足以支持当前Mark孔倒角半径！";
                return strRst;
            }
            // Reached only when no check returned early, so the value is still null here.
            return strRst;
        }

        /// <summary>
        /// 增加快速预览
        /// </summary>
        /// <param name="nCard">曲线创建对应的动态库</param>
        /// <param name="poleCurve">拟合后的曲线</param>
        private void AddImage(int nCard, GarveNorPole poleCurve)
        {
            DeleteCurLayerEnt(0);
            // The full curve is kept in PoleCurvePt because MarkPoleCurveByFollow sends exactly
            // these points to the card, so the preview and the follow-mode cut share one point
            // list.
            Pt2d[] Curve = CreatLine(nCard, poleCurve, PoleBaseCurve.ToArray(), MarkHoleBaseCurve.ToArray());
            PoleCurvePt[nCard] = Curve;
            // The unit length is the X span from the first to the last point, made absolute so
            // both flight directions give a positive value. For example, a first X of 0 and a last
            // X of -120 give 120.
            poleCurve.UnitCurveLength = Math.Abs(Curve[Curve.Length - 1].X - Curve[0].X);
            // The pole curve passes nCard as the second argument, while the two cross strokes
            // below pass the fixed value 2.
            m_nErr = EzdKernel.E3_CreateLines(m_idEM, nCard, Curve, Curve.Length, false, false, "");

            // Two 10-unit strokes through (0,0), one horizontal and one vertical, draw a cross at
            // the coordinate origin in the preview.
            Pt2d[] Cross = new Pt2d[] {
                new Pt2d(-5, 0),
                new Pt2d(5, 0)
            };
            m_nErr = EzdKernel.E3_CreateLines(m_idEM, 2, Cross, Cross.Length, false, false, "");
            Cross = new Pt2d[] {
                new Pt2d(0, 5),
                new Pt2d(0, -5)
            };
            m_nErr = EzdKernel.E3_CreateLines(m_idEM, 2, Cross, Cross.Length, false, false, "");
            // The layer is updated once, after the curve and both cross strokes have been created.
            UpdateLayer();
        }

        /// <summary>
        /// 拟合
        /// </summary>
        /// <param name="nCard">曲线创建对应的动态库</param>
        /// <param name="poleCurve">拟合后的曲线</param>
        /// <param name="PoleCurve">输入点集</param>
        /// <param name="MarkHoleCurve">输入Mark孔点集</param>
        /// <returns>输出点集</returns>
        private Pt2d[] CreatLine(int nCard, GarveNorPole poleCurve, Pt2d[] PoleCurve, Pt2d[] MarkHoleCurve)
        {
            // Each pole copy appends num points, and each hole copy appends numMarkHole points.
            int num = PoleCurve.Length;
            int numMarkHole = MarkHoleCurve.Length;
            List<Pt2d> curve = new List<Pt2d>();
            // The unit loop repeats the whole pattern UnitLoopCount times. xOffset is never reset,
            // so each unit starts exactly where the previous one ended.
            int uCount = poleCurve.UnitLoopCount;
            int u = 0;
            double xOffset = 0;
            while (u < uCount)
            {
                int pCount = poleCurve.PoleLoopCount;
                int p = 0;
                // Each unit opens with a point on OriginY at the running offset, so the curve
                // drops back to the base line between units.
                var PtStart = new Pt2d(poleCurve.OriginX + xOffset, poleCurve.OriginY);
                curve.Add(PtStart);

                // A hole placed on the first line, but not on the pole, is added right after the
                // unit's start point. It is shifted PoleToMarkHoleDist along the flight direction,
                // and O already includes OriginX.
                if (poleCurve.MarkHoleOnFirstLine && !poleCurve.MarkHoleOnPole)
                {
                    var O = poleCurve.OriginX + poleCurve.PoleToMarkHoleDist * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                    for (int i = 0; i < numMarkHole; i++)
                    {
                        curve.Add(new Pt2d(MarkHoleCurve[i].X + xOffset + O, MarkHoleCurve[i].Y));
                    }
                }
                // This advance skips the straight start line, so the first pole of the unit begins
                // StartLine from the unit start.
                xOffset += poleCurve.StartLine * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                while (p < pCount)
                {
                    // PoleMode poles form one group. The gap inside a group and the gap after a
                    // group both grow with the group index p.
                    var pMode = poleCurve.PoleMode;
                    int pm = 0;
                    while (pm < pMode)
                    {
                        if (poleCurve.MarkHoleOnPole)
                        {
                            // Only one pole per unit carries the hole. With MarkHoleOnFirstLine it
                            // is the first pole of the first group; otherwise it is the last pole
                            // of the last group.
                            if ((poleCurve.MarkHoleOnFirstLine && p == 0 && pm == 0) || (!poleCurve.MarkHoleOnFirstLine && p == pCount - 1 && pm == pMode - 1))
                            {
                                // This is the same straight top-edge width that
                                // CheckCurveIsOutOfLimit measured, taken absolute.
                                var PoleWidth = Math.Abs(CurvePt3D[nCard].A3.X - CurvePt3D[nCard].B2.X);
                                if (PoleWidth > poleCurve.MarkHoleWidth)
                                {
                                    for (int i = 0; i < num; i++)
                                    {
                                        curve.Add(new Pt2d(PoleCurve[i].X + xOffset + poleCurve.OriginX, PoleCurve[i].Y));
                                        // The hole points are spliced in right after B2, the end
                                        // of the top-left arc. Index num/2-1 is B2 in all four
                                        // chamfer on/off cases. For example, both chamfers set
                                        // with PoleChamferPoint 5 give 24 points, and index 11 is
                                        // B2; with no chamfers there are 4 points and index 1 is
                                        // B2.
                                        if (i == (num / 2) - 1)
                                        {
                                            // The hole is centred on the top edge: it starts at B2
                                            // plus half the spare width. For example, an edge of 8
                                            // with a hole of 4 starts the hole 2 past B2, along
                                            // the flight direction.
                                            var ToFirstOffset = CurvePt3D[nCard].B2.X + (PoleWidth - poleCurve.MarkHoleWidth) / 2 * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                                            for (int m = 0; m < numMarkHole; m++)
                                            {
                                                curve.Add(new Pt2d(MarkHoleCurve[m].X + xOffset + ToFirstOffset + poleCurve.OriginX, MarkHoleCurve[m].Y));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // When the hole is not narrower than the edge, the pole is
                                    // added without it. CreatCurve's check would already have
                                    // rejected such a curve before this is called.
                                    for (int i = 0; i < num; i++)
                                    {
                                        curve.Add(new Pt2d(PoleCurve[i].X + xOffset + poleCurve.OriginX, PoleCurve[i].Y));
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 0; i < num; i++)
                                {
                                    curve.Add(new Pt2d(PoleCurve[i].X + xOffset + poleCurve.OriginX, PoleCurve[i].Y));
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < num; i++)
                            {
                                curve.Add(new Pt2d(PoleCurve[i].X + xOffset + poleCurve.OriginX, PoleCurve[i].Y));
                            }
                        }
                        // Every pole advances the offset by PoleWidth. The in-group gap is added
                        // only between poles, so the last pole of a group is followed by the group
                        // gap instead.
                        xOffset += poleCurve.PoleWidth * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                        if (pm + 1 < pMode)
                        {
                            // The in-group gap grows with the group index. For example, a base of
                            // 2 and a varied value of 0.5 give 2.5 in group 0 and 3 in group 1.
                            xOffset += (poleCurve.PoloAndPoleBaseDist + poleCurve.PoloAndPoleVariedDist * (p + 1)) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                        }
                        pm++;
                    }
                    // A hole on neither the first line nor the pole follows the last pole of the
                    // unit. It starts PoleToMarkHoleDist past that pole's end, before the closing
                    // group gap is added.
                    if (!poleCurve.MarkHoleOnFirstLine && !poleCurve.MarkHoleOnPole)
                    {
                        if (p == pCount - 1)
                        {
                            var O = poleCurve.OriginX + poleCurve.PoleToMarkHoleDist * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                            for (int i = 0; i < numMarkHole; i++)
                            {
                                curve.Add(new Pt2d(MarkHoleCurve[i].X + xOffset + O, MarkHoleCurve[i].Y));
                            }

                        }
                    }
                    // The group gap is added after every group, including the last one, so the
                    // next unit's start point lies at the end of this gap.
                    xOffset += (poleCurve.PoleBaseDist + poleCurve.PoleVariedDist * (p + 1)) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                    p++;
                }
                u++;
            }
            // The closing point ends the curve on OriginY at the total offset. For example, one
            // unit, one pole, StartLine 5, PoleWidth 10 and PoleBaseDist 3, flying right to left,
            // end at OriginX + 18.
            curve.Add(new Pt2d(poleCurve.OriginX + xOffset, poleCurve.OriginY));
            return curve.ToArray();
        }

        /// <summary>
        /// 拟合前点的维护(左下倒角)
        /// </summary>
        private void GetA1B1(int nCard, GarveNorPole poleCurve)
        {
            // Only A1's Y is set. A1.X is not assigned in these methods, so every base outline
            // point is placed relative to it.
            CurvePt3D[nCard].A1.Y = poleCurve.OriginY;
            PoleBaseCurve.Add(new Pt2d(CurvePt3D[nCard].A1.X, CurvePt3D[nCard].A1.Y));
            CurvePt3D[nCard].A1B1ListPt.Add(CurvePt3D[nCard].A1);
            // The bottom-left chamfer centre lies BottomChamfer above A1, or below it when
            // mirrored, so the arc rises from the base line toward the pole.
            if (poleCurve.CurveMirrorY)
            {
                CurvePt3D[nCard].O1.Y = CurvePt3D[nCard].A1.Y - poleCurve.BottomChamfer; //初始倒角圆心会随着用户起点位置进行Y向偏移
            }
            else
            {
                CurvePt3D[nCard].O1.Y = CurvePt3D[nCard].A1.Y + poleCurve.BottomChamfer; //初始倒角圆心会随着用户起点位置进行Y向偏移
            }
            // The bottom-left arc sweeps exactly PoleAngle, the angle between the base line and
            // the slanted side.
            double Alpha = (Math.PI / 180) * poleCurve.PoleAngle;
            // The rotation direction comes from the sign that GetAngle gave A1B1_Angle, which
            // flips with mirroring and with flight direction.
            bool bClock = CurvePt3D[nCard].A1B1_Angle < 0;
            // With no chamfer, B1 takes A1's height and no arc points are added, so the slanted
            // side starts at the corner itself.
            if (poleCurve.BottomChamfer == 0)
            {
                CurvePt3D[nCard].B1.Y = CurvePt3D[nCard].A1.Y;
            }
            else
            {
                CurveMath.Point centerPoint = new CurveMath.Point((float)CurvePt3D[nCard].O1.X, (float)CurvePt3D[nCard].O1.Y); //初始倒角圆心会随着用户起点位置进行Y向偏移
                CurveMath.Point StartPoint = new CurveMath.Point((float)CurvePt3D[nCard].A1.X, (float)CurvePt3D[nCard].A1.Y);
                // B1 is A1 rotated by the full sweep around O1, computed in float through
                // CurveMath.Point.
                CurveMath.Point EndPoint = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha, bClock);
                CurvePt3D[nCard].B1.X = EndPoint.x;
                CurvePt3D[nCard].B1.Y = EndPoint.y;
                // The arc is split into PoleChamferPoint equal steps, with points taken at i+1 so
                // that A1 is not repeated and the last point lands on B1. For example, 4 points
                // over 60 degrees give 15, 30, 45 and 60 degrees.
                for (int i = 0; i < poleCurve.PoleChamferPoint; i++)
                {
                    CurveMath.Point pt = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha / poleCurve.PoleChamferPoint * (i + 1), bClock);
                    PoleBaseCurve.Add(new Pt2d(pt.x, pt.y));
                    CurvePt3D[nCard].A1B1ListPt.Add(new Pt3d(pt.x, pt.y, 0));
                }
            }
        }

        /// <summary>
        /// 拟合前点的维护（左上倒角）
        /// </summary>
        private void GetA2B2(int nCard, GarveNorPole poleCurve)
        {
            // Beta is the direction of the slanted left side. It becomes 180 degrees minus itself
            // for left-to-right flight and again when mirrored, so both together restore it. For
            // example, PoleAngle 60 gives 60, then 120, then 60 again.
            double Alpha = (Math.PI / 180) * poleCurve.PoleAngle;
            double Beta = Alpha;
            if (!m_bFlyDirIsRightToLeft[nCard])
            {
                Beta = Math.PI - Beta;
            }
            if (poleCurve.CurveMirrorY)
            {
                Beta = Math.PI - Beta;
            }
            // B2 lies PoleHeight above A1 (below when mirrored), and the top-left chamfer centre
            // O2 lies TopChamfer back toward the base.
            CurvePt3D[nCard].B2.Y = CurvePt3D[nCard].A1.Y + poleCurve.PoleHeight*(poleCurve.CurveMirrorY?(-1):(1)); //极耳长度为固定值，终点会随着用户起点位置进行Y向偏移
            CurvePt3D[nCard].O2.Y = CurvePt3D[nCard].B2.Y - (poleCurve.TopChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1)); //初始倒角圆心会随着用户起点位置进行Y向偏移
            // An exact 90-degree angle takes a separate path, because tan(90°) cannot serve as a
            // slope. The side is then vertical above B1, and B2 lies TopChamfer along the flight
            // direction from A2.
            if (poleCurve.PoleAngle == 90)
            {
                CurvePt3D[nCard].A2.X = CurvePt3D[nCard].B1.X;
                CurvePt3D[nCard].B2.X = CurvePt3D[nCard].A2.X + (poleCurve.TopChamfer) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                CurvePt3D[nCard].A2.Y = CurvePt3D[nCard].B2.Y - (poleCurve.TopChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1));
                CurvePt3D[nCard].O2.X = CurvePt3D[nCard].B2.X;
            }
            else
            {
                // The slanted side is the line y = a*x + b through B1. PointCross is where that
                // line meets the top edge at B2's height, which is the sharp corner before
                // rounding.
                double a = Math.Tan(Beta);
                double b = CurvePt3D[nCard].B1.Y - a * CurvePt3D[nCard].B1.X;
                Pt3d PointCross = new Pt3d(0, CurvePt3D[nCard].B2.Y, 0);
                PointCross.X = (PointCross.Y - b) / a;
                // R is the distance from the sharp corner to each tangent point of a circle of
                // radius TopChamfer. The corner's inner angle is 180 degrees minus PoleAngle, and
                // r / tan((180 - PoleAngle)/2) equals r * tan(PoleAngle/2). For example, 60
                // degrees with r = 1 gives about 0.577.
                double R = Math.Tan(Alpha / 2) * (poleCurve.TopChamfer);
                double LenOfB = Math.Sqrt((PointCross.X - CurvePt3D[nCard].B1.X) * (PointCross.X - CurvePt3D[nCard].B1.X) + (PointCross.Y - CurvePt3D[nCard].B1.Y) * (PointCross.Y - CurvePt3D[nCard].B1.Y));
                // A2 moves back from the corner along the side by R, using the side length LenOfB
                // to scale the Y step, and its X then follows from the line equation.
                CurvePt3D[nCard].A2.Y = PointCross.Y - R / LenOfB * (PointCross.Y - CurvePt3D[nCard].B1.Y);
                CurvePt3D[nCard].A2.X = (CurvePt3D[nCard].A2.Y - b) / a;
                // O2.X comes from the circle equation: the horizontal distance from A2 to the
                // centre is sqrt(r² − dy²). B2 then sits straight above the centre, on the top
                // edge.
                CurvePt3D[nCard].O2.X = CurvePt3D[nCard].A2.X + (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * Math.Sqrt((poleCurve.TopChamfer) * (poleCurve.TopChamfer) - (CurvePt3D[nCard].O2.Y - CurvePt3D[nCard].A2.Y) * (CurvePt3D[nCard].O2.Y - CurvePt3D[nCard].A2.Y)); //初始倒角圆心会随着用户起点位置进行Y向偏移
                CurvePt3D[nCard].B2.X = CurvePt3D[nCard].O2.X;
            }
            // With TopChamfer 0, B2 and O2 collapse onto A2, and no arc points are generated.
            if (poleCurve.TopChamfer == 0)
            {
                CurvePt3D[nCard].B2.X = CurvePt3D[nCard].A2.X;
                CurvePt3D[nCard].O2.X = CurvePt3D[nCard].B2.X;
            }
            else
            {
                // The arc points start at i = 0, so A2 itself is the first stored point, and B2 is
                // appended after the loop. The sweep is PoleAngle, the turn from the side
                // direction to horizontal.
                bool bClock = CurvePt3D[nCard].A2B2_Angle < 0;
                CurveMath.Point centerPoint = new CurveMath.Point((float)CurvePt3D[nCard].O2.X, (float)CurvePt3D[nCard].O2.Y);
                CurveMath.Point StartPoint = new CurveMath.Point((float)CurvePt3D[nCard].A2.X, (float)CurvePt3D[nCard].A2.Y);
                for (int i = 0; i < poleCurve.PoleChamferPoint; i++)
                {
                    CurveMath.Point pt = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha / poleCurve.PoleChamferPoint * i, bClock);
                    PoleBaseCurve.Add(new Pt2d(pt.x, pt.y));
                    CurvePt3D[nCard].A2B2ListPt.Add(new Pt3d(pt.x, pt.y, 0));
                }
            }
            // B2 is always appended, so with no chamfer A2B2ListPt holds B2 alone and the base
            // outline still gets its top-left corner.
            PoleBaseCurve.Add(new Pt2d(CurvePt3D[nCard].B2.X, CurvePt3D[nCard].B2.Y));
            CurvePt3D[nCard].A2B2ListPt.Add(CurvePt3D[nCard].B2);
        }

        /// <summary>
        /// 拟合前点的维护（右上倒角）
        /// </summary>
        private void GetA3B3(int nCard, GarveNorPole poleCurve)
        {
            double Alpha = (Math.PI / 180) * poleCurve.PoleAngle;
            // The right side is built as the mirror of the left. Its direction starts at 180
            // degrees minus PoleAngle and takes the same two flips for flight direction and
            // mirroring.
            double Beta = Math.PI - Alpha;
            if (!m_bFlyDirIsRightToLeft[nCard])
            {
                Beta = Math.PI - Beta;
            }
            if (poleCurve.CurveMirrorY)
            {
                Beta = Math.PI - Beta;
            }
            // A3 is at the same height as B2, so the top edge is level.
            CurvePt3D[nCard].A3.Y = CurvePt3D[nCard].A1.Y + poleCurve.PoleHeight*(poleCurve.CurveMirrorY?(-1):(1)); //极耳长度为固定值，终点会随着用户起点位置进行Y向偏移
            CurvePt3D[nCard].O3.Y = CurvePt3D[nCard].A3.Y - (poleCurve.TopChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1)); //初始倒角圆心会随着用户起点位置进行Y向偏移
            if (poleCurve.PoleAngle == 90)
            {
                // In the vertical case B3 sits straight above A4, and A3 lies TopChamfer back
                // against the flight direction.
                CurvePt3D[nCard].B3.X = CurvePt3D[nCard].A4.X;
                CurvePt3D[nCard].A3.X = CurvePt3D[nCard].B3.X - (poleCurve.TopChamfer) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                CurvePt3D[nCard].B3.Y = CurvePt3D[nCard].A3.Y - (poleCurve.TopChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1));
                CurvePt3D[nCard].O3.X = CurvePt3D[nCard].A3.X;
            }
            else
            {
                // The right side is the line through A4, the point that GetA4B4 mirrored from B1.
                double a = Math.Tan(Beta);
                double b = CurvePt3D[nCard].A4.Y - a * CurvePt3D[nCard].A4.X;
                Pt3d PointCross = new Pt3d(0, CurvePt3D[nCard].A3.Y, 0);
                PointCross.X = (PointCross.Y - b) / a;
                double R = Math.Tan(Alpha / 2) * (poleCurve.TopChamfer);
                double LenOfB = Math.Sqrt((PointCross.X - CurvePt3D[nCard].A4.X) * (PointCross.X - CurvePt3D[nCard].A4.X) + (PointCross.Y - CurvePt3D[nCard].A4.Y) * (PointCross.Y - CurvePt3D[nCard].A4.Y));
                CurvePt3D[nCard].B3.Y = PointCross.Y - R / LenOfB * (PointCross.Y - CurvePt3D[nCard].A4.Y);
                CurvePt3D[nCard].B3.X = (CurvePt3D[nCard].A2.Y - b) / a;
                // O3.X is found back from B3 against the flight direction with the same circle
                // equation as O2, and A3 is then placed straight above O3.
                CurvePt3D[nCard].O3.X = CurvePt3D[nCard].B3.X - (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * Math.Sqrt((poleCurve.TopChamfer) * (poleCurve.TopChamfer) - (CurvePt3D[nCard].O3.Y - CurvePt3D[nCard].B3.Y) * (CurvePt3D[nCard].O3.Y - CurvePt3D[nCard].B3.Y)); //初始倒角圆心会随着用户起点位置进行Y向偏移
                CurvePt3D[nCard].A3.X = CurvePt3D[nCard].O3.X;
            }
            // With TopChamfer 0, A3 and O3 collapse onto B3.
            if (poleCurve.TopChamfer == 0)
            {
                CurvePt3D[nCard].A3.X = CurvePt3D[nCard].B3.X;
                CurvePt3D[nCard].O3.X = CurvePt3D[nCard].A3.X;
            }
            else
            {
                // The top-right arc starts at A3 and turns around O3 by PoleAngle. The sign of
                // A3B3_Angle chooses the direction.
                bool bClock = CurvePt3D[nCard].A3B3_Angle < 0;
                CurveMath.Point centerPoint = new CurveMath.Point((float)CurvePt3D[nCard].O3.X, (float)CurvePt3D[nCard].O3.Y);
                CurveMath.Point StartPoint = new CurveMath.Point((float)CurvePt3D[nCard].A3.X, (float)CurvePt3D[nCard].A3.Y);
                for (int i = 0; i < poleCurve.PoleChamferPoint; i++)
                {
                    CurveMath.Point pt = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha / poleCurve.PoleChamferPoint * i, bClock);
                    PoleBaseCurve.Add(new Pt2d(pt.x, pt.y));
                    CurvePt3D[nCard].A3B3ListPt.Add(new Pt3d(pt.x, pt.y, 0));
                }
            }

            // B3 ends the top-right part. The bottom-right arc is built here too, because this
            // method runs after GetA4B4 has set A4 and O4.
            PoleBaseCurve.Add(new Pt2d(CurvePt3D[nCard].B3.X, CurvePt3D[nCard].B3.Y));
            CurvePt3D[nCard].A3B3ListPt.Add(CurvePt3D[nCard].B3);

            //右下倒角
            if (poleCurve.BottomChamfer != 0)
            {
                // The bottom-right arc starts at A4 (i = 0), right after B3 in the list, and turns
                // around O4 by PoleAngle.
                bool bClock = CurvePt3D[nCard].A4B4_Angle < 0;
                CurveMath.Point centerPoint = new CurveMath.Point((float)CurvePt3D[nCard].O4.X, (float)CurvePt3D[nCard].O4.Y);
                CurveMath.Point StartPoint = new CurveMath.Point((float)CurvePt3D[nCard].A4.X, (float)CurvePt3D[nCard].A4.Y);
                for (int i = 0; i < poleCurve.PoleChamferPoint; i++)
                {
                    CurveMath.Point pt = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha / poleCurve.PoleChamferPoint * i, bClock);
                    PoleBaseCurve.Add(new Pt2d(pt.x, pt.y));
                    CurvePt3D[nCard].A4B4ListPt.Add(new Pt3d(pt.x, pt.y, 0));
                }
            }
            // B4 closes the outline at A1's height, one PoleWidth along the flight direction.
            PoleBaseCurve.Add(new Pt2d(CurvePt3D[nCard].B4.X, CurvePt3D[nCard].B4.Y));
            CurvePt3D[nCard].A4B4ListPt.Add(CurvePt3D[nCard].B4); //左下角点
        }

        /// <summary>
        /// 拟合前点的维护（右下倒角）
        /// </summary>
        private void GetA4B4(int nCard, GarveNorPole poleCurve)
        {
            // B4 is the bottom-right corner: one PoleWidth from A1 along the flight direction, at
            // the same height.
            CurvePt3D[nCard].B4.X = CurvePt3D[nCard].A1.X + poleCurve.PoleWidth * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
            CurvePt3D[nCard].B4.Y = CurvePt3D[nCard].A1.Y;
            // O4 lies BottomChamfer above B4 (below when mirrored), straight over it.
            CurvePt3D[nCard].O4.Y = CurvePt3D[nCard].B4.Y + (poleCurve.BottomChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1)); //初始倒角圆心会随着用户起点位置进行Y向偏移
            CurvePt3D[nCard].O4.X = CurvePt3D[nCard].B4.X;
            // A4 mirrors B1: it lies the same X distance back from B4 as B1 lies ahead of A1, at
            // B1's height. For example, A1.X 0, B1.X 0.5 and PoleWidth 10, flying right to left,
            // give B4.X 10 and A4.X 9.5.
            CurvePt3D[nCard].A4.X = CurvePt3D[nCard].B4.X - (CurvePt3D[nCard].B1.X - CurvePt3D[nCard].A1.X);
            CurvePt3D[nCard].A4.Y = CurvePt3D[nCard].B1.Y;
        }

        /// <summary>
        /// 获取最终拟合角度,最终角度为倒角角度的两倍，使用前需赋值
        /// </summary>
        private void GetAngle(int nCard, GarveNorPole poleCurve)
        {
            // The bottom arcs get +PoleAngle and the top arcs −PoleAngle. All four are negated for
            // mirroring and again for left-to-right flight, so both together restore the original
            // signs. The sign selects the rotation in the chamfer builders, and the value is the
            // sweep passed to the arc command. For example, 60 degrees flying left to right gives
            // −60, 60, 60, −60.
            CurvePt3D[nCard].A1B1_Angle = poleCurve.PoleAngle;
            CurvePt3D[nCard].A2B2_Angle = -poleCurve.PoleAngle;
            CurvePt3D[nCard].A3B3_Angle = -poleCurve.PoleAngle;
            CurvePt3D[nCard].A4B4_Angle = poleCurve.PoleAngle;

            if (poleCurve.CurveMirrorY)
            {
                CurvePt3D[nCard].A1B1_Angle *= -1;
                CurvePt3D[nCard].A2B2_Angle *= -1;
                CurvePt3D[nCard].A3B3_Angle *= -1;
                CurvePt3D[nCard].A4B4_Angle *= -1;
            }

            //1取反、2取反/弧度不变
            if (!m_bFlyDirIsRightToLeft[nCard])
            {
                CurvePt3D[nCard].A1B1_Angle *= -1;
                CurvePt3D[nCard].A2B2_Angle *= -1;
                CurvePt3D[nCard].A3B3_Angle *= -1;
                CurvePt3D[nCard].A4B4_Angle *= -1;
            }
        }

        /// <summary>
        /// 获取Mark点拟合参数
        /// </summary>
        /// <param name="nCard">曲线创建对应的动态库</param>
        /// <param name="poleCurve">拟合后的曲线</param>
        private void GetMarkHole(int nCard, GarveNorPole poleCurve)
        {
            // The same order as for the pole applies: A4B4 runs before A3B3 because
            // GetMarkHoleA3B3 reads MarkHoleA4 and MarkHoleO4 and appends the last arc.
            GetMarkHoleA1B1(nCard, poleCurve);
            GetMarkHoleA2B2(nCard, poleCurve);
            GetMarkHoleA4B4(nCard, poleCurve);
            GetMarkHoleA3B3(nCard, poleCurve);
            // The list itself is stored, not a copy, so MarkMarkHoleCurve reads exactly the points
            // built above.
            CurvePt3D[nCard].MarkHolePointList = MarkHoleBaseCurve;
        }

        /// <summary>
        /// Mark孔拟合前点的维护(左下倒角)
        /// </summary>
        private void GetMarkHoleA1B1(int nCard, GarveNorPole poleCurve)
        {
            // A hole on the pole starts on the pole's top edge (OriginY plus PoleHeight, minus
            // when mirrored); otherwise it starts on OriginY. It then extends the opposite way
            // from the pole, because MarkHoleB2 is MarkHoleA1 minus the hole height.
            CurvePt3D[nCard].MarkHoleA1.Y = (poleCurve.MarkHoleOnPole) ? ((poleCurve.OriginY + (poleCurve.CurveMirrorY ? (-1) : (1)) * poleCurve.PoleHeight)) : ((poleCurve.OriginY));
            MarkHoleBaseCurve.Add(new Pt2d(CurvePt3D[nCard].MarkHoleA1.X, CurvePt3D[nCard].MarkHoleA1.Y));
            // The hole's first corner is rounded with MarkHoleTopChamfer, and its centre lies on
            // the side the hole extends toward.
            CurvePt3D[nCard].MarkHoleO1.Y = CurvePt3D[nCard].MarkHoleA1.Y + (poleCurve.CurveMirrorY ? (1) : (-1)) * (poleCurve.MarkHoleTopChamfer); //初始倒角圆心会随着用户起点位置进行Y向偏移
            // This sweep is 180 degrees minus MarkHoleAngle, unlike the pole's first arc, which
            // sweeps the angle itself. For example, MarkHoleAngle 60 sweeps 120 degrees.
            double Alpha = Math.PI - (Math.PI / 180) * poleCurve.MarkHoleAngle;
            // The direction starts as clockwise and is toggled once for mirroring and once for
            // left-to-right flight.
            bool bClock = true;
            if (poleCurve.CurveMirrorY)
                bClock = !bClock;
            if (!m_bFlyDirIsRightToLeft[nCard])
                bClock = !bClock;
            // With no top chamfer, MarkHoleB1 takes MarkHoleA1's height, and no arc points are
            // added after MarkHoleA1.
            if (poleCurve.MarkHoleTopChamfer == 0)
            {
                CurvePt3D[nCard].MarkHoleB1.Y = CurvePt3D[nCard].MarkHoleA1.Y;
            }
            else
            {
                CurveMath.Point centerPoint = new CurveMath.Point((float)CurvePt3D[nCard].MarkHoleO1.X, (float)CurvePt3D[nCard].MarkHoleO1.Y);
                CurveMath.Point StartPoint = new CurveMath.Point((float)CurvePt3D[nCard].MarkHoleA1.X, (float)CurvePt3D[nCard].MarkHoleA1.Y);
                CurveMath.Point EndPoint = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha, bClock);
                CurvePt3D[nCard].MarkHoleB1.X = EndPoint.x;
                CurvePt3D[nCard].MarkHoleB1.Y = EndPoint.y;
                // As for the pole, the points are taken at i+1 so that MarkHoleA1 is not repeated
                // and the last point is MarkHoleB1.
                for (int i = 0; i < poleCurve.MarkHoleChamferPoint; i++)
                {
                    CurveMath.Point pt = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha / poleCurve.MarkHoleChamferPoint * (i + 1), bClock);
                    MarkHoleBaseCurve.Add(new Pt2d(pt.x, pt.y));
                }
            }
        }

        /// <summary>
        /// Mark孔拟合前点的维护（左上倒角）
        /// </summary>
        private void GetMarkHoleA2B2(int nCard, GarveNorPole poleCurve)
        {
            // The side direction Beta takes the same two flips as the pole's left side.
            double Alpha = (Math.PI / 180) * poleCurve.MarkHoleAngle;
            double Beta = Alpha;
            if (!m_bFlyDirIsRightToLeft[nCard])
            {
                Beta = Math.PI - Beta;
            }
            if (poleCurve.CurveMirrorY)
            {
                Beta = Math.PI - Beta;
            }
            // MarkHoleB2 lies MarkHoleHeight from the hole start, away from the pole side, and its
            // chamfer centre lies MarkHoleBottomChamfer back toward the start.
            CurvePt3D[nCard].MarkHoleB2.Y = CurvePt3D[nCard].MarkHoleA1.Y - poleCurve.MarkHoleHeight*(poleCurve.CurveMirrorY?(-1):(1)); //Mark孔高度为固定值，终点会随着用户起点位置进行Y向偏移
            CurvePt3D[nCard].MarkHoleO2.Y = CurvePt3D[nCard].MarkHoleB2.Y + (poleCurve.MarkHoleBottomChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1)); //初始倒角圆心会随着用户起点位置进行Y向偏移
            // In the vertical case Alpha stays at 90 degrees, which equals 180 − 90, so the arc
            // sweep below comes out the same as in the sloped case.
            if (poleCurve.MarkHoleAngle == 90)
            {
                CurvePt3D[nCard].MarkHoleA2.X = CurvePt3D[nCard].MarkHoleB1.X;
                CurvePt3D[nCard].MarkHoleB2.X = CurvePt3D[nCard].MarkHoleA2.X + (poleCurve.MarkHoleBottomChamfer) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                CurvePt3D[nCard].MarkHoleA2.Y = CurvePt3D[nCard].MarkHoleB2.Y + (poleCurve.MarkHoleBottomChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1));
                CurvePt3D[nCard].MarkHoleO2.X = CurvePt3D[nCard].MarkHoleB2.X;
            }
            else
            {
                // Alpha becomes 180 degrees minus MarkHoleAngle. This value serves both as the
                // tangent length angle and as the arc sweep further down.
                Alpha = Math.PI - (Math.PI / 180) * poleCurve.MarkHoleAngle;
                double a = Math.Tan(Beta);
                double b = CurvePt3D[nCard].MarkHoleB1.Y - a * CurvePt3D[nCard].MarkHoleB1.X;
                Pt3d PointCross = new Pt3d(0, CurvePt3D[nCard].MarkHoleB2.Y, 0);
                PointCross.X = (PointCross.Y - b) / a;
                // The tangent length uses the same tan(angle/2) * r rule as the pole, here with
                // the hole's angle and its bottom chamfer radius.
                double R = Math.Tan(Alpha / 2) * (poleCurve.MarkHoleBottomChamfer);
                double LenOfB = Math.Sqrt((PointCross.X - CurvePt3D[nCard].MarkHoleB1.X) * (PointCross.X - CurvePt3D[nCard].MarkHoleB1.X) + (PointCross.Y - CurvePt3D[nCard].MarkHoleB1.Y) * (PointCross.Y - CurvePt3D[nCard].MarkHoleB1.Y));
                CurvePt3D[nCard].MarkHoleA2.Y = PointCross.Y - R / LenOfB * (PointCross.Y - CurvePt3D[nCard].MarkHoleB1.Y);
                CurvePt3D[nCard].MarkHoleA2.X = (CurvePt3D[nCard].MarkHoleA2.Y - b) / a;
                CurvePt3D[nCard].MarkHoleO2.X = CurvePt3D[nCard].MarkHoleA2.X + (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * Math.Sqrt((poleCurve.MarkHoleBottomChamfer) * (poleCurve.MarkHoleBottomChamfer) - (CurvePt3D[nCard].MarkHoleO2.Y - CurvePt3D[nCard].MarkHoleA2.Y) * (CurvePt3D[nCard].MarkHoleO2.Y - CurvePt3D[nCard].MarkHoleA2.Y)); //初始倒角圆心会随着用户起点位置进行Y向偏移
                CurvePt3D[nCard].MarkHoleB2.X = CurvePt3D[nCard].MarkHoleO2.X;
            }
            if (poleCurve.MarkHoleBottomChamfer == 0)
            {
                CurvePt3D[nCard].MarkHoleB2.X = CurvePt3D[nCard].MarkHoleA2.X;
                CurvePt3D[nCard].MarkHoleO2.X = CurvePt3D[nCard].MarkHoleB2.X;
            }
            else
            {
                // The direction starts as not clockwise, the opposite of the first hole arc, and
                // is toggled for left-to-right flight and for mirroring.
                bool bClock = false;
                if (!m_bFlyDirIsRightToLeft[nCard])
                    bClock = !bClock;
                if (poleCurve.CurveMirrorY)
                    bClock = !bClock;
                CurveMath.Point centerPoint = new CurveMath.Point((float)CurvePt3D[nCard].MarkHoleO2.X, (float)CurvePt3D[nCard].MarkHoleO2.Y);
                CurveMath.Point StartPoint = new CurveMath.Point((float)CurvePt3D[nCard].MarkHoleA2.X, (float)CurvePt3D[nCard].MarkHoleA2.Y);
                for (int i = 0; i < poleCurve.MarkHoleChamferPoint; i++)
                {
                    CurveMath.Point pt = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha / poleCurve.MarkHoleChamferPoint * i, bClock);
                    MarkHoleBaseCurve.Add(new Pt2d(pt.x, pt.y));
                }
            }
            // MarkHoleB2 is always appended, so the list keeps this corner even with no chamfer.
            MarkHoleBaseCurve.Add(new Pt2d(CurvePt3D[nCard].MarkHoleB2.X, CurvePt3D[nCard].MarkHoleB2.Y));
        }

        /// <summary>
        /// Mark孔拟合前点的维护（右上倒角）
        /// </summary>
        private void GetMarkHoleA3B3(int nCard, GarveNorPole poleCurve)
        {
            double Alpha = (Math.PI / 180) * poleCurve.MarkHoleAngle;
            // Here Beta is flipped when flying right to left, the opposite condition from the left
            // side, and again when mirrored.
            double Beta = Alpha;
            if (m_bFlyDirIsRightToLeft[nCard])
            {
                Beta = Math.PI - Beta;
            }
            if (poleCurve.CurveMirrorY)
            {
                Beta = Math.PI - Beta;
            }
            // MarkHoleA3 is at the same height as MarkHoleB2, so the hole's far edge is level.
            CurvePt3D[nCard].MarkHoleA3.Y = CurvePt3D[nCard].MarkHoleA1.Y - poleCurve.MarkHoleHeight*(poleCurve.CurveMirrorY?(-1):(1)); //Mark孔高度为固定值，终点会随着用户起点位置进行Y向偏移
            CurvePt3D[nCard].MarkHoleO3.Y = CurvePt3D[nCard].MarkHoleA3.Y + (poleCurve.MarkHoleBottomChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1)); //初始倒角圆心会随着用户起点位置进行Y向偏移
            if (poleCurve.MarkHoleAngle == 90)
            {
                // In the vertical case MarkHoleB3 sits straight in line with MarkHoleA4, and
                // MarkHoleA3 lies one chamfer radius back against the flight direction.
                CurvePt3D[nCard].MarkHoleB3.X = CurvePt3D[nCard].MarkHoleA4.X;
                CurvePt3D[nCard].MarkHoleA3.X = CurvePt3D[nCard].MarkHoleB3.X - (poleCurve.MarkHoleBottomChamfer) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                CurvePt3D[nCard].MarkHoleB3.Y = CurvePt3D[nCard].MarkHoleA3.Y + (poleCurve.MarkHoleBottomChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1));
                CurvePt3D[nCard].MarkHoleO3.X = CurvePt3D[nCard].MarkHoleA3.X;
            }
            else
            {
                Alpha = Math.PI - (Math.PI / 180) * poleCurve.MarkHoleAngle;
                double a = Math.Tan(Beta);
                double b = CurvePt3D[nCard].MarkHoleA4.Y - a * CurvePt3D[nCard].MarkHoleA4.X;
                Pt3d PointCross = new Pt3d(0, CurvePt3D[nCard].MarkHoleA3.Y, 0);
                PointCross.X = (PointCross.Y - b) / a;
                double R = Math.Tan(Alpha / 2) * (poleCurve.MarkHoleBottomChamfer);
                double LenOfB = Math.Sqrt((PointCross.X - CurvePt3D[nCard].MarkHoleA4.X) * (PointCross.X - CurvePt3D[nCard].MarkHoleA4.X) + (PointCross.Y - CurvePt3D[nCard].MarkHoleA4.Y) * (PointCross.Y - CurvePt3D[nCard].MarkHoleA4.Y));
                CurvePt3D[nCard].MarkHoleB3.Y = PointCross.Y - R / LenOfB * (PointCross.Y - CurvePt3D[nCard].MarkHoleA4.Y);
                CurvePt3D[nCard].MarkHoleB3.X = (CurvePt3D[nCard].MarkHoleA2.Y - b) / a;
                // MarkHoleO3.X is found back from MarkHoleB3 with the circle equation, and
                // MarkHoleA3 is placed level with that centre.
                CurvePt3D[nCard].MarkHoleO3.X = CurvePt3D[nCard].MarkHoleB3.X - (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * Math.Sqrt((poleCurve.MarkHoleBottomChamfer) * (poleCurve.MarkHoleBottomChamfer) - (CurvePt3D[nCard].MarkHoleO3.Y - CurvePt3D[nCard].MarkHoleB3.Y) * (CurvePt3D[nCard].MarkHoleO3.Y - CurvePt3D[nCard].MarkHoleB3.Y)); //初始倒角圆心会随着用户起点位置进行Y向偏移
                CurvePt3D[nCard].MarkHoleA3.X = CurvePt3D[nCard].MarkHoleO3.X;
            }
            // With no bottom chamfer, MarkHoleA3 and its centre collapse onto MarkHoleB3.
            if (poleCurve.MarkHoleBottomChamfer == 0)
            {
                CurvePt3D[nCard].MarkHoleA3.X = CurvePt3D[nCard].MarkHoleB3.X;
                CurvePt3D[nCard].MarkHoleO3.X = CurvePt3D[nCard].MarkHoleA3.X;
            }
            else
            {
                bool bClock = false;
                if (!m_bFlyDirIsRightToLeft[nCard])
                    bClock = !bClock;
                if (poleCurve.CurveMirrorY)
                    bClock = !bClock;
                // The sweep is set again to 180 degrees minus MarkHoleAngle, so the vertical
                // branch also uses the same value here.
                Alpha = Math.PI - (Math.PI / 180) * poleCurve.MarkHoleAngle;
                CurveMath.Point centerPoint = new CurveMath.Point((float)CurvePt3D[nCard].MarkHoleO3.X, (float)CurvePt3D[nCard].MarkHoleO3.Y);
                CurveMath.Point StartPoint = new CurveMath.Point((float)CurvePt3D[nCard].MarkHoleA3.X, (float)CurvePt3D[nCard].MarkHoleA3.Y);
                for (int i = 0; i < poleCurve.MarkHoleChamferPoint; i++)
                {
                    CurveMath.Point pt = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha / poleCurve.MarkHoleChamferPoint * i, bClock);
                    MarkHoleBaseCurve.Add(new Pt2d(pt.x, pt.y));
                }
            }

            // MarkHoleB3 is appended. Then the last arc, rounded with MarkHoleTopChamfer, runs
            // from MarkHoleA4 around MarkHoleO4.
            MarkHoleBaseCurve.Add(new Pt2d(CurvePt3D[nCard].MarkHoleB3.X, CurvePt3D[nCard].MarkHoleB3.Y));
            //右下倒角
            if (poleCurve.MarkHoleTopChamfer != 0)
            {
                // The last arc sweeps 180 degrees minus MarkHoleAngle, and its direction starts as
                // clockwise with the same two toggles.
                Alpha = (Math.PI / 180) * poleCurve.MarkHoleAngle;
                bool bClock = true;
                if (!m_bFlyDirIsRightToLeft[nCard])
                    bClock = !bClock;
                if (poleCurve.CurveMirrorY)
                    bClock = !bClock;
                Alpha = Math.PI - Alpha;
                CurveMath.Point centerPoint = new CurveMath.Point((float)CurvePt3D[nCard].MarkHoleO4.X, (float)CurvePt3D[nCard].MarkHoleO4.Y);
                CurveMath.Point StartPoint = new CurveMath.Point((float)CurvePt3D[nCard].MarkHoleA4.X, (float)CurvePt3D[nCard].MarkHoleA4.Y);
                for (int i = 0; i < poleCurve.MarkHoleChamferPoint; i++)
                {
                    CurveMath.Point pt = CurveMath.RotatePoint(StartPoint, StartPoint, centerPoint, Alpha / poleCurve.MarkHoleChamferPoint * i, bClock);
                    MarkHoleBaseCurve.Add(new Pt2d(pt.x, pt.y));
                }
            }
            // MarkHoleB4 closes the hole outline at MarkHoleA1's height, one MarkHoleWidth along
            // the flight direction.
            MarkHoleBaseCurve.Add(new Pt2d(CurvePt3D[nCard].MarkHoleB4.X, CurvePt3D[nCard].MarkHoleB4.Y));
        }

        /// <summary>
        /// Mark孔拟合前点的维护（右下倒角）
        /// </summary>
        private void GetMarkHoleA4B4(int nCard, GarveNorPole poleCurve)
        {
            // MarkHoleB4 lies MarkHoleWidth from MarkHoleA1 along the flight direction, at the
            // same height.
            CurvePt3D[nCard].MarkHoleB4.X = CurvePt3D[nCard].MarkHoleA1.X + poleCurve.MarkHoleWidth * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
            CurvePt3D[nCard].MarkHoleB4.Y = CurvePt3D[nCard].MarkHoleA1.Y;
            // The centre of the last hole arc lies MarkHoleTopChamfer from MarkHoleB4, on the side
            // the hole extends toward.
            CurvePt3D[nCard].MarkHoleO4.Y = CurvePt3D[nCard].MarkHoleB4.Y - (poleCurve.MarkHoleTopChamfer) * (poleCurve.CurveMirrorY ? (-1) : (1)); //初始倒角圆心会随着用户起点位置进行Y向偏移
            CurvePt3D[nCard].MarkHoleO4.X = CurvePt3D[nCard].MarkHoleB4.X;
            // MarkHoleA4 mirrors MarkHoleB1 about the hole's middle, just as A4 mirrors B1 for the
            // pole.
            CurvePt3D[nCard].MarkHoleA4.X = CurvePt3D[nCard].MarkHoleB4.X - (CurvePt3D[nCard].MarkHoleB1.X - CurvePt3D[nCard].MarkHoleA1.X);
            CurvePt3D[nCard].MarkHoleA4.Y = CurvePt3D[nCard].MarkHoleB1.Y;
        }

        /// <summary>
        /// 设置扩展圆打标参数
        /// </summary>
        /// <param name="nCard">曲线创建对应的动态库</param>
        public void SetOptimize(int nCard, MarkOptimize markOptimize)
        {
            // While the card is marking, the call returns without storing anything and without
            // reporting it. The running list keeps the parameters it started with.
            if (!LaserWorking[nCard])
            {
                CutOptimize[nCard] = markOptimize;
            }
        }

        /// <summary>
        /// 设置调制打标参数
        /// </summary>
        public void SetModulate(int nCard, Modulate modulate)
        {
            // Like SetOptimize, this is ignored while the card is marking.
            if (!LaserWorking[nCard])
            {
                CutModulate[nCard] = modulate;
            }
        }

        /// <summary>
        /// 设置能量跟随参数
        /// </summary>
        public void SetEnergyFollow(int nCard, EnergyFollow follow, System.Collections.ObjectModel.ObservableCollection<FollowParam> FollowList)
        {
            if (!LaserWorking[nCard])
            {
                // Only the flag, the time and the two per-row arrays are taken from the arguments.
                // TableSize keeps its existing value and is still passed to the kernel at marking
                // time.
                CutEnergyFollow[nCard].AdjustFlag = follow.AdjustFlag;
                CutEnergyFollow[nCard].AdjustTime = follow.AdjustTime;
                // AdjustRatio and FlyVelocity are written by index up to FollowList.Count, so both
                // arrays must hold at least that many entries.
                for (int i = 0; i < FollowList.Count; i++)
                {
                    //这里需要注意一下，NCARD = 1时，最后一个速度段是可以进行能量跟随测试的。而NCARD = 0时，为了让出X轴上的一段长度作为加速段，此时最后一个速度段无法进行能量跟随测试。
                    CutEnergyFollow[nCard].AdjustRatio[i] = FollowList[i].AdjustRatio;
                    // For example, 30 becomes 30 / 60 * 1000 = 500.
                    CutEnergyFollow[nCard].FlyVelocity[i] = FollowList[i].FlyVelocity / 60f * 1000f; //单位转换：m/min = 1000mm/60s
                }
            }
        }

        /// <summary>
        /// 根据线长分裂打线1
        /// </summary>
        private void MarkLineBySplit(int nCard, double dWaitDist, Pt3d StartPt, Pt3d EndPt, double dSplit, GarveNorPole poleCurve, MarkOptimize LaserOptimize, Modulate modulate)
        {
            // There are two modes. With CutLineByFollow the whole line is sent after a single
            // wait. Otherwise it is cut in pieces of at most dSplit, each with its own wait,
            // optional lead-in and lead-out, and an overlap.
            if (LaserOptimize.CutLineByFollow)
            {
                // The wait's third argument is false only for the first line after
                // MarkPoleCurveBySplit sets FirstLine to true. Every later line passes true.
                EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], dWaitDist, !FirstLine[nCard]);
                EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                    modulate.EnablePower, modulate.LinePowerRadio,
                    modulate.EnableSpeed, modulate.LineSpeedRadio,
                    modulate.EnableFreq, modulate.LineFreqRadio);

                // OriginX is removed before the points are sent, and it is added back only to
                // EndPt after sending.
                StartPt.X -= poleCurve.OriginX;
                EndPt.X -= poleCurve.OriginX;

                if (LaserOptimize.EnablePso)
                {
                    // The PSO distance is the wait distance plus the line's X length. For example,
                    // a wait of 20 with a line from 5 to 15 gives 30.
                    var Dist = dWaitDist + Math.Abs(EndPt.X - StartPt.X);
                    /*随行模式下不需要再重新跳到下一个偏转点，这里比较区分两种不一样的功能*/
                    m_nErr = EzdKernel.E3_MarkerLaserCtrlWithEncoderPositionToList(m_idMarkerList[nCard], Dist,
                        LaserOptimize.PsoSpotInterval, LaserOptimize.PsoPulseWidth, 1);
                }
                else
                {
                    // The start point is sent with action 1 and the end point with action 2. These
                    // are the same codes MarkPoleCurveByFollow uses for its first and last points.
                    m_nErr = EzdKernel.E3_MarkerSendPosCoorDataToList(m_idMarkerList[nCard], StartPt.X, StartPt.Y, 1);
                    m_nErr = EzdKernel.E3_MarkerSendPosCoorDataToList(m_idMarkerList[nCard], EndPt.X, EndPt.Y, 2);
                }
                /*让振镜同速打线*/
                m_nErr = EzdKernel.E3_MarkerAdjustScanner2dPosToList(m_idMarkerList[nCard], EndPt.X, EndPt.Y);
                EndPt.X += poleCurve.OriginX;
                // After this, later follow-mode lines pass true as the wait's third argument.
                FirstLine[nCard] = false;
            }
            else
            {
                // The piece count is the length divided by dSplit, rounded up unless it divides
                // exactly. For example, 25 / 10 gives 3 pieces (10, 10, 5), and 20 / 10 gives 2. A
                // zero-length line gives no pieces.
                double dDist = Math.Abs(EndPt.X - StartPt.X);
                double NCount = dDist / dSplit;
                int Count = 0;
                if (NCount % 1 == 0)
                {
                    Count = (int)NCount;
                }
                else
                {
                    Count = (int)NCount + 1;
                }
                int n = 0;
                // RealStartPt begins at StartPt and moves one dSplit along the flight direction
                // after each piece except the last.
                var RealStartPt = new Pt3d(StartPt.X, StartPt.Y, 0);
                var RealEndPt = new Pt3d(StartPt.X, StartPt.Y, 0);
                // A user stop ends the loop between pieces, so a line may be left partly queued.
                while (UserStop[nCard] == false && n < Count)
                {
                    // Piece n waits for the line's wait distance plus n times dSplit. For example,
                    // a wait of 40 with split 10 gives 40, 50 and 60.
                    EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], dWaitDist + n * dSplit, true);

                    /*这一段是为了使能了引入线或引出线，但又关闭了随行功能并使用分裂打线的情况*/
                    MarkStartLeadIn(nCard, LaserOptimize, poleCurve, modulate, RealStartPt);

                    /*这一段是实际的打线过程*/
                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], RealStartPt, false, true);
                    // The straight part of each piece uses the line modulation ratios. The lead-in
                    // before it and the lead-out after it set their own ratios.
                    EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                        modulate.EnablePower, modulate.LinePowerRadio,
                        modulate.EnableSpeed, modulate.LineSpeedRadio,
                        modulate.EnableFreq, modulate.LineFreqRadio);

                    /*这一段是为了使能了引出线，但又关闭了随行功能并使用分裂打线的情况*/
                    Pt3d MarkEndPt;

                    // The last piece ends exactly at EndPt. Earlier pieces end LineExtendX past
                    // the next piece's start, so neighbouring pieces overlap. For example, split
                    // 10 with extend 0.5 marks one piece to 10.5, and the next starts at 10.
                    if ((n + 1) == Count)
                    {
                        RealEndPt.X = EndPt.X;
                        MarkEndPt = RealEndPt;
                    }
                    else
                    {
                        RealStartPt.X = RealStartPt.X + (dSplit) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                        RealEndPt.X = RealStartPt.X;
                        MarkEndPt = RealStartPt;
                        MarkEndPt.X = MarkEndPt.X + LaserOptimize.LineExtendX * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                    }
                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], MarkEndPt, false, false);
                    // Each piece gets its own lead-out, which does nothing unless LaserLeadOut is
                    // set.
                    MarkEndLeadOut(nCard, LaserOptimize, poleCurve, modulate, MarkEndPt);
                    n = n + 1;
                }
            }
        }

        /// <summary>
        /// 画Mark孔的函数
        /// </summary>
        /// <param name="nCard">激光卡号</param>
        /// <param name="bExtendFirst">第一个点是否向外延伸一段长度</param>
        /// <param name="bExtendLast">最后一个点是否向外延伸一段长度</param>
        private void MarkMarkHoleCurve(int nCard, Modulate modulate,
            double dOffsetMarkHoleDist,
            bool bExtendFirst, bool bExtendLast,
            GarveNorPole poleCurve, MarkOptimize LaserOptimize)
        {
            // The hole ratios are set first, so every hole segment below is marked with them.
            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                modulate.EnablePower, modulate.MarkHolePowerRadio,
                modulate.EnableSpeed, modulate.MarkHoleSpeedRadio,
                modulate.EnableFreq, modulate.MarkHoleFreqRadio);
            // Hole points are shifted only in X, by dOffsetMarkHoleDist, which callers pass as the
            // absolute X where the hole starts.
            int pointLength = CurvePt3D[nCard].MarkHolePointList.Count;

            Pt3d curPointPt = new Pt3d();

            // The first point is only reached through the optional extension: the loop starts at
            // index 1, so the head goes straight to point 1, either from its current position or
            // from the point LineExtendX before point 0.
            if (bExtendFirst)
            {
                Pt3d ptFirst = new Pt3d(CurvePt3D[nCard].MarkHolePointList[0].X + dOffsetMarkHoleDist, CurvePt3D[nCard].MarkHolePointList[0].Y, 0);
                ptFirst.X -= (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * LaserOptimize.LineExtendX;
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptFirst, false, false);
            }

            for (int i = 1; i < pointLength; i++)
            {
                curPointPt = new Pt3d(CurvePt3D[nCard].MarkHolePointList[i].X + dOffsetMarkHoleDist, CurvePt3D[nCard].MarkHolePointList[i].Y, 0);
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], curPointPt, false, false);
            }

            // The extension runs LineExtendX past the last hole point along the flight direction,
            // so the cut overlaps the line that follows.
            if (bExtendLast)
            {
                Pt3d ptLast = curPointPt;
                ptLast.X += (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * LaserOptimize.LineExtendX;
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptLast, false, false);
            }
        }

        /// <summary>
        /// 单根线的引出线
        /// </summary>
        private void MarkEndLeadOut(int nCard,
            MarkOptimize LaserOptimize, GarveNorPole poleCurve, Modulate modulate,
            Pt3d ptLeadOutStartPt)
        {
            // A lead-out is drawn only when LaserLeadOut is non-zero and the line is not cut in
            // follow mode. It marks a step in Y from the given point, upward or downward when
            // mirrored, using the lead-out ratios.
            if (LaserOptimize.LaserLeadOut != 0 && !LaserOptimize.CutLineByFollow)
            {
                ptLeadOutStartPt.Y += LaserOptimize.LaserLeadOut * (poleCurve.CurveMirrorY ? (-1) : (1));
                EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                    modulate.EnablePower, modulate.LeadOutLinePowerRadio,
                    modulate.EnableSpeed, modulate.LeadOutLineSpeedRadio,
                    modulate.EnableFreq, modulate.LeadOutLineFreqRadio);
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptLeadOutStartPt, false, false);
            }
        }

        /// <summary>
        /// 单根线的引入线
        /// </summary>
        private void MarkStartLeadIn(int nCard,
            MarkOptimize LaserOptimize, GarveNorPole poleCurve, Modulate modulate,
            Pt3d ptLeadInStartPt)
        {
            // A lead-in is drawn only when LaserLeadIn is non-zero and the line is not cut in
            // follow mode. It marks to a point offset in Y from the given start, using the lead-in
            // ratios, and the caller then marks back to the start.
            if (LaserOptimize.LaserLeadIn != 0 && !LaserOptimize.CutLineByFollow)
            {
                ptLeadInStartPt.Y += LaserOptimize.LaserLeadIn * (poleCurve.CurveMirrorY ? (-1) : (1));
                EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                    modulate.EnablePower, modulate.LeadInLinePowerRadio,
                    modulate.EnableSpeed, modulate.LeadInLineSpeedRadio,
                    modulate.EnableFreq, modulate.LeadInLineFreqRadio);
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptLeadInStartPt, false, true);//重叠激光能量
            }
        }

        /// <summary>
        /// 分段打线拼曲线
        /// </summary>
        /// <param name="nCard">激光卡号</param>
        private void MarkPoleCurveBySplit(int nCard)
        {
            #region 碰撞检测

            // Each guard returns without any message, so the caller gets no sign that nothing was
            // marked.
            if (LaserWorking[nCard])
            {
                return;//此时外部又对曲线发号施令，凉凉
            }
            // Card indices at or beyond m_nCardCount are refused.
            if (nCard >= m_nCardCount && nCard > -1)
            {
                return;//所有任务都已经出动，这个时候就不好在接任务了，凉凉
            }
            if (CutCurve[nCard] == null)
            {
                return;//没有曲线参数传进来
            }
            // Split mode also needs the optimize parameters for the split length, extensions and
            // lead settings. Follow mode does not read them.
            if (CutOptimize[nCard] == null)
            {
                return;//没有曲线优化参数
            }
            #endregion

            // The busy flag stays set until the list has finished running below, so the setters
            // cannot swap parameters during a run.
            LaserWorking[nCard] = true;//申明工作状态

            /*给予待拼接的参数别名和默认值*/
            var ParamIn = CutCurve[nCard];
            var LaserOptimize = CutOptimize[nCard];
            // CutModulate and CutEnergyFollow start with a default object per card from their
            // field initialisers.
            var modulate = CutModulate[nCard];
            m_bUserStop[nCard] = false;
            // StartPt begins at the origin, and its X is moved to each unit's start in the loop.
            Pt3d StartPt = new Pt3d(ParamIn.OriginX, ParamIn.OriginY, 0);

            /*初始化库的标记列表*/
            m_nErr = EzdKernel.E3_MarkerListReady(m_idMarkerList[nCard], m_idEM, 1024);
            /*设置Pen表，这一步操作是为了确定打标列表的是哪一根标准线*/
            m_nErr = EzdKernel.E3_MarkerBasicSetPenList(m_idMarkerList[nCard], nCard);
            // Flying mode is switched on before any wait command is added to the list.
            m_nErr = EzdKernel.E3_MarkerFlyEnableToList(m_idMarkerList[nCard], true);

            /*随行打标复位，激活开关状态*/
            m_nErr = EzdKernel.E3_MarkerFlyResetDistanceToList(m_idMarkerList[nCard]);
            /*设置能量跟随参数*/
            EzdKernel.E3_MarkerSetLaserEnergyFollowPara(m_idMarkerList[nCard],
                CutEnergyFollow[nCard].AdjustFlag,
                CutEnergyFollow[nCard].AdjustTime,
                CutEnergyFollow[nCard].TableSize,
                CutEnergyFollow[nCard].FlyVelocity,
                CutEnergyFollow[nCard].AdjustRatio);

            /*如果存在起始工作中距离*/
            if (ParamIn.StartWaitDist != 0)
            {
                /*延时等待直到指定距离，开始打标*/
                EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], ParamIn.StartWaitDist, true);
                /*随行打标复位，激活开关状态*/
                EzdKernel.E3_MarkerFlyResetDistanceToList(m_idMarkerList[nCard]);
                /*振镜复位,重设随行距离*/
                EzdKernel.E3_MarkerResetDistanceToList(m_idMarkerList[nCard], true, true);
                /*重新激活随行开关*/
                m_nErr = EzdKernel.E3_MarkerFlyEnableToList(m_idMarkerList[nCard], false);
                // After the start wait, the fly switch is turned off and on again and its distance
                // reset once more, so the waits that follow are counted from this point.
                m_nErr = EzdKernel.E3_MarkerFlyEnableToList(m_idMarkerList[nCard], true);
                m_nErr = EzdKernel.E3_MarkerFlyResetDistanceToList(m_idMarkerList[nCard]);
            }

            /*激光跳转到起始点*/
            m_nErr = EzdKernel.E3_MarkerBasicJumpToPtList(m_idMarkerList[nCard], StartPt);
            /*线的最大长度*/
            double dSplitLength = LaserOptimize.SplitLength;

            /*单位拟合长度的偏移量*/
            double xOffset = 0;
            /*单位拟合曲线循环次数*/
            int uCount = ParamIn.UnitLoopCount;
            // The unit counter; u and the pole loops below repeat the same pattern that CreatLine
            // uses for the preview.
            int u = 0;
            /*第一根线*/
            FirstLine[nCard] = true;
            // This holds the wait distance for the next command. It is always measured from the
            // unit origin as an absolute value, so it stays positive in both flight directions.
            double dLineToStartDist = 0;
            double DistTemp;
            // Each loop checks m_bUserStop between steps. A stop ends the list building, but the
            // list built so far is still ended and run below.
            while (m_bUserStop[nCard] == false && u < uCount)
            {
                /*每个拟合单位曲线内重复次数*/
                int pCount = ParamIn.PoleLoopCount;
                int p = 0;
                // StartPt moves to this unit's start, matching the point CreatLine adds at each
                // unit start.
                StartPt.X = ParamIn.OriginX + xOffset;
                /*以Origin为坐标系原点，实际坐标系相对当前拟合单元在X轴的偏移距离*/

                dLineToStartDist = Math.Abs(xOffset);
                // StartLinePt is the end of the straight start line. MarkHoleStartPt and
                // MarkHoleEndPt span the hole on that line, PoleToMarkHoleDist and
                // PoleToMarkHoleDist plus MarkHoleWidth from the unit start.
                Pt3d StartLinePt = new Pt3d(ParamIn.OriginX + xOffset + ParamIn.StartLine * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1), StartPt.Y, 0);
                Pt3d MarkHoleStartPt = new Pt3d(ParamIn.OriginX + xOffset + ParamIn.PoleToMarkHoleDist * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1), StartPt.Y, 0);
                Pt3d MarkHoleEndPt = new Pt3d(ParamIn.OriginX + xOffset + (ParamIn.PoleToMarkHoleDist + ParamIn.MarkHoleWidth) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1), StartPt.Y, 0);

                // With the hole on the start line, the line is marked in three parts: start to
                // hole, the hole outline, then hole end to the end of the start line.
                if (ParamIn.MarkHoleOnFirstLine && !ParamIn.MarkHoleOnPole)
                {
                    //MarkHole是否位于第一根中顶线，如果位于，那第一根线必须根据Mark孔位置分三段打标
                    MarkLineBySplit(nCard, dLineToStartDist,
                            StartPt, MarkHoleStartPt,
                            dSplitLength, ParamIn, LaserOptimize, modulate);
                    // MarkOffset is the absolute X of the hole start, used to shift the stored
                    // hole points.
                    double MarkOffset = ParamIn.OriginX + xOffset + ParamIn.PoleToMarkHoleDist * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                    // When the gap plus the hole is longer than the split length, the hole gets
                    // its own wait at its start and extensions at both ends. Otherwise it follows
                    // the previous line directly, with only its end extended. For example, a gap
                    // of 8 and a hole of 4 with split 10 give 12 > 10, so the hole waits at 8.
                    if (ParamIn.PoleToMarkHoleDist + ParamIn.MarkHoleWidth > dSplitLength)
                    {
                        //是否可以被线长分裂完全分线，若不可以则分三段
                        dLineToStartDist += ParamIn.PoleToMarkHoleDist; //原点到起始发光端走了多长
                        EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], dLineToStartDist, true);
                        MarkMarkHoleCurve(nCard, modulate, MarkOffset, true, true, ParamIn, LaserOptimize);
                    }
                    else
                    {
                        MarkMarkHoleCurve(nCard, modulate, MarkOffset, false, true, ParamIn, LaserOptimize);
                    }
                    // The wait distance for the rest of the line restarts at the hole's end. For
                    // example, offset 0, gap 8 and hole 4 give 12.
                    dLineToStartDist = Math.Abs(xOffset) + ParamIn.PoleToMarkHoleDist + ParamIn.MarkHoleWidth; //原点到起始发光端走了多长
                    MarkLineBySplit(nCard, dLineToStartDist,
                        MarkHoleEndPt, StartLinePt,
                        dSplitLength, ParamIn, LaserOptimize, modulate);
                }
                else
                {
                    // Without a hole on the start line, the whole start line is marked from the
                    // unit start to StartLinePt.
                    MarkLineBySplit(nCard, dLineToStartDist,
                        StartPt, StartLinePt,
                        dSplitLength, ParamIn, LaserOptimize, modulate);
                }
                /*从点集的原点跳到实际下一个单位曲线的开始点*/
                xOffset += ParamIn.StartLine * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                while (m_bUserStop[nCard] == false && p < pCount)
                {
                    /*打极耳完整拟合曲线,Mark点特殊处理*/
                    int PoleMode = ParamIn.PoleMode;
                    int pm = 0;
                    while (m_bUserStop[nCard] == false && pm < PoleMode)
                    {
                        // Each pole waits until the distance travelled reaches the pole's start
                        // offset, so its outline is cut relative to the moving material.
                        dLineToStartDist = Math.Abs(xOffset);//原点到起始发光端走了多长
                        EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], dLineToStartDist, true);//简单打线1的等待距离包含了极耳到MARK点的距离
                        /*已经经历了OriginX的偏移！*/
                        Pt3d StartCurvePt2 = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].A1.X + xOffset, CurvePt3D[nCard].A1.Y, 0);
                        // A bottom chamfer is approached on a straight run from CircleLeadInExtend
                        // before A1, so the arc starts on a settled line. The order is lead-in,
                        // extension point, A1, and then the chamfer ratios.
                        if (ParamIn.BottomChamfer != 0)
                        {
                            Pt3d Temp = StartCurvePt2;
                            Temp.X -= (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * LaserOptimize.CircleLeadInExtend;
                            MarkStartLeadIn(nCard, LaserOptimize, ParamIn, modulate, Temp);
                            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                                modulate.EnablePower, modulate.LinePowerRadio,
                                modulate.EnableSpeed, modulate.LineSpeedRadio,
                                modulate.EnableFreq, modulate.LineFreqRadio);
                            EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], Temp, false, false);//圆外线
                            EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], StartCurvePt2, false, false);//标到圆上
                            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                                modulate.EnablePower, modulate.BottomChamferPowerRadio,
                                modulate.EnableSpeed, modulate.BottomChamferSpeedRadio,
                                modulate.EnableFreq, modulate.BottomChamferFreqRadio);
                            // With EnableArc, one arc command around O1 uses the signed sweep from
                            // GetAngle. Otherwise the stored arc points are marked from index 1,
                            // because index 0 is A1 and has just been reached.
                            if (LaserOptimize.EnableArc)
                            {
                                Pt3d O = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].O1.X + xOffset, CurvePt3D[nCard].O1.Y, 0);
                                /*实际情况下，圆角功能是前端控件专属功能，但为了方便解释，这里不予特殊处理*/
                                m_nErr = EzdKernel.E3_MarkerArcMarkToPtList(m_idMarkerList[nCard], O, CurvePt3D[nCard].A1B1_Angle, false, false);
                            }
                            else
                            {
                                int PtCount = CurvePt3D[nCard].A1B1ListPt.Count;
                                Pt3d Temp1 = new Pt3d();
                                for (int i = 1; i < PtCount; i++)
                                {
                                    //第一个点的偏移量已经考虑了
                                    Temp1.X = (CurvePt3D[nCard].A1B1ListPt[i].X + ParamIn.OriginX + xOffset);
                                    Temp1.Y = (CurvePt3D[nCard].A1B1ListPt[i].Y);
                                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], Temp1, false, false);
                                }
                            }
                        }
                        else
                        {
                            // With no bottom chamfer, the head marks straight to A1.
                            EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], StartCurvePt2, false, false);//沿X轴负向打到第一个拟合点处
                        }
                        /*此后就不存在起始X轴偏移问题了！*/
                        //三种情况 1、起始点为Mark点 2、终末点为Mark点 3、起始点和结束点都不是Mark点

                        //A2B2曲线
                        Pt3d PointA2 = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].A2.X + xOffset, CurvePt3D[nCard].A2.Y, 0);
                        Pt3d PointB2 = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].B2.X + xOffset, CurvePt3D[nCard].B2.Y, 0);
                        Pt3d PointO2 = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].O2.X + xOffset, CurvePt3D[nCard].O2.Y, 0);
                        // The slanted left side, from the current point to A2, uses the diagonal
                        // ratios.
                        EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                            modulate.EnablePower, modulate.DiagonalPowerRadio,
                            modulate.EnableSpeed, modulate.DiagonalSpeedRadio,
                            modulate.EnableFreq, modulate.DiagonalFreqRadio);
                        EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], PointA2, false, false);
                        // The top-left arc is marked only when TopChamfer is set. With TopChamfer
                        // 0, A2 and B2 coincide and nothing more is needed here.
                        if (ParamIn.TopChamfer != 0)
                        {
                            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                                modulate.EnablePower, modulate.TopChamferPowerRadio,
                                modulate.EnableSpeed, modulate.TopChamferSpeedRadio,
                                modulate.EnableFreq, modulate.TopChamferFreqRadio);
                            if (LaserOptimize.EnableArc)
                            {
                                // Marks the top-left chamfer as one arc around O2 with the signed
                                // sweep from GetAngle.
                                m_nErr = EzdKernel.E3_MarkerArcMarkToPtList(m_idMarkerList[nCard], PointO2, CurvePt3D[nCard].A2B2_Angle, false, false);
                            }
                            else
                            {
                                int PtCount = CurvePt3D[nCard].A2B2ListPt.Count;
                                Pt3d Temp1 = new Pt3d();
                                for (int i = 1; i < PtCount; i++)
                                {
                                    //第一个点的偏移量已经考虑了
                                    Temp1.X = (CurvePt3D[nCard].A2B2ListPt[i].X + ParamIn.OriginX + xOffset);
                                    Temp1.Y = (CurvePt3D[nCard].A2B2ListPt[i].Y);
                                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], Temp1, false, false);
                                }
                            }
                            // With SplitPole the top edge is cut later as its own line. The arc
                            // therefore ends with an optional straight run past B2 and a lead-out.
                            var Temp = PointB2;
                            if (LaserOptimize.SplitPole)
                            {
                                if (LaserOptimize.CircleLeadOutExtend != 0)
                                {
                                    Temp.X += (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * LaserOptimize.CircleLeadOutExtend;
                                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], Temp, false, false);
                                }
                                MarkEndLeadOut(nCard, LaserOptimize, ParamIn, modulate, Temp);
                            }
                        }

                        //A3B3曲线
                        Pt3d PointA3 = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].A3.X + xOffset, CurvePt3D[nCard].A3.Y, 0);
                        // DistTemp is the absolute X where a centred hole starts on the top edge:
                        // B2 plus half the spare width. For example, B2 at 100, A3 at 108 and a
                        // hole of 4, flying right to left, give 102.
                        DistTemp = PointB2.X + ((Math.Abs(PointA3.X - PointB2.X) - ParamIn.MarkHoleWidth) / 2) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);//极耳不分裂直接分三段的距离
                        if (LaserOptimize.SplitPole)
                        {
                            // This picks the same pole per unit for the hole as CreatLine does:
                            // the first pole of the first group or the last pole of the last
                            // group.
                            if (ParamIn.MarkHoleOnPole && ((ParamIn.MarkHoleOnFirstLine && p == 0 && pm == 0) || (!ParamIn.MarkHoleOnFirstLine && p == pCount - 1 && pm == PoleMode - 1)))
                            {
                                /*极耳末端与起始点的距离大于分裂长度或者极耳左右两端距离 > MARK孔宽度*/
                                MarkHoleStartPt = new Pt3d(DistTemp, PointB2.Y, 0);
                                MarkHoleEndPt = new Pt3d(DistTemp + ParamIn.MarkHoleWidth * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1), PointB2.Y, 0);
                                // Both points include OriginX plus xOffset, so the difference is
                                // B2.X minus A1.X, and the wait distance is xOffset plus that
                                // difference, taken absolute. For example, offset −50 with a
                                // difference of −2 gives 52.
                                dLineToStartDist = Math.Abs(xOffset + PointB2.X - StartCurvePt2.X);
                                // A top edge longer than the split length is cut in three
                                // separately waited parts. A shorter edge is marked as one run
                                // from B2 through the hole to A3, with no new waits.
                                if(Math.Abs(PointA3.X - PointB2.X) > dSplitLength)
                                {

                                    MarkLineBySplit(nCard, dLineToStartDist,
                                    PointB2, MarkHoleStartPt,
                                    dSplitLength, ParamIn, LaserOptimize, modulate);

                                    dLineToStartDist = Math.Abs(xOffset + MarkHoleStartPt.X - StartCurvePt2.X);
                                    EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], dLineToStartDist, true);
                                    MarkMarkHoleCurve(nCard, modulate, DistTemp, true, true, ParamIn, LaserOptimize);

                                    dLineToStartDist = Math.Abs(xOffset + MarkHoleEndPt.X - StartCurvePt2.X);
                                    MarkLineBySplit(nCard, dLineToStartDist,
                                    MarkHoleEndPt, PointA3,
                                    dSplitLength, ParamIn, LaserOptimize, modulate);
                                }
                                else
                                {
                                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], PointB2, false, false);
                                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], MarkHoleStartPt, false, false);
                                    MarkMarkHoleCurve(nCard, modulate, DistTemp, false, false, ParamIn, LaserOptimize);
                                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], PointA3, false, false);
                                }

                            }
                            else
                            {
                                // On poles without the hole, the top edge from B2 to A3 is cut as
                                // one split line, waited from the pole's offset plus the distance
                                // from A1 to B2.
                                dLineToStartDist = Math.Abs(xOffset) + Math.Abs(PointB2.X - StartCurvePt2.X);
                                MarkLineBySplit(nCard, dLineToStartDist,
                                    PointB2, PointA3,
                                    dSplitLength, ParamIn, LaserOptimize, modulate);
                            }
                        }
                        else
                        {
                            /*MARK点在极耳上，但极耳分裂后MARK点会丢失，所以这里单圈掐模拟Mark点进行实际位置验证*/
                            if (ParamIn.MarkHoleOnPole && ((ParamIn.MarkHoleOnFirstLine && p == 0 && pm == 0) || (!ParamIn.MarkHoleOnFirstLine && p == pCount - 1 && pm == PoleMode - 1)))
                            {
                                // Without SplitPole the head stays on the outline. It marks from
                                // B2 to the hole start and around the hole, and the later move to
                                // A3 finishes the top edge.
                                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], new Pt3d(DistTemp, PointB2.Y, 0), false, false);
                                MarkMarkHoleCurve(nCard, modulate, DistTemp, false, false, ParamIn, LaserOptimize);
                            }
                        }

                        //3打WaitPoint使得加工时间不至于过短
                        if (LaserOptimize.SplitPole)
                        {
                            // With SplitPole the right top chamfer gets its own wait, at A3's
                            // distance from the pole start.
                            dLineToStartDist = Math.Abs(xOffset + PointA3.X - StartCurvePt2.X);//原点到起始发光端走了多长
                            EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], dLineToStartDist, true);//简单打线1的等待距离包含了极耳到MARK点的距离
                        }

                        if (ParamIn.TopChamfer != 0)
                        {
                            // The lead-in point lies CircleLeadInExtend before A3, against the
                            // flight direction.
                            Pt3d Temp = PointA3;
                            Temp.X -= (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * LaserOptimize.CircleLeadInExtend;
                            // A lead-in is needed only when the top edge was cut apart. Otherwise
                            // the top edge is cut on to A3.
                            if (LaserOptimize.SplitPole)
                            {
                                MarkStartLeadIn(nCard, LaserOptimize, ParamIn, modulate, Temp);
                                EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                                    modulate.EnablePower, modulate.LinePowerRadio,
                                    modulate.EnableSpeed, modulate.LineSpeedRadio,
                                    modulate.EnableFreq, modulate.LineFreqRadio);
                                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], Temp, false, false);
                                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], PointA3, false, false);
                            }
                            else
                            {
                                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], PointA3, false, false);
                            }
                            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                                modulate.EnablePower, modulate.TopChamferPowerRadio,
                                modulate.EnableSpeed, modulate.TopChamferSpeedRadio,
                                modulate.EnableFreq, modulate.TopChamferFreqRadio);
                            // With EnableArc the top-right chamfer is one arc around O3. Otherwise
                            // the stored points are marked from index 1, because A3 has just been
                            // reached.
                            if (LaserOptimize.EnableArc)
                            {
                                Pt3d O = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].O3.X + xOffset, CurvePt3D[nCard].O3.Y, 0);
                                m_nErr = EzdKernel.E3_MarkerArcMarkToPtList(m_idMarkerList[nCard], O, CurvePt3D[nCard].A3B3_Angle, false, false);
                            }
                            else
                            {
                                int PtCount = CurvePt3D[nCard].A3B3ListPt.Count;
                                Pt3d Temp1 = new Pt3d();
                                for (int i = 1; i < PtCount; i++)
                                {
                                    //第一个点的偏移量已经考虑了
                                    Temp1.X = (CurvePt3D[nCard].A3B3ListPt[i].X + ParamIn.OriginX + xOffset);
                                    Temp1.Y = (CurvePt3D[nCard].A3B3ListPt[i].Y);
                                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], Temp1, false, false);
                                }
                            }
                        }
                        else
                        {
                            // With no top chamfer, A3 and B3 coincide, so the head marks straight
                            // to that corner.
                            EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], PointA3, false, false);
                        }

                        //A4B4曲线
                        Pt3d PointA4 = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].A4.X + xOffset, CurvePt3D[nCard].A4.Y, 0);
                        Pt3d PointB4 = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].B4.X + xOffset, CurvePt3D[nCard].B4.Y, 0);
                        // The slanted right side, down to A4, uses the diagonal ratios.
                        EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                            modulate.EnablePower, modulate.DiagonalPowerRadio,
                            modulate.EnableSpeed, modulate.DiagonalSpeedRadio,
                            modulate.EnableFreq, modulate.DiagonalFreqRadio);
                        EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], PointA4, false, false);
                        // The bottom-right chamfer ends with an optional straight run past B4 and
                        // a lead-out, because a line to the next pole or the group gap follows as
                        // a separate cut.
                        if (ParamIn.BottomChamfer != 0)
                        {
                            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard],
                                modulate.EnablePower, modulate.BottomChamferPowerRadio,
                                modulate.EnableSpeed, modulate.BottomChamferSpeedRadio,
                                modulate.EnableFreq, modulate.BottomChamferFreqRadio);
                            if (LaserOptimize.EnableArc)
                            {
                                Pt3d O = new Pt3d(ParamIn.OriginX + CurvePt3D[nCard].O4.X + xOffset, CurvePt3D[nCard].O4.Y, 0);
                                m_nErr = EzdKernel.E3_MarkerArcMarkToPtList(m_idMarkerList[nCard], O, CurvePt3D[nCard].A4B4_Angle, false, false);
                            }
                            else
                            {
                                int PtCount = CurvePt3D[nCard].A4B4ListPt.Count;
                                Pt3d Temp1 = new Pt3d();
                                for (int i = 1; i < PtCount; i++)
                                {
                                    //第一个点的偏移量已经考虑了
                                    Temp1.X = (CurvePt3D[nCard].A4B4ListPt[i].X + ParamIn.OriginX + xOffset);
                                    Temp1.Y = (CurvePt3D[nCard].A4B4ListPt[i].Y);
                                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], Temp1, false, false);
                                }
                            }

                            var Temp = PointB4;
                            if (LaserOptimize.CircleLeadOutExtend != 0)
                            {
                                Temp.X += (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * LaserOptimize.CircleLeadOutExtend;
                                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], Temp, false, false);
                            }

                            MarkEndLeadOut(nCard, LaserOptimize, ParamIn, modulate, Temp);
                        }
                        else
                        {
                            EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], PointA4, false, false);//沿X轴正向都到极耳末端
                        }
                        //极耳内到下一个拟合极耳起始点，第一根线走圆
                        xOffset += ParamIn.PoleWidth * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);//前一根线终点为后一根线起点
                        // Poles inside a group are joined by a split line across the in-group gap.
                        // The offset advances by the same gap afterwards, so the next pole starts
                        // where the line ends.
                        if ((pm + 1) < PoleMode)
                        {
                            dLineToStartDist = Math.Abs(xOffset);//原点到起始发光端走了多长
                            // The gap line starts at B4 and ends one gap beyond the pole end on
                            // B4's height.
                            Pt3d ptEnd = new Pt3d(ParamIn.OriginX + xOffset, PointB4.Y, 0);
                            ptEnd.X += (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * (ParamIn.PoloAndPoleBaseDist + ParamIn.PoloAndPoleVariedDist * (p + 1));
                            MarkLineBySplit(nCard, dLineToStartDist,
                                PointB4, ptEnd, dSplitLength,
                                ParamIn, LaserOptimize, modulate);
                            xOffset += (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * (ParamIn.PoloAndPoleBaseDist + ParamIn.PoloAndPoleVariedDist * (p + 1));
                        }
                        pm++;
                    }
                    // After each group, the base line runs on OriginY to the next group's start,
                    // over PoleBaseDist plus PoleVariedDist times (p + 1).
                    dLineToStartDist = Math.Abs(xOffset);//原点到起始发光端走了多长
                    Pt3d ptLineEnd = new Pt3d(ParamIn.OriginX + xOffset, ParamIn.OriginY, 0);
                    Pt3d Temp2 = new Pt3d(ParamIn.OriginX + xOffset, ParamIn.OriginY, 0);
                    Temp2.X += (ParamIn.PoleBaseDist + ParamIn.PoleVariedDist * (p + 1)) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                    // The very last base line of the run is extended by LineExtendX, so the cut
                    // overruns its end.
                    if (u == uCount - 1 && p == pCount - 1)
                    {
                        Temp2.X += (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1) * LaserOptimize.LineExtendX;
                    }
                    // After the unit's last group, a hole on neither the start line nor the pole
                    // is cut on the base line, PoleToMarkHoleDist past the last pole, in the same
                    // three parts as on the start line.
                    if (p == pCount - 1)
                    {
                        if (!ParamIn.MarkHoleOnFirstLine && !ParamIn.MarkHoleOnPole)
                        {
                            MarkHoleStartPt = new Pt3d(ptLineEnd.X + ParamIn.PoleToMarkHoleDist * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1), StartPt.Y, 0);
                            MarkHoleEndPt = new Pt3d(MarkHoleStartPt.X + ParamIn.MarkHoleWidth * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1), StartPt.Y, 0);
                            MarkLineBySplit(nCard, dLineToStartDist,
                                ptLineEnd, MarkHoleStartPt,
                                dSplitLength, ParamIn, LaserOptimize, modulate);
                            double MarkOffset = ParamIn.OriginX + xOffset + ParamIn.PoleToMarkHoleDist * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                            // The wait distance grows in steps: pole end, then plus the gap to the
                            // hole, then plus the hole width for the line after it.
                            dLineToStartDist += ParamIn.PoleToMarkHoleDist; //原点到起始发光端走了多长
                            if (ParamIn.PoleToMarkHoleDist + ParamIn.MarkHoleWidth > dSplitLength)
                            {
                                EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], dLineToStartDist, true);
                                MarkMarkHoleCurve(nCard, modulate, MarkOffset, true, true, ParamIn, LaserOptimize);
                            }
                            else
                            {
                                MarkMarkHoleCurve(nCard, modulate, MarkOffset, false, true, ParamIn, LaserOptimize);
                            }
                            dLineToStartDist += ParamIn.MarkHoleWidth; //原点到起始发光端走了多长
                            MarkLineBySplit(nCard, dLineToStartDist,
                                MarkHoleEndPt, Temp2,
                                dSplitLength, ParamIn, LaserOptimize, modulate);
                        }
                        else
                        {
                            MarkLineBySplit(nCard, dLineToStartDist,
                                ptLineEnd, Temp2,
                                dSplitLength, ParamIn, LaserOptimize, modulate);
                        }
                    }
                    else
                    {
                        // Groups other than the last simply cut the base line to the next group's
                        // start.
                        MarkLineBySplit(nCard, dLineToStartDist,
                             ptLineEnd, Temp2,
                             dSplitLength, ParamIn, LaserOptimize, modulate);
                    }
                    /*从拟合后起始点跳到下一个拟合极耳的起始点*/
                    xOffset += (ParamIn.PoleBaseDist + ParamIn.PoleVariedDist * (p + 1)) * (m_bFlyDirIsRightToLeft[nCard] ? 1 : -1);
                    // The offset advances before this by the same group gap that was just cut, so
                    // the next group's pole starts at that line's end.
                    p++;
                }

                // The next unit starts at the offset reached after the last group gap, matching
                // the preview from CreatLine.
                u++;
            }

            /*C/S代码完结，将后续所有动作记录至激光库命令列*/
            EzdKernel.E3_MarkerBasicMarkOneCurveFinishList(m_idMarkerList[nCard], 1024);
            // The list is closed only after every command has been added. The wait after it blocks
            // this thread until the card has run them.
            EzdKernel.E3_MarkerListEnd(m_idMarkerList[nCard]);
            /*阻塞线程待激光库命令列执行完成*/
            EzdKernel.E3_MarkerWaitForFinish(m_idMarkerList[nCard]);

            // The busy flag is cleared after the run finishes, and the marker is then stopped and
            // its parameters updated for this card.
            LaserWorking[nCard] = false;
            EzdKernel.E3_MarkerStop(m_idMarkerList[nCard]);
            EzdKernel.E3_MarkerUpdateParam(m_idMarkerList[nCard], false);
        }

        /// <summary>
        /// 随行模式下发拟合曲线点集打标
        /// </summary>
        private void MarkPoleCurveByFollow(int nCard)
        {
            #region 碰撞检测

            if (LaserWorking[nCard])
            {
                return;//此时外部又对曲线发号施令，凉凉
            }
            if (nCard >= m_nCardCount && nCard > -1)
            {
                return;//所有任务都已经出动，这个时候就不好在接任务了，凉凉
            }
            // Follow mode does not check CutOptimize, because it sends the points of PoleCurvePt
            // and reads no optimize settings.
            if (CutCurve[nCard] == null)
            {
                return;//没有曲线参数传进来
            }
            #endregion

            // The card is marked busy before the list is built and cleared only after it has run.
            LaserWorking[nCard] = true;//申明工作状态

            /*给予待拼接的参数别名和默认值*/
            var ParamIn = CutCurve[nCard];
            m_bUserStop[nCard] = false;
            // The head jumps to the origin before the first streamed point.
            Pt3d StartPt = new Pt3d(ParamIn.OriginX, ParamIn.OriginY, 0);

            /*初始化库的标记列表*/
            m_nErr = EzdKernel.E3_MarkerListReady(m_idMarkerList[nCard], m_idEM, 1024);
            /*设置Pen表，这一步操作是为了确定打标列表的是哪一根标准线*/
            m_nErr = EzdKernel.E3_MarkerBasicSetPenList(m_idMarkerList[nCard], nCard);
            /*跳转回起始点*/
            m_nErr = EzdKernel.E3_MarkerBasicJumpToPtList(m_idMarkerList[nCard], StartPt);
            /*设置能量跟随参数*/
            m_nErr = EzdKernel.E3_MarkerSetLaserEnergyFollowPara(m_idMarkerList[nCard],
                CutEnergyFollow[nCard].AdjustFlag,
                CutEnergyFollow[nCard].AdjustTime,
                CutEnergyFollow[nCard].TableSize,
                CutEnergyFollow[nCard].FlyVelocity,
                CutEnergyFollow[nCard].AdjustRatio);
            /*激活随行开关*/
            m_nErr = EzdKernel.E3_MarkerFlyEnableToList(m_idMarkerList[nCard], true);
            /*随行打标复位，激活开关状态*/
            m_nErr = EzdKernel.E3_MarkerFlyResetDistanceToList(m_idMarkerList[nCard]);
            // Only a non-zero start wait adds the wait and the two distance resets.
            if (ParamIn.StartWaitDist != 0)
            {
                /*延时等待直到指定距离，开始打标*/
                EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], ParamIn.StartWaitDist, true);
                /*随行打标复位，激活开关状态*/
                EzdKernel.E3_MarkerFlyResetDistanceToList(m_idMarkerList[nCard]);
                /*振镜复位,重设随行距离*/
                EzdKernel.E3_MarkerResetDistanceToList(m_idMarkerList[nCard], true, true);
            }
            // A zero-distance wait follows, whether or not the start wait was added.
            EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], 0, true);//考虑到有起始工作距离的情况
            // The first point is sent as 1, the later points as 0 and the last as 2.
            byte nAction = 1;//BYTE动作对象， 1激光打标开始或跳转。 2激光打标结束或振镜停止 0激光和振镜中间打标

            /*PoleCurvePt数组*/
            int nPointLength = PoleCurvePt[nCard].Length;
            // PoleCurvePt is filled by AddImage. Before any successful CreatCurve it is an empty
            // array, so no point is sent.
            int n = 0;
            while (m_bUserStop[nCard] == false && n < nPointLength)
            {
                m_nErr = EzdKernel.E3_MarkerSendPosCoorDataToList(m_idMarkerList[nCard], PoleCurvePt[nCard][n].X, PoleCurvePt[nCard][n].Y, nAction);
                // The first failed send shows a message and stops sending. The list is still ended
                // and run below.
                if (m_nErr != EzdKernel.E3_ERR.E3ERR_SUCCESS)
                {
                    MessageBox.Show("数据下传失败，请确认功能授权！", "数据异常", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }
                n++;
                nAction = 0;
                // Index 0 goes with action 1 and the last index with action 2, and all others with
                // 0. For example, 4 points send 1, 0, 0, 2, and 2 points send 1, 2.
                if (n == nPointLength - 1)
                {
                    nAction = 2;//最后一个点
                }
            }

            /*C/S代码完结，将后续所有动作记录至激光库命令列*/
            EzdKernel.E3_MarkerListEnd(m_idMarkerList[nCard]);
            /*阻塞线程待激光库命令列执行完成*/
            EzdKernel.E3_MarkerWaitForFinish(m_idMarkerList[nCard]);

            // Only the busy flag is cleared here. Unlike split mode, no stop or parameter update
            // call follows.
            LaserWorking[nCard] = false;
        }

        /// <summary>
        /// 工控机模块间同时工作算法（参考项目A）
        /// </summary>
        /// <param name="nMode">工作模式： 0 第一组激光打标卡系统；1、第二组激光打标卡系统； 2 双组卡同时出动。这里是解释性质，具体参数以实际为准</param>
        /// <param name="bFollow">开启随行功能</param>
        public void LaserWork(int nMode, bool bFollow = false)
        {
            // Every case starts background threads and returns at once; the marking methods block
            // on those threads. Mode 2 starts both cards in parallel, and any other mode does
            // nothing.
            switch (nMode)
            {
                case 0:
                    if (bFollow)
                    {
                        // Background threads do not keep the process running when the main thread
                        // ends.
                        Thread startt = new Thread(() => MarkPoleCurveByFollow(0)) { IsBackground = true };
                        startt.Start();
                    }
                    else
                    {
                        Thread startt = new Thread(() => MarkPoleCurveBySplit(0)) { IsBackground = true };
                        startt.Start();
                    }
                    break;
                case 1:
                    if (bFollow)
                    {
                        Thread startt = new Thread(() => MarkPoleCurveByFollow(1)) { IsBackground = true };
                        startt.Start();
                    }
                    else
                    {
                        Thread startt = new Thread(() => MarkPoleCurveBySplit(1)) { IsBackground = true };
                        startt.Start();
                    }
                    break;
                case 2:
                    if (bFollow)
                    {
                        // Both cards get their own thread, so their command lists are built and
                        // run independently.
                        Thread startt0 = new Thread(() => MarkPoleCurveByFollow(0)) { IsBackground = true };
                        startt0.Start();
                        Thread startt1 = new Thread(() => MarkPoleCurveByFollow(1)) { IsBackground = true };
                        startt1.Start();
                    }
                    else
                    {
                        Thread startt0 = new Thread(() => MarkPoleCurveBySplit(0)) { IsBackground = true };
                        startt0.Start();
                        Thread startt1 = new Thread(() => MarkPoleCurveBySplit(1)) { IsBackground = true };
                        startt1.Start();
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// 设置转移矩阵
        /// </summary>
        /// <param name="nCard">卡序号</param>
        /// <param name="dMoveY">Y向偏移量</param>
        public bool TransFormMatrix(int nCard, double dMoveY)
        {
            bool bRst = false;
            // Only the upper bound of the card index is checked.
            if (nCard < m_nCardCount)
            {
                // Only the second value is set to dMoveY, and every other argument is zero.
                m_nErr = EzdKernel.E3_MarkerSetTransformMatrix2(m_idMarkerList[nCard], 0, dMoveY, 0, 0, 0);
                // True is returned only when the kernel reports success.
                bRst = m_nErr == EzdKernel.E3_ERR.E3ERR_SUCCESS;
            }
            return bRst;
        }

        /// <summary>
        /// 自检测试看看相关参数，建议仅自检的时候使用，发货的时候务必删除
        /// </summary>
        public void TestCutLine(int nCard, bool bReset = false)
        {
            /*初始化库的标记列表*/
            m_nErr = EzdKernel.E3_MarkerListReady(m_idMarkerList[nCard], m_idEM, 1024);
            /*设置Pen表，这一步操作是为了确定打标列表的是哪一根标准线*/
            m_nErr = EzdKernel.E3_MarkerBasicSetPenList(m_idMarkerList[nCard], nCard);
            /*激活随动功能*/
            m_nErr = EzdKernel.E3_MarkerFlyEnableToList(m_idMarkerList[nCard], true);
            /*随行打标复位，激活开关状态*/
            m_nErr = EzdKernel.E3_MarkerFlyResetDistanceToList(m_idMarkerList[nCard]);
            /*激光跳到原点*/
            m_nErr = EzdKernel.E3_MarkerBasicJumpToPtList(m_idMarkerList[nCard], new Pt3d(0, 0, 0));

            Pt3d ptTemp = new Pt3d();
            // The loop runs 100 / 10 = 10 times, and each pass cuts one 10-unit line.
            int cutTotalLength = 10 * 10;//划线10次，每次10mm
            int cutSplitLength = 10; //每次线长，等于划线频率
            for (int i = 0; i < (cutTotalLength / cutSplitLength); i++)
            {
                // With bReset, every line is cut from X 0 to 10 after waiting i times 10, and the
                // distance is reset after each line.
                if (bReset)
                {
                    EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], i * (cutSplitLength), true);
                    ptTemp.X = 0;
                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, true);
                    ptTemp.X = 10;
                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, true);
                    EzdKernel.E3_MarkerResetDistanceToList(m_idMarkerList[nCard], true, true);
                }
                else
                {
                    // Without bReset, line i runs from i times 10 to (i + 1) times 10 after
                    // waiting i times 10. For example, i = 3 waits for 30 and cuts from 30 to 40.
                    EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], i * (cutSplitLength), true);
                    ptTemp.X = i * (cutSplitLength);
                    ptTemp.Y = 0;
                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, true);
                    ptTemp.X = (i + 1) * (cutSplitLength);
                    ptTemp.Y = 0;
                    EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, true);
                }
            }
            EzdKernel.E3_MarkerListEnd(m_idMarkerList[nCard]);
            /*阻塞线程待激光库命令列执行完成*/
            EzdKernel.E3_MarkerWaitForFinish(m_idMarkerList[nCard]);
        }

        /// <summary>
        /// 按拟合点集测试打一个极耳
        /// </summary>
        public void TestCutPole(int nCard)
        {
            // These values are passed as the enabled power ratio and the speed arguments of the
            // modulation call below.
            double ScanSpeed = 1; //划线速度
            double ScanFreq = 0.1; //划线频率
            /*初始化库的标记列表*/
            m_nErr = EzdKernel.E3_MarkerListReady(m_idMarkerList[nCard], m_idEM, 0);
            /*设置Pen表，这一步操作是为了确定打标列表的是哪一根标准线*/
            m_nErr = EzdKernel.E3_MarkerBasicSetPenList(m_idMarkerList[nCard], nCard);
            /*将当前位置设置为打标起始点， EzdKernel.MarkerBasicMarkToPtList函数会从当前位置打线到目标位置*/
            EzdKernel.E3_MarkerBasicJumpToPtList(m_idMarkerList[nCard], CurvePt3D[nCard].A1);
            bool bReset = false; //是否复位
            //A1B1打标
            Pt3d ptTemp = new Pt3d();
            // The bottom-left arc is marked from index 0, so A1 itself is included.
            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard], true, ScanFreq, false, ScanSpeed, false, ScanSpeed);//划线频率与速度
            int A1B1Count = CurvePt3D[nCard].A1B1ListPt.Count;
            for (int i = 0; i < A1B1Count; i++)
            {
                ptTemp.X = CurvePt3D[nCard].A1B1ListPt[i].X;
                ptTemp.Y = CurvePt3D[nCard].A1B1ListPt[i].Y;
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, false);
            }

            //A2B2打标
            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard], true, 1, false, 1, false, 1);//划线频率与速度
            // In each later part, the first segment (the straight run to A2, A3 or A4) uses ratio
            // 1, and from index 1 on the Scan values apply. bReset makes the switch happen once
            // per part.
            int A2B2Count = CurvePt3D[nCard].A2B2ListPt.Count;
            for (int i = 0; i < A2B2Count; i++)
            {
                if (i == 1 && !bReset)
                {
                    EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard], true, ScanFreq, false, ScanSpeed, false, ScanSpeed);//划线频率与速度
                    bReset = true;
                }
                ptTemp.X = CurvePt3D[nCard].A2B2ListPt[i].X;
                ptTemp.Y = CurvePt3D[nCard].A2B2ListPt[i].Y;
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, false);
            }

            //A3B3打标
            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard], true, 1, false, 1, false, 1);//划线频率与速度
            // The flag is cleared before each part, so every part switches at its own index 1.
            bReset = false;
            int A3B3count = CurvePt3D[nCard].A3B3ListPt.Count;
            for (int i = 0; i < A3B3count; i++)
            {
                if (i == 1 && !bReset)
                {
                    EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard], true, ScanFreq, false, ScanSpeed, false, ScanSpeed);//划线频率与速度
                    bReset = true;
                }
                ptTemp.X = CurvePt3D[nCard].A3B3ListPt[i].X;
                ptTemp.Y = CurvePt3D[nCard].A3B3ListPt[i].Y;
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, false);
            }

            //A4B4打标
            EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard], true, 1, false, 1, false, 1);//划线频率与速度
            bReset = false;
            int A4B4Count = CurvePt3D[nCard].A4B4ListPt.Count;
            for (int i = 0; i < A4B4Count; i++)
            {
                if (i == 1 && !bReset)
                {
                    EzdKernel.E3_MarkerBasicMarkFun1List(m_idMarkerList[nCard], true, ScanFreq, false, ScanSpeed, false, ScanSpeed);//划线频率与速度
                    bReset = true;
                }
                ptTemp.X = CurvePt3D[nCard].A4B4ListPt[i].X;
                ptTemp.Y = CurvePt3D[nCard].A4B4ListPt[i].Y;
                EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, false);
            }

            /*C/S代码完结，将后续所有动作记录至激光库命令列*/
            EzdKernel.E3_MarkerListEnd(m_idMarkerList[nCard]);
            /*阻塞线程待激光库命令列执行完成*/
            EzdKernel.E3_MarkerWaitForFinish(m_idMarkerList[nCard]);
        }

        /// <summary>
        /// 打废料定位用废线
        /// </summary>
        public void TestCut(int nCard)
        {
            // YOffset is 0 and is added to X coordinates throughout this test.
            double YOffset = 0;
            EzdKernel.E3_MarkerUpdateParam(m_idMarkerList[nCard], false);

            // The head jumps to 0 before the list is built.
            EzdKernel.E3_MarkerJumpTo(m_idMarkerList[nCard], 0 + YOffset, 0, 0, 2000);

            //初始化库的标记列表
            m_nErr = EzdKernel.E3_MarkerListReady(m_idMarkerList[nCard], m_idEM, 1024);
            m_nErr = EzdKernel.E3_MarkerFlyEnableToList(m_idMarkerList[nCard], true);//激活随动功能
            m_nErr = EzdKernel.E3_MarkerBasicSetPenList(m_idMarkerList[nCard], nCard);//设置Pen表，这一步操作是为了确定打标列表的是哪一根标准线
            EzdKernel.E3_MarkerFlyResetDistanceToList(m_idMarkerList[nCard]);//随行打标复位，激活开关状态

            Pt3d StartPt = new Pt3d(0, 0, 0);
            Pt3d ptTemp = new Pt3d();

            EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], 0, false);
            EzdKernel.E3_MarkerResetDistanceToList(m_idMarkerList[nCard], true, false);
            // The first stroke runs from 0 to −20 as position data (actions 1 and 2), and then the
            // scanner is adjusted to −20.
            m_nErr = EzdKernel.E3_MarkerSendPosCoorDataToList(m_idMarkerList[nCard], 0 + YOffset, 0, 1);
            m_nErr = EzdKernel.E3_MarkerSendPosCoorDataToList(m_idMarkerList[nCard], -20 + YOffset, 0, 2);
            m_nErr = EzdKernel.E3_MarkerAdjustScanner2dPosToList(m_idMarkerList[nCard], -20 + YOffset, 0);

            // After 20 of travel, the head marks on to −40 and then waits for 40.
            EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], 20, false);
            ptTemp.X = -40 + YOffset;
            EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, false);
            EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], 40, true);

            // The second position-data stroke runs from −40 to −60. After 60 of travel, a direct
            // mark runs to −80, so position-data strokes and direct marks alternate in 20-unit
            // steps.
            m_nErr = EzdKernel.E3_MarkerSendPosCoorDataToList(m_idMarkerList[nCard], -40 + YOffset, 0, 1);
            m_nErr = EzdKernel.E3_MarkerSendPosCoorDataToList(m_idMarkerList[nCard], -60 + YOffset, 0, 2);
            m_nErr = EzdKernel.E3_MarkerAdjustScanner2dPosToList(m_idMarkerList[nCard], -60 + YOffset, 0);

            EzdKernel.E3_MarkerFlyWaitForDistToList(m_idMarkerList[nCard], 60, false);
            ptTemp.X = -80 + YOffset;
            EzdKernel.E3_MarkerBasicMarkToPtList(m_idMarkerList[nCard], ptTemp, false, false);

            EzdKernel.E3_MarkerListEnd(m_idMarkerList[nCard]);
            EzdKernel.E3_MarkerWaitForFinish(m_idMarkerList[nCard]);
        }

        #region 属性

        /// <summary>
        /// Per-card geometry filled by CreatCurve: the four pole corners, each with a start point
        /// A, an end point B, a chamfer centre O, a signed sweep in degrees and the arc points from
        /// A to B, plus the same corner points for the mark hole and its finished point list. The
        /// marking routines add OriginX and the running offset to these points.
        /// </summary>
        public class CurvePt3d
        {
            /// <summary>
            /// 曲线点
            /// </summary>
            public Pt3d A1;

            /// <summary>
            /// End of the bottom-left arc and start of the slanted left side. With no bottom
            /// chamfer only its Y is set, at A1's height.
            /// </summary>
            public Pt3d B1;

            /// <summary>
            /// 倒角圆心
            /// </summary>
            public Pt3d O1;

            /// <summary>
            /// Signed sweep from GetAngle. A negative value selects the other rotation direction,
            /// and the value is passed unchanged to the arc command.
            /// </summary>
            public double A1B1_Angle;

            /// <summary>
            /// Starts with A1 and ends at B1. The marking loops skip index 0 because A1 is reached
            /// before them.
            /// </summary>
            public List<Pt3d> A1B1ListPt = new List<Pt3d>();

            /// <summary>
            /// 曲线点
            /// </summary>
            public Pt3d A2;

            /// <summary>
            /// End of the top-left arc, on the top edge straight above O2.
            /// </summary>
            public Pt3d B2;

            /// <summary>
            /// 倒角圆心
            /// </summary>
            public Pt3d O2;


            public double A2B2_Angle;
            /// <summary>
            /// Starts with A2 (the i = 0 arc point) and ends with B2. With TopChamfer 0 it holds B2
            /// alone.
            /// </summary>
            public List<Pt3d> A2B2ListPt = new List<Pt3d>();

            /// <summary>
            /// 曲线点
            /// </summary>
            public Pt3d A3;

            /// <summary>
            /// End of the top-right arc and start of the slanted right side.
            /// </summary>
            public Pt3d B3;

            /// <summary>
            /// 倒角圆心
            /// </summary>
            public Pt3d O3;


            public double A3B3_Angle;
            /// <summary>
            /// Starts with A3 and ends with B3. With TopChamfer 0 it holds B3 alone.
            /// </summary>
            public List<Pt3d> A3B3ListPt = new List<Pt3d>();

            /// <summary>
            /// 曲线点
            /// </summary>
            public Pt3d A4;

            /// <summary>
            /// Bottom-right corner, one PoleWidth from A1 along the flight direction.
            /// </summary>
            public Pt3d B4;

            /// <summary>
            /// 倒角圆心
            /// </summary>
            public Pt3d O4;


            public double A4B4_Angle;
            /// <summary>
            /// Starts with A4 and ends with B4. With BottomChamfer 0 it holds B4 alone.
            /// </summary>
            public List<Pt3d> A4B4ListPt = new List<Pt3d>();

            /// <summary>
            /// Mark点曲线点1
            /// </summary>
            public Pt3d MarkHoleA1;

            /// <summary>
            /// End of the hole's first arc. With no hole top chamfer only its Y is set.
            /// </summary>
            public Pt3d MarkHoleB1;

            /// <summary>
            /// 倒角圆心
            /// </summary>
            public Pt3d MarkHoleO1;

            /// <summary>
            /// Mark点曲线点2
            /// </summary>
            public Pt3d MarkHoleA2;

            /// <summary>
            /// End of the hole's second corner. Its X is compared with MarkHoleA3 to check the hole
            /// edge width.
            /// </summary>
            public Pt3d MarkHoleB2;

            /// <summary>
            /// 倒角圆心
            /// </summary>
            public Pt3d MarkHoleO2;

            /// <summary>
            /// Mark点曲线点3
            /// </summary>
            public Pt3d MarkHoleA3;

            /// <summary>
            /// End of the hole's third arc.
            /// </summary>
            public Pt3d MarkHoleB3;

            /// <summary>
            /// 倒角圆心
            /// </summary>
            public Pt3d MarkHoleO3;

            /// <summary>
            /// Mark点曲线点4
            /// </summary>
            public Pt3d MarkHoleA4;

            /// <summary>
            /// Last hole corner, MarkHoleWidth from MarkHoleA1 along the flight direction.
            /// </summary>
            public Pt3d MarkHoleB4;

            /// <summary>
            /// 倒角圆心
            /// </summary>
            public Pt3d MarkHoleO4;

            /// <summary>
            /// GetMarkHole replaces this with the MarkHoleBaseCurve list object, so the hole points
            /// are whatever that list holds.
            /// </summary>
            public List<Pt2d> MarkHolePointList = new List<Pt2d>();
        }

        /// <summary>
        /// One entry per card index 0 and 1. The entries start null and are filled by CreatCurve
        /// for a card.
        /// </summary>
        private CurvePt3d[] CurvePt3D = new CurvePt3d[2];

        /// <summary>
        /// 曲线参数
        /// </summary>
        private GarveNorPole[] CutCurve = new GarveNorPole[2];

        /// <summary>
        /// Laser优化参数
        /// </summary>
        private MarkOptimize[] CutOptimize = new MarkOptimize[2];

        /// <summary>
        /// 调制参数
        /// </summary>
        private Modulate[] CutModulate = { new Modulate(), new Modulate() };

        /// <summary>
        /// 能量跟随参数
        /// </summary>
        private EnergyFollow[] CutEnergyFollow = { new EnergyFollow(), new EnergyFollow() };

        private Pt2d[][] PolePoint = new Pt2d[0][];

        private IO[] CutIO = new IO[2];

        /// <summary>
        /// Starts with an empty array per card, so follow mode sends no points until CreatCurve has
        /// succeeded for that card.
        /// </summary>
        private Pt2d[][] PoleCurvePt = { new Pt2d[0], new Pt2d[0] };

        /// <summary>
        /// One flag per card. MarkPoleCurveBySplit sets it to true at the start of each run, and
        /// MarkLineBySplit clears it after the first follow-mode line.
        /// </summary>
        private bool[] FirstLine = { true,true };

        #endregion
    }
}
