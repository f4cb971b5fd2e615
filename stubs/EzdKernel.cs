// Stand-in for the laser card kernel EzdKernel, a device SDK that can't be had here. It is one
// device for the whole process with two cards; it keeps what it is told where a caller can read
// it and cuts nothing.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace JczLaser
{
    /// <summary>
    /// 二维点
    /// </summary>
    public struct Pt2d
    {
        public double X;
        public double Y;

        public Pt2d(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// 三维点
    /// </summary>
    public struct Pt3d
    {
        public double X;
        public double Y;
        public double Z;

        public Pt3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// 激光卡内核的替身
    /// </summary>
    public static class EzdKernel
    {
        public enum E3_ERR
        {
            E3ERR_SUCCESS = 0,
            E3ERR_INVALID_ID = 1
        }

        /// <summary>
        /// 实体管理器中的一条线
        /// </summary>
        public class Line
        {
            public int Pen;
            public Pt2d[] Points;
        }

        /// <summary>
        /// 卡收到的一条命令及其参数
        /// </summary>
        public class Command
        {
            public string Name;
            public object[] Args;

            public override string ToString()
            {
                return Name + "(" + string.Join(", ", Args.Select(a => a is double[] d ? "[" + string.Join(" ", d) + "]" : System.Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
            }
        }

        /// <summary>
        /// 当前实体管理器的线，全部在第0层
        /// </summary>
        public static readonly List<Line> Lines = new List<Line>();

        /// <summary>
        /// 各卡自E3_MarkerListReady以来的列表命令，按卡序号
        /// </summary>
        public static readonly List<Command>[] MarkerList = { new List<Command>(), new List<Command>() };

        /// <summary>
        /// 各卡立即执行的命令，按卡序号
        /// </summary>
        public static readonly List<Command>[] Immediate = { new List<Command>(), new List<Command>() };

        private static readonly int[] s_idMarkers = { 1, 2 };
        private static readonly bool[] s_bListEnded = new bool[2];
        private static int s_idEM;

        public static E3_ERR E3_Initialize()
        {
            return E3_ERR.E3ERR_SUCCESS;
        }

        public static E3_ERR E3_CreateEntMgr(out int idEM)
        {
            Lines.Clear();
            idEM = ++s_idEM;
            return E3_ERR.E3ERR_SUCCESS;
        }

        public static E3_ERR E3_GetMarkerList(out int[] idMarkers)
        {
            idMarkers = (int[])s_idMarkers.Clone();
            return E3_ERR.E3ERR_SUCCESS;
        }

        public static E3_ERR E3_DeleteLayerEnt(int idEM, int nLayer)
        {
            if (idEM != s_idEM)
            {
                return E3_ERR.E3ERR_INVALID_ID;
            }
            if (nLayer == 0)
            {
                Lines.Clear();
            }
            return E3_ERR.E3ERR_SUCCESS;
        }

        public static E3_ERR E3_UpdateEntMgr(int idEM)
        {
            return idEM == s_idEM ? E3_ERR.E3ERR_SUCCESS : E3_ERR.E3ERR_INVALID_ID;
        }

        public static E3_ERR E3_CreateLines(int idEM, int nPen, Pt2d[] pts, int nCount, bool bOption1, bool bOption2, string strName)
        {
            if (idEM != s_idEM)
            {
                return E3_ERR.E3ERR_INVALID_ID;
            }
            Lines.Add(new Line { Pen = nPen, Points = pts.Take(nCount).ToArray() });
            return E3_ERR.E3ERR_SUCCESS;
        }

        public static E3_ERR E3_MarkerListReady(int idMarker, int idEM, int nSize)
        {
            int nCard = System.Array.IndexOf(s_idMarkers, idMarker);
            if (nCard >= 0)
            {
                lock (MarkerList[nCard])
                {
                    MarkerList[nCard].Clear();
                }
                s_bListEnded[nCard] = false;
            }
            return ToList(idMarker, "E3_MarkerListReady", idEM, nSize);
        }

        public static E3_ERR E3_MarkerListEnd(int idMarker)
        {
            E3_ERR nErr = ToList(idMarker, "E3_MarkerListEnd");
            if (nErr == E3_ERR.E3ERR_SUCCESS)
            {
                s_bListEnded[System.Array.IndexOf(s_idMarkers, idMarker)] = true;
            }
            return nErr;
        }

        public static E3_ERR E3_MarkerWaitForFinish(int idMarker)
        {
            int nCard = System.Array.IndexOf(s_idMarkers, idMarker);
            if (nCard < 0)
            {
                return E3_ERR.E3ERR_INVALID_ID;
            }
            SpinWait.SpinUntil(() => s_bListEnded[nCard]);
            return E3_ERR.E3ERR_SUCCESS;
        }

        public static E3_ERR E3_MarkerBasicSetPenList(int idMarker, int nPen)
        {
            return ToList(idMarker, "E3_MarkerBasicSetPenList", nPen);
        }

        public static E3_ERR E3_MarkerFlyEnableToList(int idMarker, bool bEnable)
        {
            return ToList(idMarker, "E3_MarkerFlyEnableToList", bEnable);
        }

        public static E3_ERR E3_MarkerFlyResetDistanceToList(int idMarker)
        {
            return ToList(idMarker, "E3_MarkerFlyResetDistanceToList");
        }

        public static E3_ERR E3_MarkerResetDistanceToList(int idMarker, bool bOption1, bool bOption2)
        {
            return ToList(idMarker, "E3_MarkerResetDistanceToList", bOption1, bOption2);
        }

        public static E3_ERR E3_MarkerFlyWaitForDistToList(int idMarker, double dDist, bool bOption)
        {
            return ToList(idMarker, "E3_MarkerFlyWaitForDistToList", dDist, bOption);
        }

        public static E3_ERR E3_MarkerSetLaserEnergyFollowPara(int idMarker, bool bAdjust, double dAdjustTime, int nTableSize, double[] flyVelocity, double[] adjustRatio)
        {
            return ToList(idMarker, "E3_MarkerSetLaserEnergyFollowPara", bAdjust, dAdjustTime, nTableSize, (double[])flyVelocity.Clone(), (double[])adjustRatio.Clone());
        }

        public static E3_ERR E3_MarkerBasicJumpToPtList(int idMarker, Pt3d pt)
        {
            return ToList(idMarker, "E3_MarkerBasicJumpToPtList", pt.X, pt.Y);
        }

        public static E3_ERR E3_MarkerBasicMarkToPtList(int idMarker, Pt3d pt, bool bOption1, bool bOption2)
        {
            return ToList(idMarker, "E3_MarkerBasicMarkToPtList", pt.X, pt.Y, bOption1, bOption2);
        }

        public static E3_ERR E3_MarkerArcMarkToPtList(int idMarker, Pt3d ptCenter, double dAngle, bool bOption1, bool bOption2)
        {
            return ToList(idMarker, "E3_MarkerArcMarkToPtList", ptCenter.X, ptCenter.Y, dAngle, bOption1, bOption2);
        }

        public static E3_ERR E3_MarkerBasicMarkFun1List(int idMarker, bool bPower, double dPowerRatio, bool bSpeed, double dSpeedRatio, bool bFreq, double dFreqRatio)
        {
            return ToList(idMarker, "E3_MarkerBasicMarkFun1List", bPower, dPowerRatio, bSpeed, dSpeedRatio, bFreq, dFreqRatio);
        }

        public static E3_ERR E3_MarkerSendPosCoorDataToList(int idMarker, double dX, double dY, byte nAction)
        {
            return ToList(idMarker, "E3_MarkerSendPosCoorDataToList", dX, dY, nAction);
        }

        public static E3_ERR E3_MarkerLaserCtrlWithEncoderPositionToList(int idMarker, double dDist, double dSpotInterval, double dPulseWidth, byte nAction)
        {
            return ToList(idMarker, "E3_MarkerLaserCtrlWithEncoderPositionToList", dDist, dSpotInterval, dPulseWidth, nAction);
        }

        public static E3_ERR E3_MarkerAdjustScanner2dPosToList(int idMarker, double dX, double dY)
        {
            return ToList(idMarker, "E3_MarkerAdjustScanner2dPosToList", dX, dY);
        }

        public static E3_ERR E3_MarkerBasicMarkOneCurveFinishList(int idMarker, int nSize)
        {
            return ToList(idMarker, "E3_MarkerBasicMarkOneCurveFinishList", nSize);
        }

        public static E3_ERR E3_MarkerJumpTo(int idMarker, double dX, double dY, double dZ, double dSpeed)
        {
            return AtOnce(idMarker, "E3_MarkerJumpTo", dX, dY, dZ, dSpeed);
        }

        public static E3_ERR E3_MarkerSetTransformMatrix2(int idMarker, double dMoveX, double dMoveY, double dValue1, double dValue2, double dValue3)
        {
            return AtOnce(idMarker, "E3_MarkerSetTransformMatrix2", dMoveX, dMoveY, dValue1, dValue2, dValue3);
        }

        public static E3_ERR E3_MarkerStop(int idMarker)
        {
            return AtOnce(idMarker, "E3_MarkerStop");
        }

        public static E3_ERR E3_MarkerUpdateParam(int idMarker, bool bOption)
        {
            return AtOnce(idMarker, "E3_MarkerUpdateParam", bOption);
        }

        /// <summary>
        /// 记入卡的列表
        /// </summary>
        private static E3_ERR ToList(int idMarker, string strName, params object[] args)
        {
            return Record(MarkerList, idMarker, strName, args);
        }

        /// <summary>
        /// 记入卡的立即命令
        /// </summary>
        private static E3_ERR AtOnce(int idMarker, string strName, params object[] args)
        {
            return Record(Immediate, idMarker, strName, args);
        }

        /// <summary>
        /// 记入该卡的命令，未知的卡返回E3ERR_INVALID_ID
        /// </summary>
        private static E3_ERR Record(List<Command>[] commands, int idMarker, string strName, object[] args)
        {
            int nCard = System.Array.IndexOf(s_idMarkers, idMarker);
            if (nCard < 0)
            {
                return E3_ERR.E3ERR_INVALID_ID;
            }
            lock (commands[nCard])
            {
                commands[nCard].Add(new Command { Name = strName, Args = args });
            }
            return E3_ERR.E3ERR_SUCCESS;
        }
    }
}
