/*
 * These tests check the segment-offset tool against a Host built from a JSON model. The model has
 * a duct run at 9 ft, a riser and an air terminal. The tests drive the tool's classes in order:
 * ChangeSegmentOffsetElements sorts what moves, stretches or changes collar;
 * SegmentMinMaxOffsetCalculator turns that into limits; ChangeSegmentOffsetVM checks typed offsets
 * against them; SegmentOffsetChanger moves the model inside a transaction. The model is in feet,
 * and offsets are asserted in millimetres (1 ft = 304.8 mm). The last test runs the whole command,
 * which fails when it comes to loading its window.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Features.Common;
using Welvidor.BelviLix.Features.Common.Utils;
using Welvidor.BelviLix.ViewModels;
using Xunit;

namespace BelviLix.Tests
{
    public class SegmentOffsetTests
    {
        /// <summary>Ducts 100 and 102 at 9 ft, a riser 101 up to 15 ft and an air terminal 200 with a 1 ft collar (0.5 to 2 ft).</summary>
        private const string Model = @"{
  ""activeView"": 20, ""selection"": [100],
  ""elements"": [
    { ""id"": 10, ""class"": ""Level"", ""name"": ""Level 1"", ""props"": { ""elevation"": 0.0 } },
    { ""id"": 11, ""class"": ""Level"", ""name"": ""Level 2"", ""props"": { ""elevation"": 20.0 } },
    { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""level"": 10, ""props"": { ""viewType"": ""FloorPlan"" } },
    { ""id"": 30, ""class"": ""DuctType"", ""name"": ""Rectangular"" },
    { ""id"": 100, ""class"": ""Duct"", ""type"": 30, ""level"": 10, ""curve"": [[0.0, 0.0, 9.0], [20.0, 0.0, 9.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 1.0, ""RBS_CURVE_HEIGHT_PARAM"": 1.0 } },
    { ""id"": 101, ""class"": ""Duct"", ""type"": 30, ""level"": 10, ""curve"": [[20.0, 0.0, 9.0], [20.0, 0.0, 15.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 1.0, ""RBS_CURVE_HEIGHT_PARAM"": 1.0 } },
    { ""id"": 102, ""class"": ""Duct"", ""type"": 30, ""level"": 10, ""curve"": [[0.0, 0.0, 9.0], [-10.0, 0.0, 9.0]], ""parameters"": { ""RBS_CURVE_WIDTH_PARAM"": 1.0, ""RBS_CURVE_HEIGHT_PARAM"": 1.0 } },
    { ""id"": 200, ""class"": ""FamilyInstance"", ""category"": ""OST_DuctTerminal"", ""point"": [-10.0, 0.0, 9.0],
      ""connectors"": [ { ""origin"": [-10.0, 0.0, 9.0], ""direction"": [1.0, 0.0, 0.0], ""domain"": ""DomainHvac"" } ],
      ""parameters"": { ""Collar Length"": 1.0, ""Minimum Collar Length"": 0.5, ""Maximum Collar Length"": 2.0 } }
  ] }";

        [Fact]
        public void ASegmentMovesWithItsNetworkWithinItsLimits()
        {
            Host host = new Host(Model);
            // The gatherer starts from duct 100. It puts the level run (100 and its continuation
            // 102) in the moved set, the riser 101 in the stretched set by the connector it shares
            // with 100, and terminal 200 in the set whose collar can change.
            var parts = new ChangeSegmentOffsetElements(new CRevCurveElement(host.Get<Duct>(100)));
            Assert.Equal(new long[] { 100, 102 }, parts.MovedElements.Select(e => e.Id.Value).OrderBy(i => i));
            Assert.Equal(101, parts.StretchedConnectors.Single().Owner.Id.Value);
            Assert.Equal(200, parts.CollarChangeableTerminal.Single().Id.Value);

            var calculator = new SegmentMinMaxOffsetCalculator(parts, host.Get<Level>(10));
            // Worked limits for the 1 ft high duct. The minimum is 0.5 ft × 304.8 = 152.4 and the
            // maximum is (15 − 1) ft = 4267.2. The snap values are these rounded inward to the
            // next 10 mm, giving 160 and 4260.
            Assert.True(calculator.CalculateMinMaxOffset(out double min, out double max, out double minSnap, out double maxSnap));
            // Not below the level (half the height), and the riser keeps the duct's height of length.
            Assert.Equal(new[] { 152.4, 4267.2, 160, 4260 }, new[] { min, max, minSnap, maxSnap }.Select(v => System.Math.Round(v, 1)));
            // The copies start at the plain limits, so the collar call can only narrow them in
            // place.
            double fMin = min, fMax = max, fMinSnap = minSnap, fMaxSnap = maxSnap;
            // The terminal sits at 9 ft with a 1 ft collar that may range from 0.5 to 2 ft. The
            // run can therefore drop 0.5 ft to 8.5 ft (2590.8) or rise 1 ft to 10 ft (3048.0).
            calculator.CalculateAirTerminalCollarMinAndMaxOffset(ref fMin, ref fMax, ref fMinSnap, ref fMaxSnap);
            Assert.Equal(new[] { 2590.8, 3048.0 }, new[] { fMin, fMax }.Select(v => System.Math.Round(v, 1)));

            var vm = new ChangeSegmentOffsetVM(304.8, true) { AdjustTerminalCollar = true };
            vm.SetMinMaxOffset(min, max, minSnap, maxSnap, fMin, fMax, fMinSnap, fMaxSnap);
            // 2743.2 is the current 9 ft centre, which lies inside the collar limits.
            vm.SetOffset(AlignmentTarget.Center, 2743.2);
            Assert.False(vm.OffsetError);
            // 3100 is above the collar maximum of 3048, but it is within the plain maximum once
            // the collar check is switched off.
            vm.Offset = "3100";
            Assert.True(vm.OffsetError);
            vm.AdjustTerminalCollar = false;
            Assert.False(vm.OffsetError);
            // Switching the target from Center to Bottom re-expresses the same position: 3100 −
            // 152.4 (half the duct height) = 2947.6.
            vm.AlignmentTarget = AlignmentTarget.Bottom;
            Assert.Equal("2947.6", vm.Offset);
            // As a bottom offset, 4200 puts the centre at 4352.4, above the 4267.2 maximum.
            vm.Offset = "4200";
            Assert.True(vm.OffsetError);
            // Text that is not a number also counts as an offset error.
            vm.Offset = "x";
            Assert.True(vm.OffsetError);

            using (Transaction t = new Transaction(host.Doc, "offset"))
            {
                t.Start();
                // 3352.8 mm is 11 ft, 2 ft above the run's current 9 ft.
                new SegmentOffsetChanger(parts).ChangeSegmentOffset(3352.8, host.Get<Level>(10), false, true);
                t.Commit();
            }
            // If the location were not a curve the value would be 0 and the assertion would fail.
            Assert.Equal(11.0, host.Get<Duct>(102).Location is LocationCurve c ? c.Curve.GetEndPoint(1).Z : 0, 6);
            Curve riser = ((LocationCurve)host.Get<Duct>(101).Location).Curve;
            // Only the riser's lower end follows the run; its top stays at 15 ft.
            Assert.Equal(new[] { 11.0, 15.0 }, new[] { riser.GetEndPoint(0).Z, riser.GetEndPoint(1).Z }.Select(z => System.Math.Round(z, 6)));
            // The terminal stays where it was, and its collar takes up the 2 ft rise: 1 + 2 = 3
            // ft.
            Assert.Equal(9.0, ((LocationPoint)host.Get<FamilyInstance>(200).Location).Point.Z, 6);
            Assert.Equal(3.0, host.Get<FamilyInstance>(200).LookupParameter("Collar Length").AsDouble(), 6);
        }

        [Fact]
        public void InAPlanOfALowerLevelTheLimitsAreAboveThePlansLevel()
        {
            // The network on a level at 5 ft, the plan's Level 1 at 0: the same limits as on Level 1.
            Host host = new Host(Model.Replace(@"""level"": 10, ""curve""", @"""level"": 12, ""curve""")
                .Replace(@"{ ""id"": 11,", @"{ ""id"": 12, ""class"": ""Level"", ""name"": ""Level 1.5"", ""props"": { ""elevation"": 5.0 } }, { ""id"": 11,"));
            // The calculator still gets Level 1 at 0 ft, the plan's level, not the ducts' level
            // 12.
            var calculator = new SegmentMinMaxOffsetCalculator(new ChangeSegmentOffsetElements(new CRevCurveElement(host.Get<Duct>(100))), host.Get<Level>(10));

            Assert.True(calculator.CalculateMinMaxOffset(out double min, out double max, out double minSnap, out double maxSnap));
            double fMin = min, fMax = max, fMinSnap = minSnap, fMaxSnap = maxSnap;
            calculator.CalculateAirTerminalCollarMinAndMaxOffset(ref fMin, ref fMax, ref fMinSnap, ref fMaxSnap);
            // The minimum becomes 5 ft + 0.5 ft = 5.5 ft (1676.4), snapped up to 1680. The maximum
            // and the collar limits are the same as in the first test.
            Assert.Equal(new[] { 1676.4, 4267.2, 1680, 4260, 2590.8, 3048.0 }, new[] { min, max, minSnap, maxSnap, fMin, fMax }.Select(v => System.Math.Round(v, 1)));
        }

        [Fact]
        public void AnAlignmentPickGivesThePickedSegmentsOffsetAndEscGivesNone()
        {
            // The selection is replaced by one scripted pick of duct 102.
            Host host = new Host(Model.Replace(@"""selection"": [100],", @"""picks"": [ { ""element"": 102 } ],"));
            var manager = new AlignmentOffsetManager(host.UIApp.ActiveUIDocument, host.Get<Level>(10));
            AlignmentTarget target = AlignmentTarget.Top;

            // For the Top target, the picked duct's offset is its 9 ft centre plus half its 1 ft
            // height: 9.5 ft = 2895.6.
            Assert.Equal(2895.6, manager.RequestAlignment(ref target), 6);
            Assert.True(manager.HasOffsetSelected);
            // With the scripted picks used up, the request behaves like a cancelled pick: it
            // returns 0 and clears HasOffsetSelected.
            Assert.Equal(0.0, manager.RequestAlignment(ref target));
            Assert.False(manager.HasOffsetSelected);
        }

        [Fact]
        public void TheToolNeedsItsWindowWhichMonoCantLoad()
        {
            Host host = new Host(Model);

            // The command gets as far as its WPF window. It then returns Failed, with a message
            // naming the assembly that could not load.
            Assert.Equal(Result.Failed, host.Run(new CExtChangeSegmentOffset(), out string message));
            Assert.Contains("PresentationFramework", message);
        }
    }
}
