/*
 * These are the settings objects read by the fit and the cut: tab and hole geometry, split and
 * lead settings, per-segment ratios and the energy-follow table. Only EnergyFollow has code, a
 * constructor that sizes its arrays. The fit writes UnitCurveLength back into the instance the
 * caller passed in.
 */
namespace PoleCurve
{
    /// <summary>
    /// 极耳曲线参数
    /// </summary>
    public class GarveNorPole
    {
        /// <summary>
        /// This shifts the path in X. With 10 here and a 30 start line, the first tab begins at 40.
        /// </summary>
        public double OriginX { get; set; }
        public double OriginY { get; set; }
        public double StartWaitDist { get; set; }
        public double StartLine { get; set; }
        public double PoleWidth { get; set; }
        public double PoleHeight { get; set; }
        public double PoleAngle { get; set; }
        /// <summary>
        /// Each side of a square tab moves in by the bottom chamfer plus the top chamfer. With 1
        /// and 2, a 20 wide tab at 30 has its top edge from 33 to 47.
        /// </summary>
        public double TopChamfer { get; set; }
        public double BottomChamfer { get; set; }
        public int PoleChamferPoint { get; set; }
        public bool CurveMirrorY { get; set; }
        public int UnitLoopCount { get; set; }
        public int PoleLoopCount { get; set; }
        /// <summary>
        /// With PoleMode 2 and PoleLoopCount 2, a unit holds four tabs, at 30, 55, 85 and 110 with
        /// gaps of 5 and 10. The unit ends 10 after the last tab, at 140.
        /// </summary>
        public int PoleMode { get; set; }
        public double PoleBaseDist { get; set; }
        public double PoleVariedDist { get; set; }
        public double PoloAndPoleBaseDist { get; set; }
        public double PoloAndPoleVariedDist { get; set; }
        /// <summary>
        /// With MarkHoleOnFirstLine set, this moves the hole from the start line to the middle of a
        /// tab's top edge. With MarkHoleOnFirstLine clear, the hole follows the last group of each
        /// unit.
        /// </summary>
        public bool MarkHoleOnPole { get; set; }
        public bool MarkHoleOnFirstLine { get; set; }
        /// <summary>
        /// For a 4 wide hole 5 into the start line, the fit refuses a start line of 9 and accepts
        /// one of 30.
        /// </summary>
        public double PoleToMarkHoleDist { get; set; }
        public double MarkHoleWidth { get; set; }
        public double MarkHoleHeight { get; set; }
        public double MarkHoleAngle { get; set; }
        public double MarkHoleTopChamfer { get; set; }
        public double MarkHoleBottomChamfer { get; set; }
        public int MarkHoleChamferPoint { get; set; }

        /// <summary>
        /// 单位曲线长度，由拟合写回
        /// </summary>
        public double UnitCurveLength { get; set; }
    }

    /// <summary>
    /// 打标优化参数
    /// </summary>
    public class MarkOptimize
    {
        public bool CutLineByFollow { get; set; }
        public bool EnablePso { get; set; }
        public double PsoSpotInterval { get; set; }
        public double PsoPulseWidth { get; set; }
        /// <summary>
        /// With 10 here, a 25 long line is cut as pieces waited for at 0, 10 and 20.
        /// </summary>
        public double SplitLength { get; set; }
        /// <summary>
        /// Every piece but the last runs this far past its nominal end. So 0.2 gives ends at 10.2
        /// and 20.2, and the last piece ends exactly at 25.
        /// </summary>
        public double LineExtendX { get; set; }
        public bool SplitPole { get; set; }
        public bool EnableArc { get; set; }
        /// <summary>
        /// With 0.5, the first mark starts 0.5 above the path's start.
        /// </summary>
        public double LaserLeadIn { get; set; }
        public double LaserLeadOut { get; set; }
        public double CircleLeadInExtend { get; set; }
        public double CircleLeadOutExtend { get; set; }
    }

    /// <summary>
    /// 调制参数
    /// </summary>
    public class Modulate
    {
        public bool EnablePower { get; set; }
        public bool EnableSpeed { get; set; }
        public bool EnableFreq { get; set; }
        public double LinePowerRadio { get; set; }
        public double LineSpeedRadio { get; set; }
        public double LineFreqRadio { get; set; }
        public double MarkHolePowerRadio { get; set; }
        public double MarkHoleSpeedRadio { get; set; }
        public double MarkHoleFreqRadio { get; set; }
        public double LeadInLinePowerRadio { get; set; }
        public double LeadInLineSpeedRadio { get; set; }
        public double LeadInLineFreqRadio { get; set; }
        public double LeadOutLinePowerRadio { get; set; }
        public double LeadOutLineSpeedRadio { get; set; }
        public double LeadOutLineFreqRadio { get; set; }
        public double BottomChamferPowerRadio { get; set; }
        public double BottomChamferSpeedRadio { get; set; }
        public double BottomChamferFreqRadio { get; set; }
        public double TopChamferPowerRadio { get; set; }
        public double TopChamferSpeedRadio { get; set; }
        public double TopChamferFreqRadio { get; set; }
        public double DiagonalPowerRadio { get; set; }
        public double DiagonalSpeedRadio { get; set; }
        public double DiagonalFreqRadio { get; set; }
    }

    /// <summary>
    /// 能量跟随参数，固定大小的速度与比例表
    /// </summary>
    public class EnergyFollow
    {
        public bool AdjustFlag { get; set; }
        public double AdjustTime { get; set; }
        /// <summary>
        /// The arrays are sized from TableSize only in the constructor, so a later change to it
        /// leaves them at 10 entries.
        /// </summary>
        public int TableSize { get; set; }
        public double[] FlyVelocity { get; set; }
        public double[] AdjustRatio { get; set; }

        public EnergyFollow()
        {
            TableSize = 10;
            FlyVelocity = new double[TableSize];
            AdjustRatio = new double[TableSize];
        }
    }

    /// <summary>
    /// 能量跟随表的一项，速度单位为m/min
    /// </summary>
    public class FollowParam
    {
        public double AdjustRatio { get; set; }
        /// <summary>
        /// A speed of 60 m/min reaches the card as 1000, the same speed in mm per second.
        /// </summary>
        public double FlyVelocity { get; set; }
    }

    /// <summary>
    /// IO参数
    /// </summary>
    public class IO
    {
    }
}
