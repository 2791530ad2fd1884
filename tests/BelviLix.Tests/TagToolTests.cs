/*
 * These tests cover the tag tool, which keeps a tab-separated ".tags" file beside the document.
 * Each line of the file names a category, a part class (or −1) and a tag family and type, and new
 * tags are switched to the matching type. One test runs the command and drives its WinForms dialog
 * from an Application.Idle handler, then checks both the file and a new tag. The other writes the
 * file directly, tags ducts of different part classes, and checks that the file is read once per
 * open document. Start runs the add-in's startup so that tags created afterwards get their type
 * changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    public class TagToolTests
    {
        /// <summary>Ducts of part classes 1 and 2 and a duct tag family; new tags are placed as "Plain".</summary>
        private const string Model = @"{ ""activeView"": 20, ""elements"": [
    { ""id"": 1, ""class"": ""ProjectInfo"", ""name"": ""Project Information"" },
    { ""id"": 20, ""class"": ""ViewPlan"", ""name"": ""Level 1"", ""props"": { ""viewType"": ""FloorPlan"" } },
    { ""id"": 50, ""class"": ""Family"", ""category"": ""OST_DuctTags"", ""name"": ""Duct Tag"" },
    { ""id"": 51, ""class"": ""FamilySymbol"", ""category"": ""OST_DuctTags"", ""name"": ""Plain"", ""props"": { ""family"": 50 } },
    { ""id"": 52, ""class"": ""FamilySymbol"", ""category"": ""OST_DuctTags"", ""name"": ""Standard"", ""props"": { ""family"": 50 } },
    { ""id"": 53, ""class"": ""FamilySymbol"", ""category"": ""OST_DuctTags"", ""name"": ""Size"", ""props"": { ""family"": 50 } },
    { ""id"": 100, ""class"": ""Duct"", ""curve"": [[0.0, 0.0, 9.0], [20.0, 0.0, 9.0]], ""parameters"": { ""PartClassId"": 1 } },
    { ""id"": 101, ""class"": ""Duct"", ""curve"": [[20.0, 0.0, 9.0], [20.0, 15.0, 9.0]], ""parameters"": { ""PartClassId"": 2 } } ] }";

        [Fact]
        public void TheTagChosenInTheDialogIsStoredAndNewTagsGetIt()
        {
            Host host = Start();
            // The user selects Ducts in the first tree, checks "Duct Tag, Size" and presses OK.
            EventHandler choose = (s, e) =>
            {
                // The handler runs on every idle. It does nothing until the dialog is visible, and
                // nothing after OK sets its DialogResult.
                Form dlg = Application.OpenForms.OfType<CRevTagTool.CDialog2>().FirstOrDefault(f => f.Visible && f.DialogResult == DialogResult.None);
                if (dlg == null) return;
                // The element tree is the first control on the selected tab of the dialog's only
                // TabControl.
                TreeView tree = (TreeView)Controls(dlg).OfType<TabControl>().Single().SelectedTab.Controls[0];
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Ducts");
                CheckedListBox tags = Controls(dlg).OfType<CheckedListBox>().Single();
                // If the entry is missing, FindIndex gives −1 and SetItemChecked throws, so the
                // dialog is never accepted.
                tags.SetItemChecked(tags.Items.Cast<object>().ToList().FindIndex(t => tags.GetItemText(t) == "Duct Tag, Size"), true);
                ((Button)dlg.AcceptButton).PerformClick();
            };
            // The handler is attached only for the run and removed in finally, so it cannot act on
            // dialogs in other tests.
            Application.Idle += choose;
            try
            {
                Assert.Equal(Result.Succeeded, host.Run(new CExtTagTool(), out _));
            }
            finally
            {
                Application.Idle -= choose;
            }

            // The stored line has −1 as its part class, so it is the category-wide entry. The new
            // tag on duct 100 then gets "Size" in place of "Plain".
            Assert.Contains("-2008000\t-1\tDuct Tag\tSize", File.ReadAllLines(Path.ChangeExtension(host.Doc.PathName, ".tags")));
            Assert.Equal("Size", TagTypeOf(host, 100));
        }

        [Fact]
        public void ANewTagGetsItsPartClassTagElseItsCategoryTagAndClosingForgetsTheConfiguration()
        {
            Host host = Start();
            string config = Path.ChangeExtension(host.Doc.PathName, ".tags");
            // Part class 2 has its own entry; every other duct falls back to the −1 entry.
            File.WriteAllLines(config, new[] { "-2008000\t-1\tDuct Tag\tStandard", "-2008000\t2\tDuct Tag\tSize" });

            Assert.Equal("Size", TagTypeOf(host, 101));
            Assert.Equal("Standard", TagTypeOf(host, 100));

            // The configuration is read once while the document is open, and again after it closed.
            File.WriteAllLines(config, new[] { "-2008000\t-1\tDuct Tag\tSize" });
            Assert.Equal("Standard", TagTypeOf(host, 100));
            // Closing the document drops the cached configuration, so the next tag reads the
            // rewritten file.
            CRevTagTool.closeDocument(host.Doc);
            Assert.Equal("Size", TagTypeOf(host, 100));
        }

        private static Host Start()
        {
            Host host = new Host(Model);
            new BelviLixforRevit().OnStartup(host.UIControlled);
            return host;
        }

        /// <summary>Tags the element as a user does, with the type "Plain", and gives the type the tag has after the transaction.</summary>
        private static string TagTypeOf(Host host, long elementId)
        {
            using (Transaction t = new Transaction(host.Doc, "Tag"))
            {
                t.Start();
                // Every tag starts as type 51, "Plain", in view 20, without a leader, at the
                // origin.
                IndependentTag tag = IndependentTag.Create(host.Doc, new ElementId(51), new ElementId(20), new Reference(host.Get<Element>(elementId)), false, TagOrientation.Horizontal, XYZ.Zero);
                t.Commit();
                // The name is read after Commit, so it shows any type change made when the
                // transaction ends.
                return tag.Name;
            }
        }

        /// <summary>
        /// Flattens the whole control tree depth-first, each control before its children, so
        /// controls nested in panels or tabs can be found by type.
        /// </summary>
        private static IEnumerable<Control> Controls(Control control)
            => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
    }
}
