/*
 * These tests cover the commands that build pipe, sewer and duct series from a tab-separated
 * Series.txt, and the updater that resizes pipes to their series. Series.txt is kept in the folder
 * of the document's classification file. Each test starts from ModellingTests.Model and puts a
 * series file in place. It then runs the commands through Host.Run and reads back the sizes of the
 * first Segments routing rule of each resulting type, in millimetres. The series file is deleted
 * in finally blocks, so later commands and tests run without it.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    public class SeriesTests
    {
        /// <summary>
        /// The value is rounded to three decimals so that exact sizes such as 15 mm compare equal
        /// despite the floating-point error from the feet-to-millimetre conversion.
        /// </summary>
        private static double Millimetres(double feet) => Math.Round(UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Millimeters), 3);

        [Fact]
        public void TheSeriesCommandsMakeTheDatasetsSeriesAndGiveSegmentsTheSizesTheyLack()
        {
            Host host = ModellingTests.Model("");
            // The series file's location is derived from the classification file's folder, not
            // stored separately.
            string file = Path.Combine(Path.GetDirectoryName(CRevClassificationHandler.classificationFile(CRevDocument.get(host.Doc))), "Series.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The example file is reached by climbing five folders up from the test binary's
            // folder; overwrite is on so a leftover copy does not stop the test.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../examples/RevitHost/Series.txt"), file, true);
            try
            {
                Assert.Equal(Result.Succeeded, host.Run(new CExtCreatePipeSeries(), out _));
                Assert.Equal(Result.Succeeded, host.Run(new CExtCreateSewerSeries(), out _));
                Assert.Equal(Result.Succeeded, host.Run(new CExtCreateDuctSeries(), out _));

                PipeType[] pipeTypes = new FilteredElementCollector(host.Doc).OfClass(typeof(PipeType)).Cast<PipeType>().ToArray();
                // Only the first rule of the Segments group is read. A part that is not a
                // PipeSegment yields null, which fails the equality checks below.
                Func<string, double[]> sizes = name => host.Doc.GetElement(pipeTypes.Single(t => t.Name == name).RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Segments, 0).MEPPartId) is PipeSegment s
                    ? s.GetSizes().Select(z => Millimetres(z.NominalDiameter)).ToArray() : null;
                Assert.Equal(new[] { 15.0, 22.0, 28.0 }, sizes("Copper"));
                Assert.Equal(new[] { 16.0, 20.0, 25.0, 32.0 }, sizes("PEX"));
                Assert.Equal(new[] { 110.0, 160.0 }, sizes("PP Sewer"));
                // The duct series command gives the "Rectangular Duct" type a rectangular profile.
                Assert.Equal(ConnectorProfileType.Rectangular, new FilteredElementCollector(host.Doc).OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctType)).Cast<MEPCurveType>().Single(t => t.Name == "Rectangular Duct").Shape);
            }
            finally
            {
                File.Delete(file);
            }
            // Once Series.txt is gone, the pipe series command returns Cancelled instead of
            // Succeeded.
            Assert.Equal(Result.Cancelled, host.Run(new CExtCreatePipeSeries(), out _));
        }

        [Fact]
        public void TwoPipeSeriesOfOneMaterialKeepTheirOwnSizes()
        {
            Host host = ModellingTests.Model("");
            string file = Path.Combine(Path.GetDirectoryName(CRevClassificationHandler.classificationFile(CRevDocument.get(host.Doc))), "Series.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Both lines name the material Steel but give different size fields. The check is that
            // each type keeps only its own sizes and does not merge them by material.
            File.WriteAllText(file, "Pipe\tSteel\tSteel\t15/13/15\nPipe\tSteel Heavy\tSteel\t20/16/20\n");
            try
            {
                Assert.Equal(Result.Succeeded, host.Run(new CExtCreatePipeSeries(), out _));
            }
            finally
            {
                File.Delete(file);
            }
            PipeSegment segment = host.Doc.GetElement(new FilteredElementCollector(host.Doc).OfClass(typeof(PipeType)).Cast<PipeType>().Single(t => t.Name == "Steel Heavy").RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Segments, 0).MEPPartId) as PipeSegment;
            // "Steel Heavy" has only 20 mm; the 15 mm of the other Steel series is absent.
            Assert.Equal(new[] { 20.0 }, segment.GetSizes().Select(z => Millimetres(z.NominalDiameter)));
        }

        [Fact]
        public void ThePipeSeriesUpdaterGivesAPipeItsSeriesNextSize()
        {
            Host host = ModellingTests.Model("");

            Assert.Equal(Result.Succeeded, host.Run(new CExtPipeSeriesDataInjection(), out _));
            // Pipe 116 is resized to the next size of its series, 20 mm.
            Assert.Equal(20.0, Millimetres(host.Get<Pipe>(116).Diameter));
            // Pipe 110 is compared in internal units without conversion. The updater is expected
            // to leave it at this diameter.
            Assert.Equal(0.0886, host.Get<Pipe>(110).Diameter);
        }
    }
}
