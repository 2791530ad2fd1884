/*
 * Edits one GenericAHUData object through a WPF dialog. The object holds a unit's name,
 * description, dimensions, four air-connection sets, common component options and national
 * classification. Nearly every bound property reads and writes that object directly. The same
 * object is also handed to four connection view models, so all of them edit shared state. Changes
 * to dimensions, connection checkboxes or a connection's UpdateEvent rebuild a 3D preview, and the
 * dialog can also export to Excel, load data from a picked Revit instance, or push the
 * classification to picked instances. The constructor sets the window, document and data before
 * InitSystemConnectionData, and the connection view models must exist before any dimension or tab
 * setter runs.
 */
using BelviLix.Plugins.Features1.UI.Views;
using SelvaLin;
using NorroVan;
using Welvidor.BelviLix;
using Welvidor.BelviLix.GUI.Utility;
using Welvidor.BelviLix.Interop.Utils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.UI;
using Qdraw;


namespace BelviLix.Plugins.Features1.UI.ViewModels
{
    /// <summary>
    /// View model bound by the dialog; it owns no copy of the unit data and works on the
    /// GenericAHUData reference it was given, or one loaded later by EditExistAHUBtn_Click.
    /// </summary>
    class GenericAHUVM : CBaseViewModel
    {
        /// <summary>
        /// Dialog window this view model drives; it is hidden during picks in Revit, shown again
        /// with ShowDialog afterwards, and closed by OK and Cancel.
        /// </summary>
        private Window m_myWnd;
        private UIDocument m_uiDoc;
        /// <summary>
        /// Shared unit data; replaced wholesale when an existing instance is loaded, after which
        /// every bound property must be re-notified.
        /// </summary>
        private GenericAHUData m_genericAHUData;
        /// <summary>
        /// Path of the Excel template; ExportToExcelBtn_Click refuses to export when no file exists
        /// at this path.
        /// </summary>
        private string m_excelTemplate;

        /// <summary>
        /// One view model per air connection, built over the matching connection object in
        /// m_genericAHUData; their UpdateEvent triggers a redraw of the preview.
        /// </summary>
        private GenericAHUConnectionVM m_OutdoorAirVM;
        private GenericAHUConnectionVM m_SupplyAirVM;
        private GenericAHUConnectionVM m_ExtractAirVM;
        private GenericAHUConnectionVM m_ExhaustAirVM;

        /// <summary>
        /// Starts true and is only set false after an existing instance has been loaded for
        /// editing.
        /// </summary>
        private bool m_IsShowNCCSelectBtn = true;

        /// <summary>
        /// Text box plus "..." button that shows the chosen classification as key, code and name.
        /// </summary>
        private CRevBrowseEditAndButtonVM m_NationalClassificationBrowser;

        /// <summary>
        /// Public fields behind the ICommand properties below; created once in initCommandData and
        /// never replaced.
        /// </summary>
        public RelayCommand m_OnOkCommand;
        public RelayCommand m_OnCancelCommand;
        public RelayCommand m_ExportToExcelCommand;
        public RelayCommand m_EditExistAHUCommand;


        /// <summary>
        /// Selected tab: 0 to 3 are outdoor, supply, extract and exhaust air, 4 is used when no
        /// connection is checked.
        /// </summary>
        private int m_tabIndex;

        /// <summary>
        /// Order matters: the fields must be set before InitSystemConnectionData, which passes them
        /// to the connection view models, and the preview is drawn last so it reflects the loaded
        /// data.
        /// </summary>
        public GenericAHUVM(GenericAHUData genericAHUData, string excelTemplate, UIDocument uiDoc, Window myWnd)
        {
            m_myWnd = myWnd;
            m_uiDoc = uiDoc;

            m_genericAHUData = genericAHUData;
            m_excelTemplate = excelTemplate;

            initCommandData();

            InitSystemConnectionData();
            // First call leaves m_AHUModelGeo null on entry, so the preview is created with
            // RestZoom set to true.
            UpdateGeometryModel();
        }

        /// <summary>
        /// Returns the same instance the dialog edited, or the instance loaded by
        /// EditExistAHUBtn_Click, not a copy.
        /// </summary>
        public GenericAHUData GetGenericAHUData()
        {
            return m_genericAHUData;
        }

        /// <summary>
        /// Builds the four connection view models, the classification browser and the
        /// UpdateToProject command from the current m_genericAHUData; it runs again after an
        /// existing instance is loaded, so each of these is recreated then.
        /// </summary>
        private void InitSystemConnectionData()
        {
            // Each connection view model gets both its own connection object and the whole unit
            // data, so edits in a tab land in the shared object.
            m_OutdoorAirVM = new GenericAHUConnectionVM(m_genericAHUData.OutdoorAirConnection, m_genericAHUData, m_uiDoc, m_myWnd);
            m_OutdoorAirVM.UpdateEvent += UpdateGeometryModel;
            m_SupplyAirVM = new GenericAHUConnectionVM(m_genericAHUData.SupplyAirConnection, m_genericAHUData, m_uiDoc, m_myWnd);
            m_SupplyAirVM.UpdateEvent += UpdateGeometryModel;
            m_ExtractAirVM = new GenericAHUConnectionVM(m_genericAHUData.ExtractAirConnection, m_genericAHUData, m_uiDoc, m_myWnd);
            m_ExtractAirVM.UpdateEvent += UpdateGeometryModel;
            m_ExhaustAirVM = new GenericAHUConnectionVM(m_genericAHUData.ExhaustAirConnection, m_genericAHUData, m_uiDoc, m_myWnd);
            m_ExhaustAirVM.UpdateEvent += UpdateGeometryModel;

            // Starts with empty text; the text is filled below only when the data already carries
            // a classification GUID.
            m_NationalClassificationBrowser = new CRevBrowseEditAndButtonVM(String.Empty, new RelayCommand((param) => NationalClassificationButtonCmd()));
            m_NationalClassificationBrowser.ButtonText = "...";
            m_NationalClassificationBrowser.IsTextBoxTransparent = true;
            m_NationalClassificationBrowser.TextWidth = 260;
            m_NationalClassificationBrowser.ButtonWidth = 25;

            string classifSelect = m_genericAHUData.ClassificationGuid;
            if (!string.IsNullOrEmpty(classifSelect))
            {
                // Passing null makes SetNationalClassificationText fetch the CRevDocument itself.
                SetNationalClassificationText(null, classifSelect);
            }

            // UpdateToProject is reassigned on each run of this method and raises no property
            // change, so a binding keeps whichever instance it read first.
            Action<object> action = new Action<object>(UpdateToProjectCmd);
            UpdateToProject = new RelayCommand(action);
        }

