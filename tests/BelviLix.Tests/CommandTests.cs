/*
 * Checks a BelviLix command's common behaviour through CExt3DSectionBox on the Host.Project model.
 * It covers a successful run, refusal in a view type the command does not accept, an exception
 * returned as Result.Failed with its message journaled, and a pick the user cancels. Tests that
 * expect a dialog record TaskDialog.Shown's count first, so they read only the message this run
 * adds.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    public class CommandTests
    {
        [Fact]
        public void SectionBoxCommandBoxesTheSelectionInTheThreeDView()
        {
            Host host = new Host(Host.Project);

            Assert.Equal(Result.Succeeded, host.Run(new CExt3DSectionBox(), out _));

            // The command leaves a 3D view active.
            View3D view = host.Doc.ActiveView as View3D;
            Assert.NotNull(view);
            BoundingBoxXYZ box = view.GetSectionBox();
            Assert.True(view.IsSectionBoxActive);
            // The box must reach past x 0 and x 20 and past y 15, and must span z 9.
            Assert.True(box.Min.X < 0 && box.Max.X > 20 && box.Max.Y > 15 && box.Min.Z < 9 && box.Max.Z > 9);
        }

        [Fact]
        public void CommandIsRefusedInAViewTypeItDoesNotName()
        {
            Host host = new Host(Host.Project);
            // View 23 is a drafting view, which the command does not accept.
            host.UIApp.ActiveUIDocument.ActiveView = host.Get<View>(23);
            int shown = TaskDialog.Shown.Count;

            Assert.Equal(Result.Cancelled, host.Run(new CExt3DSectionBox(), out _));

            Assert.Contains("can't be run in the active view (DraftingView)", TaskDialog.Shown[shown]);
            // No 3D view exists afterwards, so the refusal came before the command created one.
            Assert.Empty(new FilteredElementCollector(host.Doc).OfClass(typeof(View3D)));
        }

        [Fact]
        public void AnExceptionInACommandIsJournaledAndReturnedAsTheMessage()
        {
            Host host = new Host(Host.Project);
            // A transaction left started makes the command's own transaction start throw.
            new Transaction(host.Doc, "left open").Start();

            Assert.Equal(Result.Failed, host.Run(new CExt3DSectionBox(), out string message));

            Assert.Equal("The document already has an open transaction.", message);
            Assert.Contains(host.App.Journal, line => line.EndsWith("BelviLix exception:"));
        }

        [Fact]
        public void APickTheUserCancelsCancelsTheCommand()
        {
            Host host = new Host(Host.Project);
            host.UIApp.ActiveUIDocument.Selection.SetElementIds(new ElementId[0]);

            // Nothing selected and no pick queued: the user pressed Esc at the pick.
            Assert.Equal(Result.Cancelled, host.Run(new CExt3DSectionBox(), out _));
        }
    }
}
