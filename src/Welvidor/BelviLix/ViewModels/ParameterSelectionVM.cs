using System.Collections.Generic;
using Welvidor.BelviLix.GUI.Utility;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A list of parameters, one of which the user makes active.
    /// </summary>
    public class ParameterSelectionVM : VMBase
    {
        public ParameterSelectionVM(IEnumerable<CRevParameterItemVM> parameters)
        {
            ParameterListVm = new CRevMultiSelListCollectionView<CRevParameterItemVM>(parameters);
        }

        public CRevMultiSelListCollectionView<CRevParameterItemVM> ParameterListVm { get; private set; }
    }
}