        /// <summary>
        /// Opens the classification picker for the unit's part class, pre-selecting the stored GUID
        /// if there is one.
        /// </summary>
        private void NationalClassificationButtonCmd()
        {
            CRevDocument rdoc = CRevDocument.get(m_uiDoc.Document);
            // Stays empty when no GUID is stored, which the picker receives as "nothing selected";
            // on success the ref argument carries back the chosen GUID.
            string classifSelected = string.Empty;
            if (!string.IsNullOrEmpty(m_genericAHUData.ClassificationGuid))
            {
                classifSelected = m_genericAHUData.ClassificationGuid;
            }
            // Filled by the picker through ref; only NoActiveClassification is reported, other
            // failures close the picker silently.
            CRevClassificationHandler.AdditionalErrorCodes errorCodes = CRevClassificationHandler.AdditionalErrorCodes.NoAdditionalCodes;
            int partClassId = m_genericAHUData.PartClassId;
            bool isSelected = CRevClassificationHandler.selectClassification(rdoc, partClassId, false,
                ref classifSelected, false, ref errorCodes);

            if (!isSelected)
            {
                if (errorCodes == CRevClassificationHandler.AdditionalErrorCodes.NoActiveClassification)
                {
                    // Message 71220 with an English fallback, shown through CRevUIUtils; the
                    // stored GUID is left unchanged.
                    CRevUIUtils.errMsg(71220, "There is no active classification available. Define active classification for the dataset.");
                }
            }
            else
            {
                // Reuses the document already fetched, so SetNationalClassificationText does not
                // look it up again.
                SetNationalClassificationText(rdoc, classifSelected);
            }
        }

        /// <summary>
        /// Looks up the display parts of a classification GUID, writes them to the browser text and
        /// stores the GUID back into the unit data.
        /// </summary>
        private void SetNationalClassificationText(CRevDocument rdoc, string classifGuid)
        {
            // Callers may pass null when no document has been fetched yet, as
            // InitSystemConnectionData does.
            if (rdoc == null)
            {
                rdoc = CRevDocument.get(m_uiDoc.Document);
            }
            string status = string.Empty;
            string desc = string.Empty;
            string pickey = string.Empty;
            string classifSelectedName = string.Empty;
            string classifSelectedCode = string.Empty;

            int partClassId = m_genericAHUData.PartClassId;

            // All five strings are out values through ref; only pickey, the code and the name are
            // used, so status and desc are ignored.
            CRevClassificationHandler.getClassificationToString(rdoc, partClassId, classifGuid,
                ref status, ref desc, ref pickey, ref classifSelectedName, ref classifSelectedCode);

            // Joined with single spaces, e.g. key "A", code "12" and name "Fan" give "A 12 Fan";
            // empty parts still leave their spaces.
            m_NationalClassificationBrowser.TextField = pickey + " " + classifSelectedCode + " " + classifSelectedName;

            // Assigns the same instance back to the property only to raise the
            // NationalClassificationBrowser change for the view.
            NationalClassificationBrowser = m_NationalClassificationBrowser;

            // Written last, so the GUID is stored even when the lookup returned empty strings.
            m_genericAHUData.ClassificationGuid = classifGuid;
        }

