/*
 * These tests cover the add-in's application entry points. The first calls OnStartup on a host
 * with no document, raises ApplicationInitialized and inspects the ribbon that was built. The
 * second saves a project and then a family through the same running add-in: the project must carry
 * the version stamp, and the family must not change.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix;
using Xunit;

namespace BelviLix.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartupBuildsTheCommonTabAndLeavesTheLicensedTabsOut()
        {
            Host host = new Host(null);
            BelviLixforRevit addIn = new BelviLixforRevit();

            Assert.Equal(Result.Succeeded, addIn.OnStartup(host.UIControlled));
            // The event is raised after OnStartup, as the application would, before the static
            // instance and the stored application are checked.
            host.App.RaiseApplicationInitialized();

            Assert.Same(addIn, BelviLixforRevit.instance);
            Assert.Same(host.App, addIn.application);
            var tabs = host.UIControlled.GetRibbonTabs();
            Assert.Contains("BelviLix Common", tabs);
            // Tabs whose names contain any of these words are expected to be absent when startup
            // runs without those tabs being unlocked.
            Assert.DoesNotContain(tabs, t => t.Contains("Ventilation") || t.Contains("Piping") || t.Contains("Electrical") || t.Contains("Schematics") || t.Contains("Developer"));
            var panels = host.UIControlled.GetRibbonPanels("BelviLix Common");
            // Single requires exactly one About button on the Project panel; its ClassName must be
            // the command type's full name.
            PushButton about = panels.Single(p => p.Name == "Project").GetItems().OfType<PushButton>().Single(b => b.Name == "CExtAboutBelviLix");
            Assert.Equal(typeof(CExtAboutBelviLix).FullName, about.ClassName);
            Assert.Contains(panels.SelectMany(p => p.GetItems()), i => i.Name == "CExt3DSectionBox");
            // The section-box command is also added to a BelviLix panel on the Modify tab.
            Assert.Contains(host.UIControlled.GetRibbonPanels("Modify").Single(p => p.Name == "BelviLix").GetItems(), i => i.Name == "CExt3DSectionBox");

            Assert.Equal(Result.Succeeded, addIn.OnShutdown(host.UIControlled));
        }

        [Fact]
        public void SavingAProjectStampsTheVersionAndAFamilyIsLeftAlone()
        {
            Host host = new Host(Host.Project);
            BelviLixforRevit addIn = new BelviLixforRevit();
            addIn.OnStartup(host.UIControlled);
            string path = System.IO.Path.GetTempFileName();

            host.Doc.SaveAs(path);

            // The version is written to a ProjectInformation parameter and must equal
            // CRevApplication.version().
            string stamped = host.Doc.ProjectInformation.LookupParameter("PROJECT_BELVILIX_INSTALLATION_VERSION").AsString();
            Assert.Equal(CRevApplication.version().ToString(), stamped);
            // The stamp must also be in the file on disk, so it is written before the save
            // completes.
            Assert.Contains(stamped, System.IO.File.ReadAllText(path));

            Document family = new Host(@"{ ""family"": true, ""elements"": [ { ""id"": 1, ""class"": ""Family"", ""name"": ""Tag"" } ] }").Doc;
            // The handler is added after the project save so that save's own change does not trip
            // it. Any DocumentChanged during the family save fails the test.
            host.App.DocumentChanged += (s, e) => Assert.Fail("a family document was changed");
            family.SaveAs(path);
            addIn.OnShutdown(host.UIControlled);
        }
    }
}
