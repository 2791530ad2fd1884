using System.Collections.Generic;
using System.Linq;
using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Generic;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// View model of the national classification choice: the items by code, the one chosen first
    /// selected; with allowNone a first item stands for no classification.
    /// </summary>
    public class ClassificationSelectVM : WindowVM
    {
        public ClassificationSelectVM(List<CRevClassification> classifications, bool allowNone, string guid)
        {
            Items = classifications.OrderBy(c => c.ShortName).Select(c => new SimpleItemVM<CRevClassification>(c.ShortName, c) { Text2 = c.Description }).ToList();
            if (allowNone)
            {
                Items.Insert(0, new SimpleItemVM<CRevClassification>(CRevString.localStr(71246, "(none)"), null));
            }
            SelectedItem = Items.FirstOrDefault(i => i.Attachment?.Guid == guid);
        }

        public List<SimpleItemVM<CRevClassification>> Items { get; private set; }

        public SimpleItemVM<CRevClassification> SelectedItem { get => PropertyValue(() => SelectedItem); set => SetPropertyValue(() => SelectedItem, value); }
    }
}
