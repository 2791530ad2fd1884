/*
 * The browse button for the data folder option. It repeats the base browse step until the user
 * cancels or picks a folder that has both FamilyTemplates and Design subfolders. A folder lacking
 * either one raises the owner's warning. The folder is kept only if the answer is Yes; otherwise
 * the text reverts and the browse opens again.
 */
using System;

namespace Welvidor.BelviLix.ViewModels
{
    class CRevDataFolderEditBrowse : CRevBrowseEditAndButtonVM
    {
        public CRevDataFolderEditBrowse(CRevOptionsVM ownerVm, String buttonText) : base(buttonText)
        {
            m_ownerVm = ownerVm;
        }

        protected override void ExecuteButtonCommand()
        {
            String topEntry = null;
            String tempTopEntry = null;

            topEntry = null;
            // The text from before any browsing is kept so a rejected folder can be undone.
            tempTopEntry = (String)TextField.Clone();

            while (true)
            {
                base.ExecuteButtonCommand();

                // On cancel the method returns at once, leaving the text field as the base browse
                // left it.
                if (BrowseCancelled)
                {
                    GC.KeepAlive(this);
                    return;
                }
                topEntry = TextField;

                bool dataFolderCorrect = (System.IO.Directory.Exists(topEntry + "\\FamilyTemplates") &&
                                          System.IO.Directory.Exists(topEntry + "\\Design"));

                if (!dataFolderCorrect)
                {
                    // Setting the flag and clearing it again shows the warning. warningResult is
                    // read right after, so the owner must have filled it in while the flag was
                    // true.
                    m_ownerVm.showDataFolderWarning = true;

                    m_ownerVm.showDataFolderWarning = false;
                    if (m_ownerVm.warningResult == System.Windows.MessageBoxResult.Yes)
                        break;
                    else
                        TextField = tempTopEntry;
                }
                else
                {
                    break;
                }
            }
        }

        // private field, defining properties if needed
        private CRevOptionsVM m_ownerVm;
    }
}
