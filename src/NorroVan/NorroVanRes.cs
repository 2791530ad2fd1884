using System.Globalization;
using System.Resources;

namespace NorroVan
{
    /// <summary>
    /// The plug-ins' texts, from NorroVanRes.resx, in the culture the plug-ins set.
    /// </summary>
    public class NorroVanRes
    {
        /// <summary>
        /// This is built on the first read of ResourceManager. If two threads make that first read
        /// at once, each may build one and the last write wins; both read the same resources.
        /// </summary>
        private static ResourceManager sm_resourceManager;

        /// <summary>
        /// The base name must equal the manifest name of the embedded .resx. If it no longer
        /// matches, the first lookup throws MissingManifestResourceException instead of returning
        /// text.
        /// </summary>
        public static ResourceManager ResourceManager => sm_resourceManager ?? (sm_resourceManager = new ResourceManager("NorroVan.NorroVanRes", typeof(NorroVanRes).Assembly));

        /// <summary>
        /// Null means each lookup uses the thread's CurrentUICulture. A culture with no entry for a
        /// key falls back to the neutral resources. Set it before reading texts, because strings
        /// already read keep the old language.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Every getter looks its text up on each read and caches nothing here, so a change of
        /// Culture shows on the next read. Each key string must match the .resx key letter for
        /// letter. A key missing from the file makes the getter return null rather than throw.
        /// </summary>
        public static string AHUExcel_LabelAHUDepth => ResourceManager.GetString("AHUExcel_LabelAHUDepth", Culture);
        public static string AHUExcel_LabelAHUHeight => ResourceManager.GetString("AHUExcel_LabelAHUHeight", Culture);
        public static string AHUExcel_LabelAHUName => ResourceManager.GetString("AHUExcel_LabelAHUName", Culture);
        public static string AHUExcel_LabelAHUPlace => ResourceManager.GetString("AHUExcel_LabelAHUPlace", Culture);
        public static string AHUExcel_LabelAHUSide => ResourceManager.GetString("AHUExcel_LabelAHUSide", Culture);
        public static string AHUExcel_LabelAHUSideBack => ResourceManager.GetString("AHUExcel_LabelAHUSideBack", Culture);
        public static string AHUExcel_LabelAHUSideBottom => ResourceManager.GetString("AHUExcel_LabelAHUSideBottom", Culture);
        public static string AHUExcel_LabelAHUSideFront => ResourceManager.GetString("AHUExcel_LabelAHUSideFront", Culture);
        public static string AHUExcel_LabelAHUSideLeft => ResourceManager.GetString("AHUExcel_LabelAHUSideLeft", Culture);
        public static string AHUExcel_LabelAHUSideRight => ResourceManager.GetString("AHUExcel_LabelAHUSideRight", Culture);
        public static string AHUExcel_LabelAHUSideTop => ResourceManager.GetString("AHUExcel_LabelAHUSideTop", Culture);
        public static string AHUExcel_LabelAHUWidth => ResourceManager.GetString("AHUExcel_LabelAHUWidth", Culture);
        public static string AHUExcel_LabelAuthor => ResourceManager.GetString("AHUExcel_LabelAuthor", Culture);
        public static string AHUExcel_LabelClientName => ResourceManager.GetString("AHUExcel_LabelClientName", Culture);
        public static string AHUExcel_LabelCommonControlsystem => ResourceManager.GetString("AHUExcel_LabelCommonControlsystem", Culture);
        public static string AHUExcel_LabelCommonCooling => ResourceManager.GetString("AHUExcel_LabelCommonCooling", Culture);
        public static string AHUExcel_LabelCommonHeater => ResourceManager.GetString("AHUExcel_LabelCommonHeater", Culture);
        public static string AHUExcel_LabelCommonHeatexchanger => ResourceManager.GetString("AHUExcel_LabelCommonHeatexchanger", Culture);
        public static string AHUExcel_LabelCommonInspection => ResourceManager.GetString("AHUExcel_LabelCommonInspection", Culture);
        public static string AHUExcel_LabelCommonOther => ResourceManager.GetString("AHUExcel_LabelCommonOther", Culture);
        public static string AHUExcel_LabelConnectionFlow => ResourceManager.GetString("AHUExcel_LabelConnectionFlow", Culture);
        public static string AHUExcel_LabelConnectionPressureDrop => ResourceManager.GetString("AHUExcel_LabelConnectionPressureDrop", Culture);
        public static string AHUExcel_LabelConnectionSize => ResourceManager.GetString("AHUExcel_LabelConnectionSize", Culture);
        public static string AHUExcel_LabelDamper => ResourceManager.GetString("AHUExcel_LabelDamper", Culture);
        public static string AHUExcel_LabelDate => ResourceManager.GetString("AHUExcel_LabelDate", Culture);
        public static string AHUExcel_LabelExhaustAir => ResourceManager.GetString("AHUExcel_LabelExhaustAir", Culture);
        public static string AHUExcel_LabelExtractAir => ResourceManager.GetString("AHUExcel_LabelExtractAir", Culture);
        public static string AHUExcel_LabelFiltersection => ResourceManager.GetString("AHUExcel_LabelFiltersection", Culture);
        public static string AHUExcel_LabelGAHU => ResourceManager.GetString("AHUExcel_LabelGAHU", Culture);
        public static string AHUExcel_LabelGAHUEquiptment => ResourceManager.GetString("AHUExcel_LabelGAHUEquiptment", Culture);
        public static string AHUExcel_LabelGAHUPosition => ResourceManager.GetString("AHUExcel_LabelGAHUPosition", Culture);
        public static string AHUExcel_LabelGAHUView => ResourceManager.GetString("AHUExcel_LabelGAHUView", Culture);
        public static string AHUExcel_LabelOther => ResourceManager.GetString("AHUExcel_LabelOther", Culture);
        public static string AHUExcel_LabelOutdoorAir => ResourceManager.GetString("AHUExcel_LabelOutdoorAir", Culture);
        public static string AHUExcel_LabelProjectAddress => ResourceManager.GetString("AHUExcel_LabelProjectAddress", Culture);
        public static string AHUExcel_LabelProjectInformation => ResourceManager.GetString("AHUExcel_LabelProjectInformation", Culture);
        public static string AHUExcel_LabelProjectName => ResourceManager.GetString("AHUExcel_LabelProjectName", Culture);
        public static string AHUExcel_LabelProjectNumber => ResourceManager.GetString("AHUExcel_LabelProjectNumber", Culture);
        public static string AHUExcel_LabelSilenser => ResourceManager.GetString("AHUExcel_LabelSilenser", Culture);
        public static string AHUExcel_LabelSupplyAir => ResourceManager.GetString("AHUExcel_LabelSupplyAir", Culture);
        public static string AHUExcel_LabelZoneheater => ResourceManager.GetString("AHUExcel_LabelZoneheater", Culture);
        public static string AHUExcel_ReportTitle => ResourceManager.GetString("AHUExcel_ReportTitle", Culture);
        /// <summary>
        /// Texts come back exactly as stored. If one holds format placeholders, the caller fills
        /// them with string.Format.
        /// </summary>
        public static string DuplicateNameContext => ResourceManager.GetString("DuplicateNameContext", Culture);
        public static string DuplicateNameTitle => ResourceManager.GetString("DuplicateNameTitle", Culture);
        public static string UI_AHUNameEmpty => ResourceManager.GetString("UI_AHUNameEmpty", Culture);
        public static string UI_AHUNameInvaid => ResourceManager.GetString("UI_AHUNameInvaid", Culture);
        public static string UI_AHUSizeOutRange => ResourceManager.GetString("UI_AHUSizeOutRange", Culture);
        public static string UI_Apply_Failed => ResourceManager.GetString("UI_Apply_Failed", Culture);
        public static string UI_Apply_Failed_Space => ResourceManager.GetString("UI_Apply_Failed_Space", Culture);
        public static string UI_CannotFindExcelTemplate => ResourceManager.GetString("UI_CannotFindExcelTemplate", Culture);
        public static string UI_Complete_Title => ResourceManager.GetString("UI_Complete_Title", Culture);
        public static string UI_Duplicate => ResourceManager.GetString("UI_Duplicate", Culture);
        public static string UI_DuplicateAsDependent => ResourceManager.GetString("UI_DuplicateAsDependent", Culture);
        public static string UI_DuplicateWithDetailing => ResourceManager.GetString("UI_DuplicateWithDetailing", Culture);
        public static string UI_GAHUExcelExportFailed => ResourceManager.GetString("UI_GAHUExcelExportFailed", Culture);
        public static string UI_GridString => ResourceManager.GetString("UI_GridString", Culture);
        public static string UI_GridsExist => ResourceManager.GetString("UI_GridsExist", Culture);
        public static string UI_InheritSpaces_Area => ResourceManager.GetString("UI_InheritSpaces_Area", Culture);
        public static string UI_InheritSpaces_Level => ResourceManager.GetString("UI_InheritSpaces_Level", Culture);
        public static string UI_InheritSpaces_Name => ResourceManager.GetString("UI_InheritSpaces_Name", Culture);
        public static string UI_InheritSpaces_Number => ResourceManager.GetString("UI_InheritSpaces_Number", Culture);
        public static string UI_LevelString => ResourceManager.GetString("UI_LevelString", Culture);
        public static string UI_LevelsApply_Failed => ResourceManager.GetString("UI_LevelsApply_Failed", Culture);
        public static string UI_LevelsCancel => ResourceManager.GetString("UI_LevelsCancel", Culture);
        public static string UI_LevelsExist => ResourceManager.GetString("UI_LevelsExist", Culture);
        public static string UI_NoGAHUWarning => ResourceManager.GetString("UI_NoGAHUWarning", Culture);
        public static string UI_NotUniqueGAHU => ResourceManager.GetString("UI_NotUniqueGAHU", Culture);
        public static string UI_PickGAHU => ResourceManager.GetString("UI_PickGAHU", Culture);
        public static string UI_PickGAHU_UpdateNCC => ResourceManager.GetString("UI_PickGAHU_UpdateNCC", Culture);
        public static string UI_ScopeBoxString => ResourceManager.GetString("UI_ScopeBoxString", Culture);
        public static string UI_ScopeBoxesCancel => ResourceManager.GetString("UI_ScopeBoxesCancel", Culture);
        public static string UI_ScopeBoxesExist => ResourceManager.GetString("UI_ScopeBoxesExist", Culture);
        public static string UI_SpacesAdd => ResourceManager.GetString("UI_SpacesAdd", Culture);
        public static string UI_SpacesExist => ResourceManager.GetString("UI_SpacesExist", Culture);
        public static string UI_SpacesUpdate => ResourceManager.GetString("UI_SpacesUpdate", Culture);
        public static string UI_Spaces_Warning_LevelNoMatch => ResourceManager.GetString("UI_Spaces_Warning_LevelNoMatch", Culture);
        public static string UI_Unapply_Close => ResourceManager.GetString("UI_Unapply_Close", Culture);
        public static string UI_Unapply_Warning => ResourceManager.GetString("UI_Unapply_Warning", Culture);
        public static string UI_UniqueName => ResourceManager.GetString("UI_UniqueName", Culture);
        public static string UI_Unlink_Warning => ResourceManager.GetString("UI_Unlink_Warning", Culture);
        public static string UI_Value_None => ResourceManager.GetString("UI_Value_None", Culture);
        public static string UI_Warning_CoordinateValueChange => ResourceManager.GetString("UI_Warning_CoordinateValueChange", Culture);
        public static string UI_Warning_LevelDelete => ResourceManager.GetString("UI_Warning_LevelDelete", Culture);
        public static string UI_Warning_Title => ResourceManager.GetString("UI_Warning_Title", Culture);
        public static string ViewManagerDuplcateDependentOn => ResourceManager.GetString("ViewManagerDuplcateDependentOn", Culture);
        public static string ViewManagerDuplicateAsDependentKey => ResourceManager.GetString("ViewManagerDuplicateAsDependentKey", Culture);
        public static string ViewManagerDuplicateIndependentKey => ResourceManager.GetString("ViewManagerDuplicateIndependentKey", Culture);
        public static string ViewManagerDuplicateKey => ResourceManager.GetString("ViewManagerDuplicateKey", Culture);
        public static string ViewManagerDuplicatePrimayKey => ResourceManager.GetString("ViewManagerDuplicatePrimayKey", Culture);
        public static string ViewManagerNameInUse => ResourceManager.GetString("ViewManagerNameInUse", Culture);
    }
}