        /// <summary>
        /// Writes the classification GUID into the stored data of each picked instance inside one
        /// Revit transaction named "Update NCC".
        /// </summary>
        private void UpdateAHUDataForClassification(CRevDocument rdoc, List<FamilyInstance> listInstances, string classificationGuid)
        {
            using (Transaction transaction = new Transaction(rdoc.document, "Update NCC"))
            {
                try
                {
                    transaction.Start();
                    // Null entries in the list are skipped, so the loop still covers the remaining
                    // instances.
                    foreach (FamilyInstance curInstance in listInstances)
                    {
                        if (curInstance != null)
                        {
                            // Read, change, save: only ClassificationGuid changes, every other
                            // stored value is written back as it was read.
                            GenericAHUData gahuData = GAHUDataUtility.GetGenericAHUData(curInstance);
                            gahuData.ClassificationGuid = classificationGuid;
                            GAHUDataUtility.SaveGenericAHUData(curInstance, gahuData);
                        }
                    }
                    // Commits only while the transaction is still in the Started state.
                    if (transaction.GetStatus() == TransactionStatus.Started)
                    {
                        transaction.Commit();
                    }
                }
                catch (Exception)
                {
                    // Any exception inside the loop rolls back the changes to every instance in
                    // the list, not only the failing one, and is not reported.
                    transaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Hides the dialog, lets the user pick units in Revit, updates the classification shared
        /// parameters on their family types, reports the result, then shows the dialog modally
        /// again.
        /// </summary>
        private void UpdateToProjectCmd(object param)
        {
            m_myWnd.Hide();
            CRevDocument rdoc = CRevDocument.get(m_uiDoc.Document);
            int partClassId = m_genericAHUData.PartClassId;
            // Holds one entry per non-null picked instance, so two instances of the same type add
            // that type twice.
            List<FamilySymbol> listAHUs = new List<FamilySymbol>();
            // A null return skips all updates and goes straight to showing the dialog again.
            List<FamilyInstance> listInstances = GAHUUtility.PickGAHUs(m_uiDoc, NorroVanRes.UI_PickGAHU_UpdateNCC);
            if (listInstances != null)
            {
                foreach (FamilyInstance curInstance in listInstances)
                {
                    if (curInstance != null)
                    {
                        listAHUs.Add(curInstance.Symbol);
                    }
                }
                CRevOperationResult result = new CRevOperationResult();
                // Runs at once with the GUID currently in the dialog's data; its bool result both
                // picks the message type and gates the update of the instances' stored data.
                bool successParamRemove = CRevClassificationHandler.updateClassificationParameters(rdoc, listAHUs, partClassId,
                    m_genericAHUData.ClassificationGuid, true, CRevClassificationHandler.AdditionalPropsId.AdditionalCommon, true, result);
                // One type for all messages: a single failure marks every listed symbol as an
                // error.
                CRevResultMessage.ResultType type = successParamRemove ? CRevResultMessage.ResultType.eROK : CRevResultMessage.ResultType.eRError;
                if (successParamRemove)
                {
                    UpdateAHUDataForClassification(rdoc, listInstances, m_genericAHUData.ClassificationGuid);
                }

                // Adds message 71242 once per list entry, so a type picked through several
                // instances is reported several times.
                foreach (FamilySymbol symbol in listAHUs)
                {
                    result.addResultMessage(CRevString.localStr(71242, "National classification shared parameters updated"), 71242, type, symbol);
                }

                // The report is shown before the queued update below runs.
                CRevResultReportView.show(m_uiDoc.Application, result);

                // The lambda captures this copy, so it uses the GUID as it is now even if the
                // dialog's data changes before the queued work runs.
                string classifFinal = string.Copy(m_genericAHUData.ClassificationGuid);
                // Queues the same parameter update and data update through ExternalEventHelper; it
                // reuses the result object already shown in the report.
                ExternalEventHelper.Invoke(eventUiApp =>
                {
                    bool successUpdate = CRevClassificationHandler.updateClassificationParameters(rdoc, listAHUs, partClassId,
                        classifFinal, true, CRevClassificationHandler.AdditionalPropsId.AdditionalCommon, true, result);
                    if (successUpdate)
                    {
                        UpdateAHUDataForClassification(rdoc, listInstances, classifFinal);
                    }
                }, "");
            }

            // Reached whether or not anything was picked, so the dialog always comes back.
            m_myWnd.Visibility = Visibility.Visible;
            m_myWnd.ShowDialog();
        }

        /// <summary>
        /// Assigned only in InitSystemConnectionData.
        /// </summary>
        public RelayCommand UpdateToProject { get; private set; }

        /// <summary>
        /// Each command ignores its parameter and calls the matching button handler.
        /// </summary>
        private void initCommandData()
        {
            m_OnOkCommand = new RelayCommand(param => OKBtn_Click());
            m_OnCancelCommand = new RelayCommand(param => CancelBtn_Click());
            m_ExportToExcelCommand = new RelayCommand(param => ExportToExcelBtn_Click());
            m_EditExistAHUCommand = new RelayCommand(param => EditExistAHUBtn_Click());
        }

        /// <summary>
        /// Exposes the command field as ICommand for binding; the next three properties do the
        /// same.
        /// </summary>
        public ICommand OnOkCommand
        {
            get
            {
                return m_OnOkCommand;
            }
        }

        public ICommand OnCancelCommand
        {
            get
            {
                return m_OnCancelCommand;
            }
        }

        public ICommand ExportToExcelCommand
        {
            get
            {
                return m_ExportToExcelCommand;
            }
        }

        public ICommand EditExistAHUCommand
        {
            get
            {
                return m_EditExistAHUCommand;
            }
        }

        /// <summary>
        /// Rejects an empty or whitespace-only name, or a name containing any of the listed
        /// characters, showing a message box and returning false.
        /// </summary>
        public bool CheckUnitName()
        {
            if (string.IsNullOrWhiteSpace(UnitName))
            {
                System.Windows.Forms.MessageBox.Show(NorroVanRes.UI_AHUNameEmpty, "BelviLix");
                return false;
            }
            // Checked one character at a time, e.g. "AHU.1" fails on '.'; the message lists the
            // whole set, not the character found.
            string invalidChars = "{}[]<>~/|.:;?\"'\\*%";
            for (int i = 0; i < invalidChars.Length; i++)
            {
                if (UnitName.Contains(invalidChars[i]))
                {
                    string message = NorroVanRes.UI_AHUNameInvaid + " " + invalidChars;
                    System.Windows.Forms.MessageBox.Show(message, "BelviLix");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts the unit only when Length, Width and Height are all within 500 to 20000
        /// inclusive.
        /// </summary>
        public bool CheckGAHUSize()
        {
            if (Length < 500 || Length > 20000 ||
                Width < 500 || Width > 20000 ||
                Height < 500 || Height > 20000)
            {
                // Marks every out-of-range dimension, not just the first, e.g. Length 400 and
                // Height 25000 both turn red; markers are only set here, and the dimension setters
                // clear them.
                if (Length < 500 || Length > 20000)
                {
                    LengthRedVisible = Visibility.Visible;
                }
                if (Width < 500 || Width > 20000)
                {
                    WidthRedVisible = Visibility.Visible;
                }
                if (Height < 500 || Height > 20000)
                {
                    HeightRedVisible = Visibility.Visible;
                }

                // One message for all failing dimensions, shown after the markers so the dialog
                // already shows which fields are wrong.
                System.Windows.Forms.MessageBox.Show(NorroVanRes.UI_AHUSizeOutRange, "BelviLix");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validation runs in this order: name first, then size, so a bad name means the size check
        /// is never reached.
        /// </summary>
        public void OKBtn_Click()
        {
            //检查GAHU名字，确认是否符合规定
            if (!CheckUnitName())
            {
                return;
            }
            //检查GAHU的尺寸，确认是否合法
            if (!CheckGAHUSize())
            {
                return;
            }

            // Setting DialogResult to true tells the caller of ShowDialog that the data was
            // accepted.
            m_myWnd.DialogResult = true;
            m_myWnd.Close();
        }

        /// <summary>
        /// Closes with DialogResult false; the shared data has already been edited in place by the
        /// bindings and is not restored.
        /// </summary>
        public void CancelBtn_Click()
        {
            m_myWnd.DialogResult = false;
            m_myWnd.Close();
        }


        /// <summary>
        /// Fills the label dictionary used by GAHUExport, keyed by the GAHUExportLabel constants.
        /// </summary>
        private void InitExportLableStrings(Dictionary<string, string> excelLableStrs)
        {
            // A null dictionary returns silently; each key is added with Dictionary.Add, so
            // calling this twice on the same dictionary throws on the first duplicate key.
            if (excelLableStrs == null)
            {
                return;
            }
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.ReportTitle, NorroVanRes.AHUExcel_ReportTitle);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelProjectInformation, NorroVanRes.AHUExcel_LabelProjectInformation);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelGAHU, NorroVanRes.AHUExcel_LabelGAHU);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelGAHUEquiptment, NorroVanRes.AHUExcel_LabelGAHUEquiptment);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelGAHUPosition, NorroVanRes.AHUExcel_LabelGAHUPosition);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelGAHUView, NorroVanRes.AHUExcel_LabelGAHUView);

            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelProjectName, NorroVanRes.AHUExcel_LabelProjectName);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelClientName, NorroVanRes.AHUExcel_LabelClientName);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelProjectAddress, NorroVanRes.AHUExcel_LabelProjectAddress);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelDate, NorroVanRes.AHUExcel_LabelDate);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelProjectNumber, NorroVanRes.AHUExcel_LabelProjectNumber);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAuthor, NorroVanRes.AHUExcel_LabelAuthor);

            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUName, NorroVanRes.AHUExcel_LabelAHUName);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUWidth, NorroVanRes.AHUExcel_LabelAHUWidth);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUDepth, NorroVanRes.AHUExcel_LabelAHUDepth);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUHeight, NorroVanRes.AHUExcel_LabelAHUHeight);

            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelOutdoorAir, NorroVanRes.AHUExcel_LabelOutdoorAir);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelSupplyAir, NorroVanRes.AHUExcel_LabelSupplyAir);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelExtractAir, NorroVanRes.AHUExcel_LabelExtractAir);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelExhaustAir, NorroVanRes.AHUExcel_LabelExhaustAir);

            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelConnectionSize, NorroVanRes.AHUExcel_LabelConnectionSize);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelConnectionPressureDrop, NorroVanRes.AHUExcel_LabelConnectionPressureDrop);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelConnectionFlow, NorroVanRes.AHUExcel_LabelConnectionFlow);
            // Only the flow unit label depends on the data: FlowUnitEnum.M3h gives "m3/h", every
            // other value gives "L/s".
            if (m_genericAHUData.FlowUnit == FlowUnitEnum.M3h)
            {
                excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelConnectionFlowUnit, "m3/h");
            }
            else
            {
                excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelConnectionFlowUnit, "L/s");
            }
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelZoneheater, NorroVanRes.AHUExcel_LabelZoneheater);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelFiltersection, NorroVanRes.AHUExcel_LabelFiltersection);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelSilenser, NorroVanRes.AHUExcel_LabelSilenser);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelDamper, NorroVanRes.AHUExcel_LabelDamper);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelOther, NorroVanRes.AHUExcel_LabelOther);

            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelCommonHeatexchanger, NorroVanRes.AHUExcel_LabelCommonHeatexchanger);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelCommonHeater, NorroVanRes.AHUExcel_LabelCommonHeater);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelCommonCooling, NorroVanRes.AHUExcel_LabelCommonCooling);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelCommonInspection, NorroVanRes.AHUExcel_LabelCommonInspection);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelCommonControlsystem, NorroVanRes.AHUExcel_LabelCommonControlsystem);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelCommonOther, NorroVanRes.AHUExcel_LabelCommonOther);

            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUSide, NorroVanRes.AHUExcel_LabelAHUSide);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUPlace, NorroVanRes.AHUExcel_LabelAHUPlace);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUSideLeft, NorroVanRes.AHUExcel_LabelAHUSideLeft);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUSideRight, NorroVanRes.AHUExcel_LabelAHUSideRight);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUSideFront, NorroVanRes.AHUExcel_LabelAHUSideFront);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUSideBack, NorroVanRes.AHUExcel_LabelAHUSideBack);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUSideTop, NorroVanRes.AHUExcel_LabelAHUSideTop);
            excelLableStrs.Add(SelvaLin.GAHUExportLabel.LabelAHUSideBottom, NorroVanRes.AHUExcel_LabelAHUSideBottom);
        }


        /// <summary>
        /// Exports the current data to an .xlsx copy of the template chosen by the user and opens
        /// the folder on success.
        /// </summary>
        public void ExportToExcelBtn_Click()
        {
            //打开自动抓取数据并生成Excel
            if (!System.IO.File.Exists(m_excelTemplate))
            {
                // Checked before the save dialog, so the user is not asked for a file name that
                // cannot be used.
                System.Windows.Forms.MessageBox.Show(NorroVanRes.UI_CannotFindExcelTemplate, "BelviLix");
                return;
            }

            string unitName = UnitName;
            // Pre-fills the file name with the unit name and offers only .xlsx.
            var dlg = new System.Windows.Forms.SaveFileDialog
            {
                Filter = "Excel file|*.xlsx",
                FileName = unitName,
                FilterIndex = 1,
                RestoreDirectory = true
            };

            var result = dlg.ShowDialog();
            // Any result other than OK, such as Cancel, ends the export with no message.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var excelFileName = dlg.FileName.ToString();

            if (excelFileName == null)
            {
                return;
            }

            // A fresh dictionary each time, so InitExportLableStrings never meets a key it already
            // holds.
            Dictionary<string, string> excelLableStrs = new Dictionary<string, string>();
            InitExportLableStrings(excelLableStrs);
            GAHUExport gahuData = new GAHUExport(m_uiDoc, m_genericAHUData, excelLableStrs);
            // GAHUExport reads the document and data captured at construction; its bool result
            // picks between opening the folder and the failure message.
            if (gahuData.ExportExcel(m_excelTemplate, excelFileName))
            {
                // The folder is everything before the last backslash, e.g. "C:\out\AHU1.xlsx"
                // opens "C:\out".
                string dir = excelFileName.Substring(0, excelFileName.LastIndexOf("\\")); //目录
                System.Diagnostics.Process.Start("explorer.exe", dir);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(NorroVanRes.UI_GAHUExcelExportFailed, "BelviLix");
            }
        }


        /// <summary>
        /// Hides the dialog, lets the user pick one instance and, if it carries stored data, loads
        /// that data into the dialog in place of the current data.
        /// </summary>
        public void EditExistAHUBtn_Click()
        {
            //打开获取绘制的GAHU的选取机制
            m_myWnd.Hide();
            // A null result, such as a cancelled pick, skips loading and only shows the dialog
            // again.
            FamilyInstance gahu = GAHUUtility.PickSingleGAHU(m_uiDoc, NorroVanRes.UI_PickGAHU);
            if (gahu != null)
            {
                //如果选择到的家族是自定义unique的，就获取存储的GenericAHUData，否则不做处理
                if (GAHUUtility.IsUniqueFamilyInstance(gahu))
                {
                    // Instances that pass the uniqueness check can still lack stored data; that
                    // case shows UI_NoGAHUWarning and keeps the current data.
                    GenericAHUData tmpGenericAHUData = GAHUDataUtility.GetGenericAHUData(gahu);
                    if (tmpGenericAHUData == null)
                    {
                        System.Windows.Forms.MessageBox.Show(NorroVanRes.UI_NoGAHUWarning, "BelviLix");
                    }
                    else
                    {
                        // From here on every bound property reads the loaded instance's data.
                        m_genericAHUData = tmpGenericAHUData;
                        // Set on the field directly; the IsShowNCCSelectBtn notification below
                        // tells the view.
                        m_IsShowNCCSelectBtn = false;
                        //基本内容页面更新数据
                        //UI窗口需要重新绘制
                        InitSystemConnectionData();

                        // Because m_genericAHUData was swapped without going through the setters,
                        // each bound property is notified by name so the view re-reads it.
                        OnPropertyChanged("UnitName");
                        OnPropertyChanged("Description");
                        OnPropertyChanged("Length");
                        OnPropertyChanged("Width");
                        OnPropertyChanged("Height");

                        OnPropertyChanged("Length");

                        OnPropertyChanged("OutdoorAirVM");
                        OnPropertyChanged("SupplyAirVM");
                        OnPropertyChanged("ExtractAirVM");
                        OnPropertyChanged("ExhaustAirVM");

                        OnPropertyChanged("IfOutdoorAir");
                        OnPropertyChanged("IfSupplyAir");
                        OnPropertyChanged("IfExtractAir");
                        OnPropertyChanged("IfExhaustAir");
                        OnPropertyChanged("IfOutdoorAirEnable");
                        OnPropertyChanged("IfSupplyAirEnable");
                        OnPropertyChanged("IfExtractAirEnable");
                        OnPropertyChanged("IfExhaustAirEnable");

                        OnPropertyChanged("IfHeatExchangerCommon");
                        OnPropertyChanged("HeatExchangerCommon");
                        OnPropertyChanged("IfHeaterCommon");
                        OnPropertyChanged("HeaterCommon");
                        OnPropertyChanged("IfCoolingCommon");
                        OnPropertyChanged("CoolingCommon");
                        OnPropertyChanged("IfInspectionCommon");
                        OnPropertyChanged("InspectionCommon");
                        OnPropertyChanged("IfControlSystemCommon");
                        OnPropertyChanged("ControlSystemCommon");
                        OnPropertyChanged("OtherCommon");

                        // InitSystemConnectionData created a new browser, so the view must re-read
                        // this property.
                        OnPropertyChanged("NationalClassificationBrowser");
                        OnPropertyChanged("IsShowNCCSelectBtn");
                        // Prefers the supply tab; if supply is unchecked it falls back to the
                        // first checked connection.
                        UpdateCurrentTabIndexByCheckBox(AHUSystemEnum.AHU_SYSTEM_SUPPLY_AIR);
                        // Redraws from the loaded data; m_AHUModelGeo already exists, so RestZoom
                        // stays false.
                        UpdateGeometryModel();
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(NorroVanRes.UI_NotUniqueGAHU, "BelviLix");
                }
            }

            // Runs on every path, including a cancelled pick or a rejected instance.
            m_myWnd.Visibility = Visibility.Visible;
            m_myWnd.ShowDialog();

        }

        /// <summary>
        /// Reads and writes the shared data directly; validation happens only when OK is pressed.
        /// </summary>
        public String UnitName
        {
            get => m_genericAHUData.UnitName;
            set
            {
                m_genericAHUData.UnitName = value;
                OnPropertyChanged("UnitName");
            }
        }

        public String Description
        {
            get => m_genericAHUData.Description;
            set
            {
                m_genericAHUData.Description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// True only when none of the three dimension markers is visible; each marker setter raises
        /// a change for this property.
        /// </summary>
        public bool IfValidParams
        {
            get
            {
                if (LengthRedVisible != Visibility.Visible && WidthRedVisible != Visibility.Visible &&
                    HeightRedVisible != Visibility.Visible)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
       
        /// <summary>
        /// Inclusive range: 500 and 20000 pass, 499 and 20001 fail.
        /// </summary>
        private bool CheckSizeRange(int size)
        {
            if (size < 500 || size > 20000)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each change writes the data, redraws the preview, sets or clears the red marker and
        /// refreshes side availability in all four connection view models; Width and Height follow
        /// the same steps.
        /// </summary>
        public int Length
        {
            get => m_genericAHUData.Length;
            set
            {
                m_genericAHUData.Length = value;
                OnPropertyChanged("Length");

                // Drawn even for out-of-range values, so the preview follows the typed number.
                UpdateGeometryModel();

                // Unlike CheckGAHUSize, this also hides the marker again once the value is back in
                // range.
                if (!CheckSizeRange(value))
                {
                    LengthRedVisible = Visibility.Visible;
                }
                else
                {
                    LengthRedVisible = Visibility.Hidden;
                }

                // Requires the connection view models built in InitSystemConnectionData.
                m_OutdoorAirVM.UpdateGenericAHUSideEnable();
                m_SupplyAirVM.UpdateGenericAHUSideEnable();
                m_ExtractAirVM.UpdateGenericAHUSideEnable();
                m_ExhaustAirVM.UpdateGenericAHUSideEnable();
            }
        }

        /// <summary>
        /// Starts hidden; changed only through LengthRedVisible.
        /// </summary>
        private Visibility m_LengthRedVisible = Visibility.Hidden;
        /// <summary>
        /// Each change also notifies IfValidParams, which depends on all three markers.
        /// </summary>
        public Visibility LengthRedVisible
        {
            get => m_LengthRedVisible;
            set
            {
                m_LengthRedVisible = value;
                OnPropertyChanged("LengthRedVisible");

                OnPropertyChanged("IfValidParams");
            }
        }

        /// <summary>
        /// Same steps as Length, applied to the width and its marker.
        /// </summary>
        public int Width
        {
            get => m_genericAHUData.Width;
            set
            {
                m_genericAHUData.Width = value;
                OnPropertyChanged("Width");

                UpdateGeometryModel();

                if (!CheckSizeRange(value))
                {
                    WidthRedVisible = Visibility.Visible;
                }
                else
                {
                    WidthRedVisible = Visibility.Hidden;
                }
                m_OutdoorAirVM.UpdateGenericAHUSideEnable();
                m_SupplyAirVM.UpdateGenericAHUSideEnable();
                m_ExtractAirVM.UpdateGenericAHUSideEnable();
                m_ExhaustAirVM.UpdateGenericAHUSideEnable();
            }
        }

        private Visibility m_WidthRedVisible = Visibility.Hidden;
        public Visibility WidthRedVisible
        {
            get => m_WidthRedVisible;
            set
            {
                m_WidthRedVisible = value;
                OnPropertyChanged("WidthRedVisible");

                OnPropertyChanged("IfValidParams");
            }
        }


        /// <summary>
        /// Same steps as Length, applied to the height and its marker.
        /// </summary>
        public int Height
        {
            get => m_genericAHUData.Height;
            set
            {
                m_genericAHUData.Height = value;
                OnPropertyChanged("Height");

                UpdateGeometryModel();

                if (!CheckSizeRange(value))
                {
                    HeightRedVisible = Visibility.Visible;
                }
                else
                {
                    HeightRedVisible = Visibility.Hidden;
                }
                m_OutdoorAirVM.UpdateGenericAHUSideEnable();
                m_SupplyAirVM.UpdateGenericAHUSideEnable();
                m_ExtractAirVM.UpdateGenericAHUSideEnable();
                m_ExhaustAirVM.UpdateGenericAHUSideEnable();

            }
        }

        private Visibility m_HeightRedVisible = Visibility.Hidden;
        public Visibility HeightRedVisible
        {
            get => m_HeightRedVisible;
            set
            {
                m_HeightRedVisible = value;
                OnPropertyChanged("HeightRedVisible");

                OnPropertyChanged("IfValidParams");
            }
        }

        /// <summary>
        /// The setter replaces the view model but does not subscribe its UpdateEvent; only
        /// InitSystemConnectionData does that, and the other three connection properties are the
        /// same.
        /// </summary>
        public GenericAHUConnectionVM OutdoorAirVM
        {
            get => m_OutdoorAirVM;
            set
            {
                m_OutdoorAirVM = value;
                OnPropertyChanged("OutdoorAirVM");
            }
        }
        public GenericAHUConnectionVM SupplyAirVM
        {
            get => m_SupplyAirVM;
            set
            {
                m_SupplyAirVM = value;
                OnPropertyChanged("SupplyAirVM");
            }
        }
        public GenericAHUConnectionVM ExtractAirVM
        {
            get => m_ExtractAirVM;
            set
            {
                m_ExtractAirVM = value;
                OnPropertyChanged("ExtractAirVM");
            }
        }
        public GenericAHUConnectionVM ExhaustAirVM
        {
            get => m_ExhaustAirVM;
            set
            {
                m_ExhaustAirVM = value;
                OnPropertyChanged("ExhaustAirVM");
            }
        }


        /// <summary>
        /// The setter stores the instance and notifies; SetNationalClassificationText uses it to
        /// re-raise the change for the same instance.
        /// </summary>
        public CRevBrowseEditAndButtonVM NationalClassificationBrowser
        {
            get => m_NationalClassificationBrowser;
            set
            {
                m_NationalClassificationBrowser = value;
                OnPropertyChanged("NationalClassificationBrowser");
            }
        }

        public bool IsShowNCCSelectBtn
        {
            get => m_IsShowNCCSelectBtn;
            set
            {
                m_IsShowNCCSelectBtn = value;
                OnPropertyChanged("IsShowNCCSelectBtn");
            }
        }

        /// <summary>
        /// Checking or unchecking switches the tab through UpdateCurrentTabIndexByCheckBox and then
        /// redraws; the other three connection checkboxes work the same way.
        /// </summary>
        public bool IfOutdoorAir
        {
            get => m_genericAHUData.IfOutdoorAir;
            set
            {
                m_genericAHUData.IfOutdoorAir = value;
                OnPropertyChanged("IfOutdoorAir");

                UpdateCurrentTabIndexByCheckBox(AHUSystemEnum.AHU_SYSTEM_OUTDOOR_AIR);

                UpdateGeometryModel();
            }
        }

        /// <summary>
        /// The value comes from the connection's IfCanModified.
        /// </summary>
        public bool IfOutdoorAirEnable
        {
            get => m_genericAHUData.OutdoorAirConnection.IfCanModified;
            // The assigned value is discarded; the setter only makes the view re-read
            // IfCanModified, and the other three Enable setters do the same.
            set
            {
                OnPropertyChanged("IfOutdoorAirEnable");
            }
        }

        public bool IfSupplyAir
        {
            get => m_genericAHUData.IfSupplyAir;
            set
            {
                m_genericAHUData.IfSupplyAir = value;
                OnPropertyChanged("IfSupplyAir");

                UpdateCurrentTabIndexByCheckBox(AHUSystemEnum.AHU_SYSTEM_SUPPLY_AIR);

                UpdateGeometryModel();
            }
        }

        public bool IfSupplyAirEnable
        {
            get => m_genericAHUData.SupplyAirConnection.IfCanModified;
            set
            {
                OnPropertyChanged("IfSupplyAirEnable");
            }
        }

        public bool IfExtractAir
        {
            get => m_genericAHUData.IfExtractAir;
            set
            {
                m_genericAHUData.IfExtractAir = value;
                OnPropertyChanged("IfExtractAir");

                UpdateCurrentTabIndexByCheckBox(AHUSystemEnum.AHU_SYSTEM_EXTRACT_AIR);

                UpdateGeometryModel();
            }
        }

        public bool IfExtractAirEnable
        {
            get => m_genericAHUData.ExtractAirConnection.IfCanModified;
            set
            {
                OnPropertyChanged("IfExtractAirEnable");
            }
        }

        public bool IfExhaustAir
        {
            get => m_genericAHUData.IfExhaustAir;
            set
            {
                m_genericAHUData.IfExhaustAir = value;
                OnPropertyChanged("IfExhaustAir");

                UpdateCurrentTabIndexByCheckBox(AHUSystemEnum.AHU_SYSTEM_EXHAUST_AIR);

                UpdateGeometryModel();
            }
        }

        public bool IfExhaustAirEnable
        {
            get => m_genericAHUData.ExhaustAirConnection.IfCanModified;
            set
            {
                OnPropertyChanged("IfExhaustAirEnable");
            }
        }

        /// <summary>
        /// Selecting a tab 0 to 3 copies the unit's flow unit into that tab's connection view
        /// model; 4 copies nothing.
        /// </summary>
        public int TabIndex
        {
            get => m_tabIndex;
            set
            {
                m_tabIndex = value;
                OnPropertyChanged("TabIndex");

                if (m_tabIndex == 0)
                {
                    m_OutdoorAirVM.FlowUnitType = m_genericAHUData.FlowUnit;
                }
                if (m_tabIndex == 1)
                {
                    m_SupplyAirVM.FlowUnitType = m_genericAHUData.FlowUnit;
                }
                if (m_tabIndex == 2)
                {
                    m_ExtractAirVM.FlowUnitType = m_genericAHUData.FlowUnit;
                }
                if (m_tabIndex == 3)
                {
                    m_ExhaustAirVM.FlowUnitType = m_genericAHUData.FlowUnit;
                }

                // Runs for every tab value, including 4, and passes false to all four connection
                // view models.
                m_OutdoorAirVM.UpdateGenericAHUSideEnable(false);
                m_SupplyAirVM.UpdateGenericAHUSideEnable(false);
                m_ExtractAirVM.UpdateGenericAHUSideEnable(false);
                m_ExhaustAirVM.UpdateGenericAHUSideEnable(false);
            }
        }

        /// <summary>
        /// Moves to the tab of a connection that was just checked; otherwise picks the first
        /// checked connection in the order outdoor, supply, extract, exhaust, or 4 when none is
        /// checked.
        /// </summary>
        private void UpdateCurrentTabIndexByCheckBox(SelvaLin.AHUSystemEnum aHUSystemEnum)
        {
            // Matches only when the connection named by the argument is now checked, i.e. the user
            // just ticked it.
            if ((aHUSystemEnum == SelvaLin.AHUSystemEnum.AHU_SYSTEM_OUTDOOR_AIR) && IfOutdoorAir)
            {
                TabIndex = 0;
                // Refreshes side availability again after the TabIndex setter has already called
                // it with false on all four.
                m_OutdoorAirVM.UpdateGenericAHUSideEnable();
            }
            else if ((aHUSystemEnum == SelvaLin.AHUSystemEnum.AHU_SYSTEM_SUPPLY_AIR) && IfSupplyAir)
            {
                TabIndex = 1;
                m_SupplyAirVM.UpdateGenericAHUSideEnable();
            }
            else if ((aHUSystemEnum == SelvaLin.AHUSystemEnum.AHU_SYSTEM_EXTRACT_AIR) && IfExtractAir)
            {
                TabIndex = 2;
                m_ExtractAirVM.UpdateGenericAHUSideEnable();
            }
            else if ((aHUSystemEnum == SelvaLin.AHUSystemEnum.AHU_SYSTEM_EXHAUST_AIR) && IfExhaustAir)
            {
                TabIndex = 3;
                m_ExhaustAirVM.UpdateGenericAHUSideEnable();
            }
            else
            {
                // Unchecking supply while outdoor is unchecked and extract is checked lands on tab
                // 2.
                if (IfOutdoorAir)
                {
                    TabIndex = 0;
                }
                else if (IfSupplyAir)
                {
                    TabIndex = 1;
                }
                else if (IfExtractAir)
                {
                    TabIndex = 2;
                }
                else if (IfExhaustAir)
                {
                    TabIndex = 3;
                }
                else
                {
                    // Tab 4 is used when no connection is checked.
                    TabIndex = 4;
                }
            }
        }

        /// <summary>
        /// These properties pass straight through to AHUCommonData with no redraw or validation.
        /// </summary>
        public bool IfHeatExchangerCommon
        {
            get => m_genericAHUData.AHUCommonData.IfHeatExchanger;
            set
            {
                m_genericAHUData.AHUCommonData.IfHeatExchanger = value;
                OnPropertyChanged("IfHeatExchangerCommon");
            }
        }
        public String HeatExchangerCommon
        {
            get => m_genericAHUData.AHUCommonData.HeatExchanger;
            set
            {
                m_genericAHUData.AHUCommonData.HeatExchanger = value;
                OnPropertyChanged("HeatExchangerCommon");
            }
        }
        public bool IfHeaterCommon
        {
            get => m_genericAHUData.AHUCommonData.IfHeater;
            set
            {
                m_genericAHUData.AHUCommonData.IfHeater = value;
                OnPropertyChanged("IfHeaterCommon");
            }
        }
        public String HeaterCommon
        {
            get => m_genericAHUData.AHUCommonData.Heater;
            set
            {
                m_genericAHUData.AHUCommonData.Heater = value;
                OnPropertyChanged("HeaterCommon");
            }
        }

        public bool IfCoolingCommon
        {
            get => m_genericAHUData.AHUCommonData.IfCooling;
            set
            {
                m_genericAHUData.AHUCommonData.IfCooling = value;
                OnPropertyChanged("IfCoolingCommon");
            }
        }
        public String CoolingCommon
        {
            get => m_genericAHUData.AHUCommonData.Cooling;
            set
            {
                m_genericAHUData.AHUCommonData.Cooling = value;
                OnPropertyChanged("CoolingCommon");
            }
        }
        public bool IfInspectionCommon
        {
            get => m_genericAHUData.AHUCommonData.IfInspection;
            set
            {
                m_genericAHUData.AHUCommonData.IfInspection = value;
                OnPropertyChanged("IfInspectionCommon");
            }
        }
        public String InspectionCommon
        {
            get => m_genericAHUData.AHUCommonData.Inspection;
            set
            {
                m_genericAHUData.AHUCommonData.Inspection = value;
                OnPropertyChanged("InspectionCommon");
            }
        }
        public bool IfControlSystemCommon
        {
            get => m_genericAHUData.AHUCommonData.IfControlSystem;
            set
            {
                m_genericAHUData.AHUCommonData.IfControlSystem = value;
                OnPropertyChanged("IfControlSystemCommon");
            }
        }
        public String ControlSystemCommon
        {
            get => m_genericAHUData.AHUCommonData.ControlSystem;
            set
            {
                m_genericAHUData.AHUCommonData.ControlSystem = value;
                OnPropertyChanged("ControlSystemCommon");
            }
        }

        public String OtherCommon
        {
            get => m_genericAHUData.AHUCommonData.Other;
            set
            {
                m_genericAHUData.AHUCommonData.Other = value;
                OnPropertyChanged("OtherCommon");
            }
        }


        /// <summary>
        /// Backing field of AHUModel; a new instance replaces it on each redraw, and its old
        /// Geometry is disposed.
        /// </summary>
        private BelviLix.Plugins.Features1.UI.Views.CGeometryModel m_AHUModelGeo;
        public BelviLix.Plugins.Features1.UI.Views.CGeometryModel AHUModel
        {
            get => m_AHUModelGeo;
            set
            {
                m_AHUModelGeo = value;
                OnPropertyChanged("AHUModel");
            }
        }

        /// <summary>
        /// Rebuilds the whole preview from the current data on each call; nothing is updated
        /// incrementally.
        /// </summary>
        private void UpdateGeometryModel()
        {
            C3dGeometry geometry = new C3dGeometry();
            C3dGmodel gModel = new C3dGmodel();

            // GAHUDrawing fills gModel from the unit data before the model is handed to the
            // geometry.
            GAHUDrawing gahuDrawing = new GAHUDrawing(m_genericAHUData);
            gahuDrawing.CreateAHUGmModel(gModel);
            geometry.useOriginalPictureOrigin();
            geometry.calculatePictureModel();
            geometry.enableTextVisibilityInRenderedMode(true);
            geometry.setPictureModel(gModel);
            // A fixed view angle and a white background are applied on each rebuild.
            geometry.setViewAngle(225, 15);
            geometry.setRenderBkgColor(255, 255, 255);

            // Zoom is reset only for the first preview; later rebuilds keep RestZoom false.
            bool restZoom = false;
            if(m_AHUModelGeo == null)
            {
                restZoom = true;
            }

            // The previous geometry is disposed before the field is overwritten, since no
            // reference to it is kept afterwards.
            if (m_AHUModelGeo != null)
            {
                m_AHUModelGeo.Geometry.Dispose();
            }
            // A new CGeometryModel, rather than changing the old one, so the binding sees a new
            // AHUModel value.
            m_AHUModelGeo = new CGeometryModel();
            m_AHUModelGeo.RestZoom = restZoom;
            m_AHUModelGeo.Is3dGeo = true;
            m_AHUModelGeo.Geometry = geometry;
            // The field was set directly, so the change notification the AHUModel setter would
            // raise is sent here.
            OnPropertyChanged("AHUModel");

        }

    }
}
