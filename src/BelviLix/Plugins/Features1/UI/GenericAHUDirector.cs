/*
 * Shows the generic AHU dialog and keeps its data between uses. The first showDialog on a director
 * builds GenericAHUData from static fields, and later calls on the same director reuse the data
 * returned last time. After each dialog the VM's data is read back and its length, width, height
 * and flow unit are stored in those statics, so the next director starts from the last entered
 * values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI.ViewModels;
using BelviLix.Plugins.Features1.UI.Views;
using SelvaLin;
using NorroVan.Utils;
using System;
using System.Windows.Interop;

namespace BelviLix.Plugins.Features1.UI
{
    public class GenericAHUDirector
    {
        private GenericAHUVM m_GenericAHUVM;
        private GenericAHUData m_genericAHUData;
        private UIDocument m_uiDoc;
        private string m_excelTemplate;
        public ExternalEventHelper m_externalEventHelper { get; set; }
        public GenericAHUDirector(UIDocument uiDoc, string excelTemplate, ExternalEventHelper externalEventHelper)
        {
            m_uiDoc = uiDoc;
            m_excelTemplate = excelTemplate;
            m_externalEventHelper = externalEventHelper;
        }

        /// <summary>
        /// Shared by all director instances; the defaults 3000, 1000 and 1500 apply until a dialog
        /// first closes.
        /// </summary>
        private static int Length_Bak = 3000;
        private static int Width_Bak = 1000;
        private static int Height_Bak = 1500;
        private static FlowUnitEnum FlowUnit_Bak = FlowUnitEnum.M3h;
        private static string ClassificationGuid_Bak = string.Empty;

        public bool showDialog(IntPtr parentWnd)
        {
            bool? dialogResult = false;
            try
            {
                GenericAHUV window = new GenericAHUV();
                if (m_genericAHUData is null)
                {
                    m_genericAHUData = new GenericAHUData();
                    m_genericAHUData.Length = Length_Bak;
                    m_genericAHUData.Width = Width_Bak;
                    m_genericAHUData.Height = Height_Bak;
                    m_genericAHUData.FlowUnit = FlowUnit_Bak;
                    m_genericAHUData.ClassificationGuid = ClassificationGuid_Bak;
                    m_genericAHUData.PartClassId = 210;
                }
                m_GenericAHUVM = new GenericAHUVM(m_genericAHUData, m_excelTemplate, m_uiDoc, window);
                m_GenericAHUVM.ExternalEventHelper = m_externalEventHelper;
                window.DataContext = m_GenericAHUVM;
                if (parentWnd != IntPtr.Zero)
                {
                    WindowInteropHelper uiHelper = new WindowInteropHelper(window);
                    uiHelper.Owner = parentWnd;
                }
                dialogResult = window.ShowDialog();
                // Runs whether the dialog was accepted or cancelled, so values from a cancelled
                // dialog are kept too.
                m_genericAHUData = m_GenericAHUVM.GetGenericAHUData();
                Length_Bak = m_genericAHUData.Length;
                Width_Bak = m_genericAHUData.Width;
                Height_Bak = m_genericAHUData.Height;
                FlowUnit_Bak = m_genericAHUData.FlowUnit;
            }
            catch (Exception e)
            {
                throw e;
            }
            // Only an explicit true from ShowDialog returns true; false or null give false.
            return dialogResult.GetValueOrDefault() ? true : false;
        }

        public GenericAHUData GetGenericAHUData()
        {
            return m_genericAHUData;
        }
    }
}
