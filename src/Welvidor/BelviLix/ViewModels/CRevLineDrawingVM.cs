using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The line types a line drawing command offers: the types of its line families, the first
    /// chosen.
    /// </summary>
    public class CRevLineDrawingVM : WindowVM
    {
        public CRevLineDrawingVM(Document document, List<Family> families, string title)
        {
            Title = title;
            familySymbols = families.SelectMany(f => f.Symbols()).ToList();
            selectedFamilySymbol = familySymbols.FirstOrDefault();
        }

        public string Title { get; private set; }

        public List<FamilySymbol> familySymbols { get; private set; }

        public FamilySymbol selectedFamilySymbol { get => PropertyValue(() => selectedFamilySymbol); set => SetPropertyValue(() => selectedFamilySymbol, value); }
    }
}
