/*
 * These tests cover the support tools: building stress-check rows and loads, parsing steel
 * sections, beam forces, keeping the last entered values, and arraying a support along its pipe.
 * Most tests load supports-model.json into a Host and call support() to point the interaction
 * singleton at that document and fetch an SHInstance. The SHInstance then goes to StressCalLogic
 * or SHInstallLogic. The constructor deletes both history config files first, so lengths and loads
 * saved by one test cannot change what another reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLixPluginsSHBusinessLogic;
using BelviLixPluginsSHCommonData;
using BelviLixPluginsSHInteraction;
using BelviLixPluginsSHStressUtil;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// Support stress check and array supports on examples/RevitHost/supports-model.json: a DN100 pipe (100, to an elbow and
    /// pipe 102) and a DN50 pipe (101) on three 1 m trapezes at y = 5, 15 and 25 ft, 201 of angle L30x3, the others of C41x41x2.5.
    /// </summary>
    public class SupportTests
    {
        /// <summary>
        /// The path is relative to the test binary's folder, five levels up.
        /// </summary>
        private static readonly string Model = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/RevitHost/supports-model.json"));

        /// <summary>
        /// One metre in Revit's internal feet: 1 / 0.3048 ≈ 3.2808 ft.
        /// </summary>
        private const double Metre = 1 / 0.3048;

        /// <summary>
        /// xUnit builds a new instance for each test, so this deletion runs before every test.
        /// </summary>
        public SupportTests()
        {
            File.Delete(StressCalLogic.SHHistoryLengthConfigFileName());
            File.Delete(StressCalLogic.SHHistoryLoadConfigFileName());
        }

        private static SHInstance support(Host host, long id)
        {
            // The singleton's interaction is replaced on every call, so lookups always go to the
            // latest host's document. The support is then found by UniqueId.
            SHInteractionManager.GetInstance().SHInteraction = new SHInteraction(host.Doc);
            return SHInteractionManager.GetInstance().SHInteraction.GetSHInstance(host.Get<Element>(id).UniqueId);
        }

        [Theory]
        [InlineData(typeof(CExtSHStressCalculate), "Presentation")]
        [InlineData(typeof(CExtArraySH), "ArraySH")]
        public void ACommandReachesItsWindow(Type command, string failure)
        {
            // WPF does not run under Mono: the stress check's rows (with their pictures) and the array panel are as far as it gets.
            Host host = new Host(Model);
            Assert.Equal(Result.Failed, host.Run((IExternalCommand)Activator.CreateInstance(command), out string message));
            Assert.Contains(failure, message);
        }

        [Fact]
        public void ASupportCarriesTheWeightOfThePipesOnItsMember()
        {
            Host host = new Host(Model);
            SHInstance sh = support(host, 202);
            // Support 202 carries both pipes. Their identifiers come from the model's uniqueIds.
            Assert.Equal(new[] { "pipe-100", "pipe-101" }, SHInteractionManager.GetInstance().SHInteraction.getMepDatasBySH(sh).Select(m => m.UniqueIdentify()));
            List<MEPGridData> loads = StressCalLogic.NewMEPGridDatas(sh);
            // Steel walls 114.3/107.1 and 60.3/54.5 mm, full of water.
            Assert.Equal(18.837, loads[0].WeightPerMetre, 3);
            Assert.Equal(6.438, loads[1].WeightPerMetre, 3);
            // Half the way back to support 201, all the way on to the pipe's end.
            Assert.Equal(new[] { 1524.0, 1371.6 }, loads[0].ValueList.Select(v => Math.Round(v, 1)));
            // The two pipes lie 304.8 mm (1 ft) apart along the member: 682.88 − 378.08.
            Assert.Equal(378.08, loads[0].Position, 2);
            Assert.Equal(682.88, loads[1].Position, 2);
        }

        [Fact]
        public void AMemberSatisfiesWhenItsStressesStayWithinTheAllowed()
        {
            Host host = new Host(Model);
            SHInstance sh = support(host, 201);
            ElementGridData row = StressCalLogic.NewElementGridData(sh);
            List<MEPGridData> loads = StressCalLogic.NewMEPGridDatas(sh);
            Assert.Equal(new[] { "L30x3", "L50x5" }, row.Specifications);
            Assert.Equal(SHCalculateSatisfy.NOT_SATISFY, StressCalLogic.Calculate(new[] { row }, loads));
            // Bending stress is the moment times 1000 over the section's W: 155520 / 681.49
            // (L30x3, as in the section test) ≈ 228.2. The shear stress of 4.57 is taken over
            // L30x3's 90 mm² shear area.
            Assert.Equal(155.52, row.Moment, 2);
            Assert.Equal(228.2, row.BendingStress, 1);
            Assert.Equal(4.57, row.ShearStress, 2);
            row.NewSpecification = "L50x5";
            Assert.Equal(SHCalculateSatisfy.SATISFY, StressCalLogic.Calculate(new[] { row }, loads));
            // The moment is unchanged; the larger L50x5 section brings the stress down to 49.3.
            Assert.Equal(49.3, row.BendingStress, 1);
            // M10 parses to no steel section, so the row cannot be checked.
            row.NewSpecification = "M10";
            Assert.Equal(SHCalculateSatisfy.UNCHECK, StressCalLogic.Calculate(new[] { row }, loads));
        }

        [Fact]
        public void ASupportsOwnLengthGoesBeforeItsTypes()
        {
            // Support 202's type is 1000 mm long, the support itself 1500 mm.
            Host host = new Host(Model.Replace(@"""uniqueId"": ""support-202"",", @"""uniqueId"": ""support-202"", ""parameters"": { ""Length"": 4.92126 },"));
            SHInstance sh = support(host, 202);

            // 4.92126 ft is 1500 mm, and the support's own parameter wins over its type's 1000 mm.
            Assert.Equal(1500.0, StressCalLogic.NewElementGridData(sh).Length, 1);
            // The first pipe moves by 250 mm, half of the extra 500 mm: 378.08 + 250 = 628.08.
            Assert.Equal(628.08, StressCalLogic.NewMEPGridDatas(sh)[0].Position, 2);
        }

        [Theory]
        [InlineData("C41x41x2.5", 4184.98, 90.0)]
        [InlineData("I100x68x4.5x7.6", 48796.15, 381.6)]
        [InlineData("L30x3", 681.49, 90.0)]
        [InlineData("L50x30x5", 2908.65, 250.0)]
        public void ASectionIsReadFromItsSpecification(string specification, double w, double shearArea)
        {
            // The shear area follows the web. For I100x68x4.5x7.6 it is (100 − 2 × 7.6) × 4.5 =
            // 381.6, for C41x41x2.5 it is (41 − 2 × 2.5) × 2.5 = 90, and for L30x3 it is 30 × 3 =
            // 90.
            SHSteelSection section = SHSteelSection.Parse(specification);
            Assert.Equal(w, section.W, 2);
            Assert.Equal(shearArea, section.ShearArea, 2);
        }

        [Theory]
        [InlineData("M10")]
        [InlineData("None")]
        [InlineData("C41x41x2.5x2")]
        public void ASpecificationOfNoSectionGivesNone(string specification)
        {
            // A non-steel name, "None", and a C section with an extra field all parse to null.
            Assert.Null(SHSteelSection.Parse(specification));
        }

        [Fact]
        public void AHangersMemberLiesOnItsEndsAWallsIsHeldAtItsStart()
        {
            // Each pair is a position and a force on a 1000-long member.
            List<KeyValuePair<double, double>> loads = new List<KeyValuePair<double, double>> { new KeyValuePair<double, double>(250, 400), new KeyValuePair<double, double>(750, 200) };
            // Supported at both ends, the left reaction is (400 × 750 + 200 × 250) / 1000 = 350.
            // The largest moment is under the first load: 350 × 250.
            StressCalLogic.BeamForces(loads, 1000, false, out double moment, out double shear);
            Assert.Equal(350 * 250, moment, 6);
            Assert.Equal(350, shear, 6);
            // Held only at its start, the member takes the sum of force × position as its moment,
            // and the sum of the forces (600) as its shear.
            StressCalLogic.BeamForces(loads, 1000, true, out moment, out shear);
            Assert.Equal(400 * 250 + 200 * 750, moment, 6);
            Assert.Equal(600, shear, 6);
        }

        [Fact]
        public void TheLengthsAndLoadsLastGivenAreKept()
        {
            Host host = new Host(Model);
            SHInstance sh = support(host, 200);
            List<MEPGridData> loads = StressCalLogic.NewMEPGridDatas(sh);
            // The carried length set here replaces the computed list when the history is read
            // back.
            loads[0].CarriedLength = 2000;
            loads[1].UserDefineValue = 10;
            loads[1].Material = "Copper";
            StressCalLogic.SaveHistory(new List<SHInstance> { sh }, loads);
            List<MEPGridData> again = StressCalLogic.NewMEPGridDatas(sh);
            Assert.Equal(new[] { 2000.0 }, again[0].ValueList);
            // A user-defined value is read back as the pipe's weight per metre.
            Assert.Equal(10, again[1].WeightPerMetre);
            Assert.Equal("Copper", again[1].Material);
        }

        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 3)]
        public void CopiesGoAlongThePipeToItsEndOrOnAcrossTheFitting(bool acrossFittings, int placed)
        {
            Host host = new Host(Model);
            // Three copies at one-metre spacing. Without crossing fittings, only the first fits
            // before pipe 100 ends 4.5 ft past the support.
            List<ElementId> copies = SHInstallLogic.ArraySH(support(host, 202), 3, Metre, acrossFittings);
            Assert.Equal(placed, copies.Count);
            XYZ first = ((LocationPoint)host.Doc.GetElement(copies[0]).Location).Point;
            // The first copy is one metre on from support 202 at y = 25 ft.
            Assert.True(first.IsAlmostEqualTo(new XYZ(0.4, 25 + Metre, 9.0)));
            if (acrossFittings)
            {
                // 1.22 ft to the elbow, then 2.06 ft along pipe 102, turned with it; each copy carries pipe 102.
                XYZ second = ((LocationPoint)host.Doc.GetElement(copies[1]).Location).Point;
                Assert.True(second.IsAlmostEqualTo(new XYZ(0.5 + 2 * Metre - 4.5, 29.6, 9.0)));
                // Every copy after the elbow is related to pipe 102, not to the pipe the original
                // support carries.
                Assert.All(copies.Skip(1), c => Assert.Equal("pipe-102", support(host, c.Value).InstanceData.getRelationshipWithMep().Select(r => host.Doc.GetElement(r.NotifyID()).UniqueId).Single()));
            }
        }
    }
}
