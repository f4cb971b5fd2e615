/*
 * These tests check AlveNia's fit, settings and cut jobs against what the kernel records for each
 * card. Most build the base tab, fit it, start LaserWork and then read either the preview in
 * EzdKernel.Lines or the card's MarkerList, comparing coordinates rounded to six places. The
 * kernel's lists and preview are static and shared, so each cut clears its card's list first.
 * Every read and clear locks the list the cut appends to, and every wait is bounded, so a stuck
 * cut fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using JczLaser;
using PoleCurve;
using Xunit;

namespace AlveNiaTests
{
    /// <summary>
    /// The jobs of AlveNia and the rules they rest on, on the card kernel stand-in. The stand-in is
    /// one device for the process, so all tests stay in this class and run one at a time.
    /// </summary>
    public class AlveNiaTests
    {
        /// <summary>
        /// A 20 x 15 tab with square sides, chamfers of 2 (top) and 1 (bottom), after a 30 mm start
        /// line; its 4 mm mark hole lies 5 mm after the last group.
        /// </summary>
        private static GarveNorPole Pole()
        {
            // Both hole flags stay false, so the hole follows the group. Tests that want it on the
            // start line or on the tab set those flags themselves.
            return new GarveNorPole
            {
                StartLine = 30, PoleWidth = 20, PoleHeight = 15, PoleAngle = 90,
                TopChamfer = 2, BottomChamfer = 1, PoleChamferPoint = 4,
                UnitLoopCount = 1, PoleLoopCount = 1, PoleMode = 1, PoleBaseDist = 10, PoloAndPoleBaseDist = 5,
                PoleToMarkHoleDist = 5, MarkHoleWidth = 4, MarkHoleHeight = 3, MarkHoleAngle = 90,
                MarkHoleTopChamfer = 0.5, MarkHoleBottomChamfer = 0.5, MarkHoleChamferPoint = 2
            };
        }

        /// <summary>
        /// Fits the tab on the card, flying right to left, with plain cut parameters.
        /// </summary>
        private static AlveNia.AlveNia Fitted(GarveNorPole pole, int nCard = 0)
        {
            var alveNia = new AlveNia.AlveNia();
            // Right to left leaves X unmirrored, which is why the expected coordinates in these
            // tests are positive.
            alveNia.m_bFlyDirIsRightToLeft[nCard] = true;
            Assert.True(alveNia.CreatCurve(nCard, pole));
            // A split length of 100 exceeds the 30 long start line, so it is cut in one piece
            // unless a test sets a shorter length.
            alveNia.SetOptimize(nCard, new MarkOptimize { SplitLength = 100 });
            // A default Modulate has every flag off and every ratio at 0. A separate test checks
            // that a split cut also runs when this call is skipped.
            alveNia.SetModulate(nCard, new Modulate());
            return alveNia;
        }

        private static void Clear(int nCard)
        {
            // The lock is the same one the kernel's Record takes, so clearing can't interleave
            // with a cut still appending.
            lock (EzdKernel.MarkerList[nCard])
            {
                EzdKernel.MarkerList[nCard].Clear();
            }
        }

        private static List<EzdKernel.Command> Commands(int nCard, string strName = null)
        {
            lock (EzdKernel.MarkerList[nCard])
            {
                // The list is copied under the lock so that assertions work on a snapshot. A null
                // name keeps every command.
                return EzdKernel.MarkerList[nCard].Where(c => strName == null || c.Name == strName).ToList();
            }
        }

        /// <summary>
        /// Waits, bounded, until the card has ended its list and is no longer working.
        /// </summary>
        private static void WaitFinished(AlveNia.AlveNia alveNia, int nCard)
        {
            // The list end alone is not enough, because the working flag may still be set. After
            // 10 seconds the assertion fails the test.
            Assert.True(SpinWait.SpinUntil(() => Commands(nCard, "E3_MarkerListEnd").Count > 0 && !alveNia.LaserWorking[nCard], 10000));
        }

        private static List<EzdKernel.Command> Cut(AlveNia.AlveNia alveNia, int nCard, bool bFollow = false)
        {
            // Without this clear, a list end left from an earlier cut could satisfy WaitFinished
            // before the new cut starts.
            Clear(nCard);
            alveNia.LaserWork(nCard, bFollow);
            WaitFinished(alveNia, nCard);
            return Commands(nCard);
        }

        private static double[] Xy(EzdKernel.Command command)
        {
            // The first two arguments of jump, mark and send commands are X and Y. Rounding
            // absorbs floating-point drift from the corner geometry so that exact comparisons
            // hold.
            return new[] { Math.Round((double)command.Args[0], 6), Math.Round((double)command.Args[1], 6) };
        }

        private static double[][] MarkedPoints(List<EzdKernel.Command> list)
        {
            // Arc commands are excluded, so with arcs enabled the chamfer points don't appear
            // here.
            return list.Where(c => c.Name == "E3_MarkerBasicMarkToPtList").Select(Xy).ToArray();
        }

        private static string StdErr(Action<StringWriter> action)
        {
            var writer = new StringWriter();
            TextWriter old = Console.Error;
            // The MessageBox used here writes its caption and text to standard error, so swapping
            // the error writer captures what a dialog would show.
            Console.SetError(writer);
            try
            {
                action(writer);
            }
            finally
            {
                // Restoring in finally keeps a failed assertion inside the action from leaving the
                // capture writer in place for later tests.
                Console.SetError(old);
            }
            return writer.ToString();
        }

        [Fact]
        public void CreatCurve_PreviewsTheRepeatedPathAndTheCross()
        {
            var pole = Pole();
            // Two units, each holding two groups of two tabs.
            pole.UnitLoopCount = 2;
            pole.PoleLoopCount = 2;
            pole.PoleMode = 2;
            Fitted(pole);

            Assert.Equal(3, EzdKernel.Lines.Count);
            Pt2d[] path = EzdKernel.Lines[0].Points;
            Assert.Equal(0, EzdKernel.Lines[0].Pen);
            // A unit: 30 start line, tabs at 30, 55 (gap 5 in a group), 85, 110 (gap 10 after a group), 10 after.
            var tops = new[] { 0, 140 }.SelectMany(u => new[] { 30, 55, 85, 110 }.SelectMany(x => new double[] { u + x + 3, u + x + 17 }));
            // The top points sit at x+3 and x+17 because each side moves in by the bottom chamfer
            // 1 plus the top chamfer 2.
            Assert.Equal(tops, path.Where(p => Math.Round(p.Y, 6) == 15).Select(p => Math.Round(p.X, 6)));
            // The hole's bottom, 5 after the last group of each unit.
            Assert.Equal(new double[] { 136, 138, 276, 278 }, path.Where(p => Math.Round(p.Y, 6) == -3).Select(p => Math.Round(p.X, 6)));
            // The path ends at 280, two units of 140, and the fit writes the same 280 back into
            // UnitCurveLength.
            Assert.Equal(280, path.Last().X, 6);
            Assert.Equal(280, pole.UnitCurveLength, 6);
            Assert.All(EzdKernel.Lines.Skip(1), l => Assert.Equal(2, l.Pen));
            // The two lines after the path form a cross on pen 2: one from (-5,0) to (5,0) and one
            // from (0,5) to (0,-5).
            Assert.Equal(new[] { -5.0, 0, 5, 0, 0, 5, 0, -5 }, EzdKernel.Lines.Skip(1).SelectMany(l => l.Points).SelectMany(p => new[] { p.X, p.Y }));
        }

        [Fact]
        public void CreatCurve_PlacesATabWithItsHoleAfterOriginX()
        {
            var pole = Pole();
            pole.OriginX = 10;
            pole.TopChamfer = 0;
            pole.BottomChamfer = 0;
            // With both hole flags set, the hole is cut into the middle of the tab's top edge
            // instead of the start line.
            pole.MarkHoleOnPole = true;
            pole.MarkHoleOnFirstLine = true;
            Fitted(pole);

            // The start line ends at 40: the tab spans 40 to 60, its 4 wide hole is centred at 50.
            Assert.Equal(new double[] { 40, 48, 52, 60 }, EzdKernel.Lines[0].Points.Where(p => Math.Round(p.Y, 6) == 15).Select(p => Math.Round(p.X, 6)));
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        [InlineData(false, true)]
        public void CreatCurve_MirrorsTheCornersForFlightDirectionAndCurveMirrorY(bool bRightToLeft, bool bMirrorY)
        {
            // A slanted tab, so the corners go through the tangent construction.
            var pole = Pole();
            pole.PoleAngle = 60;
            pole.PoleWidth = 30;
            pole.PoleHeight = 10;
            pole.MarkHoleOnFirstLine = true;
            pole.MarkHoleAngle = 70;
            Fitted(pole);
            // The points array is kept before the next AlveNia is built, because its constructor
            // creates a new entity manager and that clears Lines.
            var basePath = EzdKernel.Lines[0].Points;

            var alveNia = new AlveNia.AlveNia();
            alveNia.m_bFlyDirIsRightToLeft[0] = bRightToLeft;
            pole.CurveMirrorY = bMirrorY;
            Assert.True(alveNia.CreatCurve(0, pole));

            // Left to right negates every X and CurveMirrorY negates every Y. The point order is
            // the same in every case.
            double dSignX = bRightToLeft ? 1 : -1;
            double dSignY = bMirrorY ? -1 : 1;
            Assert.Equal(basePath.SelectMany(p => new[] { Math.Round(dSignX * p.X, 6), Math.Round(dSignY * p.Y, 6) }),
                EzdKernel.Lines[0].Points.SelectMany(p => new[] { Math.Round(p.X, 6), Math.Round(p.Y, 6) }));
        }

        [Theory]
        [InlineData(10, 1, 15, false, 30, 4, 0.5, 0.5, "极耳宽度不足以支持当前倒角半径或角度设置！")]
        [InlineData(2, 5, 10, false, 30, 4, 0.5, 0.5, "极耳高度不足以支持当前倒角半径！")]
        [InlineData(6, 3, 8, false, 30, 4, 0.5, 0.5, "极耳高度不足以支持当前倒角半径！")]
        [InlineData(2, 1, 15, true, 30, 16, 0.5, 0.5, "Mark孔宽度超出极耳容纳范围！")]
        [InlineData(2, 1, 15, false, 9, 4, 0.5, 0.5, "Mark孔位置超出起始段长度，无法容纳！")]
        [InlineData(2, 1, 15, false, 30, 4, 2.5, 0.5, "Mark孔宽度不足以支持当前Mark孔倒角半径或角度设置！")]
        [InlineData(2, 1, 15, false, 30, 8, 1.5, 0.5, "Mark孔极耳高度不足以支持当前Mark孔倒角半径！")]
        [InlineData(2, 1, 15, false, 30, 8, 1, 2.5, "Mark孔高度不足以支持当前Mark孔倒角半径！")]
        public void CreatCurve_RefusesABreachedLimitWithItsMessageAndNoPreview(double dTop, double dBottom, double dHeight, bool bHoleOnPole, double dStartLine, double dHoleWidth, double dHoleBottom, double dHoleTop, string strMessage)
        {
            // Each row breaches exactly one limit. For example, with chamfers 2 and 1 the top edge
            // is 20 minus 2 times 3, which is 14, too short for a 16 wide hole on the tab.
            var pole = Pole();
            pole.TopChamfer = dTop;
            pole.BottomChamfer = dBottom;
            pole.PoleHeight = dHeight;
            pole.MarkHoleOnPole = bHoleOnPole;
            pole.MarkHoleOnFirstLine = true;
            pole.StartLine = dStartLine;
            pole.MarkHoleWidth = dHoleWidth;
            pole.MarkHoleBottomChamfer = dHoleBottom;
            pole.MarkHoleTopChamfer = dHoleTop;
            var alveNia = new AlveNia.AlveNia();
            alveNia.m_bFlyDirIsRightToLeft[0] = true;
            bool bRst = true;

            string strErr = StdErr(w => bRst = alveNia.CreatCurve(0, pole));

            // A refused fit returns false and shows one message, captioned as a failed fit.
            Assert.False(bRst);
            Assert.Equal("曲线拟合失败！ " + strMessage + Environment.NewLine, strErr);
            // The new AlveNia's constructor emptied Lines, and a refused fit adds no preview.
            Assert.Empty(EzdKernel.Lines);
        }

        [Fact]
        public void SetOptimizeAndSetModulate_ReachTheNextCutButNotWhileTheCardWorks()
        {
            var alveNia = Fitted(Pole());
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 10 });
            alveNia.SetModulate(0, new Modulate { EnablePower = true, LinePowerRadio = 0.5 });
            // While the card reports that it is working, both calls are ignored. The cut must
            // therefore use SplitLength 10 and power 0.5, not 100 and 0.9.
            alveNia.LaserWorking[0] = true;
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 100 });
            alveNia.SetModulate(0, new Modulate { EnablePower = true, LinePowerRadio = 0.9 });
            alveNia.LaserWorking[0] = false;

            var list = Cut(alveNia, 0);

            // A split length of 10 shows up as waits at 0, 10 and 20 on the 30 long start line.
            Assert.Equal(new object[] { 0.0, 10.0, 20.0 }, list.Where(c => c.Name == "E3_MarkerFlyWaitForDistToList").Take(3).Select(c => c.Args[0]));
            var powers = list.Where(c => c.Name == "E3_MarkerBasicMarkFun1List").Select(c => (double)c.Args[1]).ToList();
            Assert.Contains(0.5, powers);
            Assert.DoesNotContain(0.9, powers);
        }

        [Fact]
        public void SetEnergyFollow_ConvertsSpeedsAndReachesTheCard()
        {
            var alveNia = Fitted(Pole());
            var table = new ObservableCollection<FollowParam> { new FollowParam { FlyVelocity = 60, AdjustRatio = 0.8 } };
            alveNia.SetEnergyFollow(0, new EnergyFollow { AdjustFlag = true, AdjustTime = 5 }, table);

            var para = Cut(alveNia, 0).Single(c => c.Name == "E3_MarkerSetLaserEnergyFollowPara");

            // The arguments are AdjustFlag, AdjustTime and the table size, which is fixed at 10 by
            // EnergyFollow.
            Assert.Equal(new object[] { true, 5.0, 10 }, para.Args.Take(3));
            // 60 m/min is converted to 1000, the same speed in mm per second, while the ratio is
            // passed unchanged.
            Assert.Equal(1000, ((double[])para.Args[3])[0], 6);
            Assert.Equal(0.8, ((double[])para.Args[4])[0]);
        }

        [Fact]
        public void LaserWork_SplitCutBuildsTheCardsList()
        {
            var pole = Pole();
            pole.MarkHoleOnFirstLine = true;
            var alveNia = Fitted(pole);
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 100, SplitPole = true, LaserLeadIn = 0.5, LaserLeadOut = 0.5 });

            var list = Cut(alveNia, 0);

            // The energy-follow parameters are among the opening commands even though
            // SetEnergyFollow was never called.
            Assert.Equal(new[] { "E3_MarkerListReady", "E3_MarkerBasicSetPenList", "E3_MarkerFlyEnableToList", "E3_MarkerFlyResetDistanceToList", "E3_MarkerSetLaserEnergyFollowPara", "E3_MarkerBasicJumpToPtList" }, list.Take(6).Select(c => c.Name));
            Assert.Equal(new[] { "E3_MarkerBasicMarkOneCurveFinishList", "E3_MarkerListEnd" }, list.Skip(list.Count - 2).Select(c => c.Name));
            var points = MarkedPoints(list);
            // Lead-in above the start, the hole's bottom at 6..8, the tab's corner B1.
            Assert.Contains(new double[] { 0, 0.5 }, points);
            Assert.Contains(new double[] { 6, -3 }, points);
            Assert.Contains(new double[] { 31, 1 }, points);
            // SplitPole cuts the top edge as a line of its own, waited for at B2 (33).
            Assert.Contains(list, c => c.Name == "E3_MarkerFlyWaitForDistToList" && (double)c.Args[0] == 33);
        }

        [Theory]
        [InlineData(25, new double[] { 0, 10, 20 }, new double[] { 10.2, 20.2, 25 })]
        [InlineData(20, new double[] { 0, 10 }, new double[] { 10.2, 20 })]
        public void LaserWork_SplitsALineIntoOverlappingPiecesEndingOnItsEnd(double dStartLine, double[] waits, double[] ends)
        {
            var pole = Pole();
            pole.StartLine = dStartLine;
            var alveNia = Fitted(pole);
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 10, LineExtendX = 0.2 });

            var list = Cut(alveNia, 0);

            // The start line's pieces: each waits, starts where the last one stopped, and marks to its end.
            var pieces = list.SkipWhile(c => c.Name != "E3_MarkerFlyWaitForDistToList").Take(waits.Length * 4).ToList();
            // Each piece takes four list commands, two of which are marks, so this checks exactly
            // the start line's pieces. With a start line of 20, the second piece ends on 20 and no
            // empty third piece follows.
            Assert.Equal(waits, pieces.Where(c => c.Name == "E3_MarkerFlyWaitForDistToList").Select(c => (double)c.Args[0]));
            var marks = MarkedPoints(pieces);
            Assert.Equal(waits.Select(x => new double[] { x, 0 }), marks.Where((p, i) => i % 2 == 0));
            Assert.Equal(ends.Select(x => new double[] { x, 0 }), marks.Where((p, i) => i % 2 == 1));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LaserWork_CutsChamfersAsArcsOrReplayedPoints(bool bEnableArc)
        {
            var alveNia = Fitted(Pole());
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 100, EnableArc = bEnableArc });

            var list = Cut(alveNia, 0);

            var arcs = list.Where(c => c.Name == "E3_MarkerArcMarkToPtList").Select(c => new[] { (double)c.Args[0], (double)c.Args[1], (double)c.Args[2] });
            // Each arc is given as centre X, centre Y and sweep. The bottom chamfers at (30,1) and
            // (50,1) turn +90, and the top ones at (33,13) and (47,13) turn -90.
            var expected = bEnableArc ? new[] { new double[] { 30, 1, 90 }, new double[] { 33, 13, -90 }, new double[] { 47, 13, -90 }, new double[] { 50, 1, 90 } } : new double[0][];
            Assert.Equal(expected, arcs);
            // Without arcs, the chamfers are sent as marked points, among them the corner (31,1).
            Assert.Equal(!bEnableArc, MarkedPoints(list).Any(p => p[0] == 31 && p[1] == 1));
            // The top edge is cut to A3 before the chamfer around O3 starts.
            Assert.Contains(new double[] { 47, 15 }, MarkedPoints(list));
        }

        [Fact]
        public void LaserWork_EverySplitCutWaitsItsFirstFollowLineWithoutTheFlag()
        {
            var alveNia = Fitted(Pole());
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 100, CutLineByFollow = true });

            foreach (int nCut in new[] { 1, 2 })
            {
                // Two cuts on the same object show that the unflagged first wait is not used up by
                // the first cut.
                var flags = Cut(alveNia, 0).Where(c => c.Name == "E3_MarkerFlyWaitForDistToList").Select(c => (bool)c.Args[1]).ToList();
                Assert.False(flags[0]);
                Assert.All(flags.Skip(1), Assert.True);
            }
        }

        [Fact]
        public void LaserWork_MarksAHoleOnOneTabOfTheGroupWithoutSplitPole()
        {
            var pole = Pole();
            pole.PoleMode = 2;
            pole.MarkHoleOnPole = true;
            pole.MarkHoleOnFirstLine = true;
            var alveNia = Fitted(pole);
            alveNia.SetModulate(0, new Modulate { EnablePower = true, MarkHolePowerRadio = 0.7 });

            var list = Cut(alveNia, 0);

            // The two tabs of the group get one hole between them, so the hole's 0.7 power setting
            // appears exactly once.
            Assert.Single(list, c => c.Name == "E3_MarkerBasicMarkFun1List" && (double)c.Args[1] == 0.7);
            // The top edge is cut to the hole's start before the hole.
            Assert.Contains(new double[] { 38, 15 }, MarkedPoints(list));
        }

        [Fact]
        public void LaserWork_SplitCutRunsWithoutSetModulate()
        {
            var alveNia = new AlveNia.AlveNia();
            alveNia.m_bFlyDirIsRightToLeft[0] = true;
            Assert.True(alveNia.CreatCurve(0, Pole()));
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 100 });

            Assert.Contains(Cut(alveNia, 0), c => c.Name == "E3_MarkerBasicMarkToPtList");
        }

        [Fact]
        public void LaserWork_WaitsForTheCentredHoleOnALongSplitTopEdge()
        {
            var pole = Pole();
            pole.MarkHoleOnPole = true;
            pole.MarkHoleOnFirstLine = true;
            var alveNia = Fitted(pole);
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 5, SplitPole = true });
            alveNia.SetModulate(0, new Modulate { EnablePower = true, MarkHolePowerRadio = 0.7 });

            var list = Cut(alveNia, 0);

            // The top edge runs 33 to 47, so the 4 wide hole starts at 38.
            int nHole = list.FindIndex(c => c.Name == "E3_MarkerBasicMarkFun1List" && (double)c.Args[1] == 0.7);
            // The last wait before the hole's power switch is the hole's own: its centre 40 minus
            // half its width 2.
            Assert.Equal(38, (double)list.Take(nHole).Last(c => c.Name == "E3_MarkerFlyWaitForDistToList").Args[0], 6);
        }

        [Theory]
        [InlineData("no fit", false)]
        [InlineData("no fit", true)]
        [InlineData("no MarkOptimize", false)]
        [InlineData("busy", false)]
        public void LaserWork_SendsNothingWithoutAFitAMarkOptimizeOrAnIdleCard(string strCase, bool bFollow)
        {
            var alveNia = new AlveNia.AlveNia();
            if (strCase != "no fit")
            {
                Assert.True(alveNia.CreatCurve(0, Pole()));
            }
            if (strCase != "no MarkOptimize")
            {
                alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 10 });
            }
            // In the busy case the card counts as already working, so LaserWork must refuse to
            // start.
            alveNia.LaserWorking[0] = strCase == "busy";
            Clear(0);

            alveNia.LaserWork(0, bFollow);
            // A cut that never starts gives no signal to wait for, so the test sleeps for a fixed
            // time before checking that nothing was recorded.
            Thread.Sleep(300);

            Assert.Empty(Commands(0));
        }

        [Fact]
        public void LaserWork_Mode2StartsBothCards()
        {
            var alveNia = Fitted(Pole(), 1);
            alveNia.m_bFlyDirIsRightToLeft[0] = true;
            Assert.True(alveNia.CreatCurve(0, Pole()));
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 100 });
            Clear(0);
            Clear(1);

            // Card number 2 starts both cards. Card 1 was fitted first and card 0 afterwards on
            // the same object.
            alveNia.LaserWork(2);
            WaitFinished(alveNia, 0);
            WaitFinished(alveNia, 1);

            // Each card's list selects the pen equal to its own index.
            Assert.Equal(0, Commands(0, "E3_MarkerBasicSetPenList").Single().Args[0]);
            Assert.Equal(1, Commands(1, "E3_MarkerBasicSetPenList").Single().Args[0]);
        }

        [Fact]
        public void UserStop_StopsARunningSplitCutBetweenPieces()
        {
            var pole = Pole();
            // A start line of a million with a split length of 1 gives about a million pieces, so
            // the stop is certain to come mid-cut.
            pole.StartLine = 1000000;
            var alveNia = Fitted(pole);
            alveNia.SetOptimize(0, new MarkOptimize { SplitLength = 1 });
            Clear(0);

            alveNia.LaserWork(0);
            // The stop flag is raised only after more than 100 commands have been recorded, so the
            // cut is surely running.
            Assert.True(SpinWait.SpinUntil(() => EzdKernel.MarkerList[0].Count > 100, 10000));
            alveNia.UserStop[0] = true;
            WaitFinished(alveNia, 0);

            var list = Commands(0);
            Assert.InRange(list.Count(c => c.Name == "E3_MarkerFlyWaitForDistToList"), 1, 999999);
            // No mark reaches the tab's top edge at y = 15, and the list is still ended properly.
            Assert.DoesNotContain(list, c => c.Name == "E3_MarkerBasicMarkToPtList" && (double)c.Args[1] == 15);
            Assert.Equal("E3_MarkerListEnd", list.Last().Name);
        }

        [Fact]
        public void LaserWork_FollowStreamsThePreviewFromStartToEnd()
        {
            var pole = Pole();
            pole.UnitLoopCount = 2;
            var alveNia = Fitted(pole);
            Pt2d[] path = EzdKernel.Lines[0].Points;

            var sent = Cut(alveNia, 0, true).Where(c => c.Name == "E3_MarkerSendPosCoorDataToList").ToList();

            // In follow mode, every preview point is sent in order with the same X and Y.
            Assert.Equal(path.Select(p => new[] { Math.Round(p.X, 6), Math.Round(p.Y, 6) }), sent.Select(Xy));
            var actions = sent.Select(c => (byte)c.Args[2]).ToList();
            // The stream's first point carries action 1, its last carries 2, and every point
            // between them carries 0.
            Assert.Equal(1, actions.First());
            Assert.All(actions.Skip(1).Take(actions.Count - 2), a => Assert.Equal(0, a));
            Assert.Equal(2, actions.Last());
        }

        /// <summary>
        /// A card that no longer answers to the id it was given.
        /// </summary>
        private class CardGone : AlveNia.AlveNia
        {
            public CardGone()
            {
                // The kernel knows only the ids 1 and 2, so every command sent for card 0 now
                // returns E3ERR_INVALID_ID.
                m_idMarkerList[0] = 0;
            }
        }

        [Fact]
        public void LaserWork_FollowEndsTheStreamOnAFailedSend()
        {
            var alveNia = new CardGone();
            alveNia.m_bFlyDirIsRightToLeft[0] = true;
            Assert.True(alveNia.CreatCurve(0, Pole()));
            const string strMessage = "数据异常 数据下传失败，请确认功能授权！";

            string strErr = StdErr(w =>
            {
                alveNia.LaserWork(0, true);
                // The wait stays inside the capture so that the message, written from the cut,
                // reaches this writer and not the real standard error.
                Assert.True(SpinWait.SpinUntil(() => w.ToString().Length > 0 && !alveNia.LaserWorking[0], 10000));
            });

            Assert.Equal(strMessage + Environment.NewLine, strErr);
        }

        [Fact]
        public void TransFormMatrix_ShiftsAKnownCardInY()
        {
            var alveNia = new AlveNia.AlveNia();

            // Only cards 0 and 1 exist, so card 2 is refused.
            Assert.True(alveNia.TransFormMatrix(1, 2.5));
            Assert.False(alveNia.TransFormMatrix(2, 2.5));

            var matrix = EzdKernel.Immediate[1].Last(c => c.Name == "E3_MarkerSetTransformMatrix2");
            // The matrix is sent as an immediate command with only a Y move of 2.5 and zeros for
            // the other values.
            Assert.Equal(new object[] { 0.0, 2.5, 0.0, 0.0, 0.0 }, matrix.Args);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TestCutLine_MarksTenStrokesEachWaitingItsDistance(bool bReset)
        {
            var alveNia = new AlveNia.AlveNia();

            alveNia.TestCutLine(0, bReset);

            var list = Commands(0);
            // The ten strokes wait at 0, 10, 20 and so on up to 90.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => (object)(i * 10.0)), list.Where(c => c.Name == "E3_MarkerFlyWaitForDistToList").Select(c => c.Args[0]));
            // With bReset, every stroke marks from 0 to 10 after a distance reset. Without it, the
            // strokes run on from one to the next.
            var strokes = Enumerable.Range(0, 10).SelectMany(i => bReset ? new double[] { 0, 10 } : new double[] { i * 10, i * 10 + 10 });
            Assert.Equal(strokes, MarkedPoints(list).Select(p => p[0]));
            Assert.Equal(bReset ? 10 : 0, list.Count(c => c.Name == "E3_MarkerResetDistanceToList"));
        }

        [Fact]
        public void TestCutPole_MarksTheFitsCornersAtTheTestSettings()
        {
            var alveNia = Fitted(Pole());

            alveNia.TestCutPole(0);

            var list = Commands(0);
            Assert.Equal(new double[] { 0, 0 }, Xy(list.Single(c => c.Name == "E3_MarkerBasicJumpToPtList")));
            // Each arc's points, with the test setting (0.1) before its second point.
            var steps = list.SkipWhile(c => c.Name != "E3_MarkerBasicMarkFun1List").Select(c => c.Name == "E3_MarkerBasicMarkFun1List" ? "f" + c.Args[1] : "p").ToList();
            string strArc = "f1 p f0.1 p p p p";
            // Every command after the first setting counts as p whatever its name, and the final
            // command is left out of the comparison.
            Assert.Equal("f0.1 p p p p p " + strArc + " " + strArc + " " + strArc, string.Join(" ", steps.Take(steps.Count - 1)));
            // The marks end at (20,0), one tab width from the jump to the origin.
            Assert.Equal(new double[] { 20, 0 }, MarkedPoints(list).Last());
        }

        [Fact]
        public void TestCut_JumpsAtOnceThenListsTheWasteLines()
        {
            var alveNia = new AlveNia.AlveNia();

            alveNia.TestCut(0);

            var jump = EzdKernel.Immediate[0].Last();
            Assert.Equal("E3_MarkerJumpTo", jump.Name);
            // The jump to the origin is sent at once, with speed 2000, not into the list.
            Assert.Equal(new object[] { 0.0, 0.0, 0.0, 2000.0 }, jump.Args);
            var list = Commands(0);
            Assert.Equal(new object[] { 0.0, 20.0, 40.0, 60.0 }, list.Where(c => c.Name == "E3_MarkerFlyWaitForDistToList").Select(c => c.Args[0]));
            // The sends step left from 0 in steps of 20, with actions alternating between 1 and 2.
            Assert.Equal(new[] { "0,0,1", "-20,0,2", "-40,0,1", "-60,0,2" }, list.Where(c => c.Name == "E3_MarkerSendPosCoorDataToList").Select(c => string.Join(",", c.Args)));
            Assert.Equal(new[] { -40.0, -80 }, MarkedPoints(list).Select(p => p[0]));
            Assert.Equal("E3_MarkerListEnd", list.Last().Name);
        }

        [Fact]
        public void RotatePoint_TurnsClockwiseByDefault()
        {
            var res = AlveNia.CurveMath.RotatePoint(new AlveNia.CurveMath.Point(1, 0), new AlveNia.CurveMath.Point(1, 0), new AlveNia.CurveMath.Point(0, 0), Math.PI / 2);

            // A quarter turn that takes (1,0) to (0,-1) is clockwise.
            Assert.Equal(0, res.x, 9);
            Assert.Equal(-1, res.y, 9);
        }
    }
}
