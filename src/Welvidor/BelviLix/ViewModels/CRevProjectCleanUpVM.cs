using System;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The choices of the project clean-up: what the product families lose (the generalizer
    /// settings) and whether the project keeps only a new revision.
    /// </summary>
    public class CRevProjectCleanUpVM : WindowVM
    {
        public CRevGeneralizerSettings Settings { get; } = new CRevGeneralizerSettings();

        public bool DeleteRevisions
        {
            get => PropertyValue(() => DeleteRevisions);
            set => SetPropertyValue(() => DeleteRevisions, value);
        }

        /// <summary>
        /// OK: cleans the project up as chosen and tells what was done and what could not be.
        /// </summary>
        public String apply(Document document)
        {
            CRevProjectCleanUp cleanUp = new CRevProjectCleanUp(document);
            int generalized = 0;
            cleanUp.itemGeneralized += (sender, args) => generalized++;
            if (DeleteRevisions)
            {
                cleanUp.deleteAllReversions();
            }
            cleanUp.generalizeItems(Settings);
            String report = generalized + " product families generalized." + (DeleteRevisions ? " The project keeps one new revision." : "");
            if (cleanUp.failed.Count > 0)
            {
                report += "\nNot cleaned up:\n" + String.Join("\n", cleanUp.failed.Select(failure => failure.Key + ": " + failure.Value));
            }
            return report;
        }
    }
}
