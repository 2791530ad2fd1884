using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

/// <summary>
/// The project's BelviLix settings as native code holds them: numbers (the calculation standards, the
/// option flags, which configuration folders the project overrides) and texts, each in a slot of its
/// own. The project keeps them in Project Information: the market area, the domestic water standard
/// and the gas standard in parameters of their own, the rest as lines "name=value" in its BelviLix
/// settings parameter.
/// </summary>
public unsafe struct CMrvProjectSettings
{
    public enum Value
    {
        VentStandard,
        SoundFilter,
        DomesticWaterStandard,
        CirculationStandard,
        SewerStandard,
        SprinklerStandard,
        GasStandard,
        Options,
        FolderOverrides
    }

    /// <summary>
    /// The texts; the project's configuration folders follow IfcFolder in the order of ConfFolderId.
    /// </summary>
    public enum Text
    {
        ProjectFolder,
        MarketArea,
        PressureDropCategories,
        IfcFolder,
        PMapFolder,
        PMergeFolder,
        BatchFolder,
        RoomDatastoreFolder,
        CableLayoutFolder
    }

    /// <summary>
    /// A new block in native memory holding the project's settings; free it with Delete.
    /// </summary>
    public static CMrvProjectSettings* load(Document document)
    {
        CMrvProjectSettings* settings = (CMrvProjectSettings*)Marshal.AllocHGlobal(sizeof(CMrvProjectSettings));
        *settings = new CMrvProjectSettings();
        Element info = document.ProjectInformation;
        if (info != null)
        {
            String lines = "";
            CElementParameters.tryGetValue(info, CSharedParamId.PROJECT_SETTINGS, ref lines);
            CMrvSettingsText.read(lines, typeof(Value), settings->m_values, typeof(Text), settings->m_texts);
            String area = "";
            CElementParameters.tryGetValue(info, CSharedParamId.PROJECT_MARKET_AREA, ref area);
            CMrvSettingsText.set(text(settings, Text.MarketArea), area);
            CElementParameters.tryGetValue(info, CSharedParamId.PROJECT_DOMESTIC_WATER_STANDARD, ref settings->m_values[(int)Value.DomesticWaterStandard]);
            CElementParameters.tryGetValue(info, CSharedParamId.PROJECT_GAS_STANDARD, ref settings->m_values[(int)Value.GasStandard]);
        }
        return settings;
    }

    /// <summary>
    /// Writes the settings into Project Information in a transaction of its own. False, writing
    /// nothing, when the project lacks BelviLix's project parameters.
    /// </summary>
    public static bool save(CMrvProjectSettings* settings, Document document)
    {
        Element info = document.ProjectInformation;
        if (info == null || info.LookupParameter(CParamDefs.name(CSharedParamId.PROJECT_SETTINGS)) == null)
        {
            return false;
        }
        using (Transaction t = new Transaction(document, "BelviLix Project Settings"))
        using (CElementParameters parameters = new CElementParameters(info))
        {
            t.Start();
            parameters.setValue(CSharedParamId.PROJECT_SETTINGS, CMrvSettingsText.write(typeof(Value), settings->m_values, typeof(Text), settings->m_texts));
            parameters.setValue(CSharedParamId.PROJECT_MARKET_AREA, CMrvSettingsText.get(text(settings, Text.MarketArea)));
            parameters.setValue(CSharedParamId.PROJECT_DOMESTIC_WATER_STANDARD, settings->m_values[(int)Value.DomesticWaterStandard]);
            parameters.setValue(CSharedParamId.PROJECT_GAS_STANDARD, settings->m_values[(int)Value.GasStandard]);
            t.Commit();
        }
        return true;
    }

    public static void Delete(CMrvProjectSettings* settings)
    {
        if (settings != null)
        {
            Marshal.FreeHGlobal((IntPtr)settings);
        }
    }

    public static char* text(CMrvProjectSettings* settings, Text id)
    {
        return settings->m_texts + (int)id * CMrvSettingsText.TextLength;
    }

    public static int* value(CMrvProjectSettings* settings, Value id)
    {
        return settings->m_values + (int)id;
    }

    internal fixed int m_values[(int)Value.FolderOverrides + 1];

    internal fixed char m_texts[((int)Text.CableLayoutFolder + 1) * CMrvSettingsText.TextLength];
}
