/// <summary>
/// The part of the native module that reads the settings blocks, in C#: flag tests and the text
/// slots of the user's and the project's settings. The module's native declarations and support
/// and hanger helpers are in Module1.cs, its generated helpers in ModuleUtils.Generated.cs.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Tests the flag against the Systems word of m_flags and is true when any of its bits is set
    /// there. For example, with a word of 0b0101, a flag of 0b0100 gives 0b0100 after the AND and
    /// so true, while a flag of 0b0010 gives 0 and so false. A flag of 0 is always false, and a
    /// flag with several bits passes when any one of them is set.
    /// </summary>
    internal static unsafe bool MC_APPSETTINGS_LE(CMrvAppSettings* settings, int flag)
    {
        return (settings->m_flags[(int)CMrvAppSettings.Flags.Systems] & flag) != 0;
    }

    /// <summary>
    /// Makes the same any-bit test as above, on the Placement word of m_flags instead.
    /// </summary>
    internal static unsafe bool MC_APPSETTINGS_FR(CMrvAppSettings* settings, int flag)
    {
        return (settings->m_flags[(int)CMrvAppSettings.Flags.Placement] & flag) != 0;
    }

    /// <summary>
    /// Each MC_CONFIG accessor below hands back the char pointer that CMrvAppSettings.text gives
    /// for one text slot. Because they return the pointer itself, a caller that needs a managed
    /// string converts it, for example through toWideChars.
    /// </summary>
    internal static unsafe char* MC_CONFIG_IFCFILE(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.IfcFile);
    }

    internal static unsafe char* MC_CONFIG_MERGEFILE(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.MergeFile);
    }

    internal static unsafe char* MC_CONFIG_BATCHFILE(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.BatchFile);
    }

    internal static unsafe char* MC_CONFIG_PMAPFILE(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.PMapFile);
    }

    internal static unsafe char* MC_CONFIG_ROOM_DATASTORE(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.RoomDatastore);
    }

    internal static unsafe char* MC_CONFIG_CABLE_LAYOUT(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.CableLayout);
    }

    internal static unsafe char* MC_CONFIG_TABFILE(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.TabFile);
    }

    internal static unsafe char* MC_CONFIG_LOCALDBFOLDER(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.LocalDbFolder);
    }

    internal static unsafe char* MC_CONFIG_DATAFOLDER(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.DataFolder);
    }

    internal static unsafe char* MC_CONFIG_SYMBOLS(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.Symbols);
    }

    internal static unsafe char* MC_CONFIG_RESOURCEFOLDER(CMrvAppSettings* settings)
    {
        return CMrvAppSettings.text(settings, CMrvAppSettings.Text.ResourceFolder);
    }

    /// <summary>
    /// Reads the project folder from the project's settings block instead of the user's settings,
    /// through CMrvProjectSettings.text.
    /// </summary>
    internal static unsafe char* MC_CONFIG_PROJECTFOLDER(CMrvProjectSettings* settings)
    {
        return CMrvProjectSettings.text(settings, CMrvProjectSettings.Text.ProjectFolder);
    }

    /// <summary>
    /// The characters of a zero-ended native text.
    /// </summary>
    internal static unsafe char[] toWideChars(char* text)
    {
        // ToCharArray builds a new managed array from the string that CMrvSettingsText.get
        // returns, so writing to the result leaves the native text unchanged.
        return CMrvSettingsText.get(text).ToCharArray();
    }
}
