using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BelviLix.Plugins.SH.UI.Views;
using BelviLixPluginsSHCommonData;
using BelviLixPluginsSHStressUtil;

namespace BelviLix.Plugins.SH.UI.ViewModels
{
    /// <summary>
    /// The stress calculation of a support, or of a group of supports checked together: a row a
    /// member and a row a carried element, calculated at once. A changed specification, or the
    /// lengths and loads edited and calculated again, give a new result; a new calculation keeps
    /// the lengths and loads for the next time.
    /// </summary>
    public class SHStressCalculateVM : CBaseViewModel
    {
        private readonly List<SHInstance> m_groupSH;

        private readonly RelayCommand m_calculateCmd;

        /// <summary>
        /// Raised when a change in the window gave a new result.
        /// </summary>
        public event Action RecalUpdateCalResult;

        /// <summary>
        /// Raised when a calculation the user asked for is done and its lengths and loads kept.
        /// </summary>
        public event Action SyncPipeLineInfosToRecal;

        /// <summary>
        /// In a batch the supports are only calculated; else the window shows the calculation.
        /// </summary>
        public SHStressCalculateVM(List<SHInstance> groupSH, SHStressCalculate stressCalUI, bool inBatch)
        {
            m_groupSH = groupSH;
            ElementGridDatas = new ObservableCollection<ElementGridData>(groupSH.ConvertAll(StressCalLogic.NewElementGridData));
            MEPGridDatas = new ObservableCollection<MEPGridData>(groupSH.SelectMany(StressCalLogic.NewMEPGridDatas));
            m_calculateCmd = new RelayCommand(param => CalculateCommandExecute());
            calculate();
            if (!inBatch && stressCalUI != null)
            {
                stressCalUI.DataContext = this;
            }
        }

        public ObservableCollection<ElementGridData> ElementGridDatas { get; }

        public ObservableCollection<MEPGridData> MEPGridDatas { get; }

        public SHCalculateSatisfy SHIsSatisfied
        {
            get { return PropertyValue<SHCalculateSatisfy>(nameof(SHIsSatisfied)); }
            private set { SetPropertyValue(nameof(SHIsSatisfied), value); }
        }

        public ICommand CalculateCommand
        {
            get { return m_calculateCmd; }
        }

        /// <summary>
        /// A member's specification was chosen: the members are checked with the chosen ones.
        /// </summary>
        public void SpecificationComboBox_DropDownClosed(object sender, EventArgs e)
        {
            calculate();
            RecalUpdateCalResult?.Invoke();
        }

        public void CalculateCommandExecute()
        {
            StressCalLogic.SaveHistory(m_groupSH, MEPGridDatas);
            calculate();
            RecalUpdateCalResult?.Invoke();
            SyncPipeLineInfosToRecal?.Invoke();
        }

        private void calculate()
        {
            SHIsSatisfied = StressCalLogic.Calculate(ElementGridDatas, MEPGridDatas);
        }
    }
}
