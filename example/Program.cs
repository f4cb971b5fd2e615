/*
 * Runs one tab job on card 0 from start to finish. It fits a tab with a hole into the preview and
 * gives the card its split, modulation and energy-follow settings. It then starts the cut and
 * polls the commands the kernel records for card 0 until the cut has ended or five seconds have
 * passed. The flight direction is set before the fit because the fit reads it, and the settings
 * follow only a fit that succeeded.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using JczLaser;
using PoleCurve;

namespace Example
{
    /// <summary>
    /// 拟合一个极耳并在卡0上分段切割
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var alveNia = new AlveNia.AlveNia();
            // Right to left keeps the fitted X coordinates as they are, and left to right would
            // negate every X.
            alveNia.m_bFlyDirIsRightToLeft[0] = true;
            var pole = new GarveNorPole
            {
                StartLine = 30, PoleWidth = 20, PoleHeight = 15, PoleAngle = 90,
                TopChamfer = 2, BottomChamfer = 1, PoleChamferPoint = 4,
                UnitLoopCount = 1, PoleLoopCount = 2, PoleMode = 2, PoleBaseDist = 10, PoloAndPoleBaseDist = 5,
                MarkHoleOnFirstLine = true, PoleToMarkHoleDist = 5, MarkHoleWidth = 4, MarkHoleHeight = 3, MarkHoleAngle = 90,
                MarkHoleTopChamfer = 0.5, MarkHoleBottomChamfer = 0.5, MarkHoleChamferPoint = 2
            };
            // A refused fit reports its reason through MessageBox and leaves no preview, so the
            // job stops here.
            if (!alveNia.CreatCurve(0, pole))
            {
                return;
            }
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 10, LineExtendX = 0.2, LaserLeadIn = 0.5, LaserLeadOut = 0.5 });
            alveNia.SetModulate(0, new Modulate { EnablePower = true, LinePowerRadio = 1, TopChamferPowerRadio = 0.8, BottomChamferPowerRadio = 0.8, DiagonalPowerRadio = 0.9, MarkHolePowerRadio = 0.7 });
            var table = new ObservableCollection<FollowParam> { new FollowParam { FlyVelocity = 30, AdjustRatio = 0.6 }, new FollowParam { FlyVelocity = 60, AdjustRatio = 1 } };
            // The table's speeds are in m/min, and a row of 60 reaches the card as 1000.
            alveNia.SetEnergyFollow(0, new EnergyFollow { AdjustFlag = true, AdjustTime = 5 }, table);

            alveNia.LaserWork(0);
            bool bFinished = SpinWait.SpinUntil(() =>
            {
                // This locks the same list object the kernel locks while it records, because the
                // cut may still be appending to it.
                lock (EzdKernel.MarkerList[0])
                {
                    // Both conditions must hold. If they don't within 5000 ms, bFinished is false
                    // and the listing below shows whatever was recorded by then.
                    return !alveNia.LaserWorking[0] && EzdKernel.MarkerList[0].Any(c => c.Name == "E3_MarkerListEnd");
                }
            }, 5000);

            Console.WriteLine("Preview: " + EzdKernel.Lines.Count + " lines, " + EzdKernel.Lines[0].Points.Length + " points on pen " + EzdKernel.Lines[0].Pen);
            Console.WriteLine("UnitCurveLength: " + pole.UnitCurveLength);
            Console.WriteLine("Card 0 " + (bFinished ? "finished" : "did not finish") + ", " + EzdKernel.MarkerList[0].Count + " commands:");
            foreach (var command in EzdKernel.MarkerList[0])
            {
                Console.WriteLine("  " + command);
            }
        }
    }
}
