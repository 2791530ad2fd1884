using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The user's BelviLix settings as native code holds them: two flag words and the texts (paths and
/// names), each in a slot of its own. They are kept in the user's settings file
/// %APPDATA%/BelviLix/Settings.txt; a setting not in the file is off or empty.
/// </summary>
public unsafe struct CMrvAppSettings
{
    /// <summary>
    /// The flag words: the systems in use and the other program switches (MC_APPSETTINGS_LE), and
    /// the placement overrides (MC_APPSETTINGS_FR).
    /// </summary>
    public enum Flags
    {
        Systems,
        Placement
    }

    public enum Text
    {
        IfcFile,
        MergeFile,
        BatchFile,
        PMapFile,
        RoomDatastore,
        CableLayout,
        TabFile,
        LocalDbFolder,
        DataFolder,
        Symbols,
        ResourceFolder,
        Language,
        OnlineDb,
        SharedParameterFiles
    }

    public static String path
    {
        get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelviLix", "Settings.txt"); }
    }

    /// <summary>
    /// A new block in native memory holding the settings of the file; free it with Delete.
    /// </summary>
    public static CMrvAppSettings* load(String file)
    {
        CMrvAppSettings* settings = (CMrvAppSettings*)Marshal.AllocHGlobal(sizeof(CMrvAppSettings));
        *settings = new CMrvAppSettings();
        if (File.Exists(file))
        {
            CMrvSettingsText.read(File.ReadAllText(file), typeof(Flags), settings->m_flags, typeof(Text), settings->m_texts);
        }
        return settings;
    }

    public static void save(CMrvAppSettings* settings, String file)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, CMrvSettingsText.write(typeof(Flags), settings->m_flags, typeof(Text), settings->m_texts));
    }

    public static void Delete(CMrvAppSettings* settings)
    {
        if (settings != null)
        {
            Marshal.FreeHGlobal((IntPtr)settings);
        }
    }

    public static char* text(CMrvAppSettings* settings, Text id)
    {
        return settings->m_texts + (int)id * CMrvSettingsText.TextLength;
    }

    /// <summary>
    /// Turns the flag bits on or off in the flag word.
    /// </summary>
    public static void setFlag(CMrvAppSettings* settings, Flags word, int flag, bool on)
    {
        settings->m_flags[(int)word] = on ? settings->m_flags[(int)word] | flag : settings->m_flags[(int)word] & ~flag;
    }

    /// <summary>
    /// One text of the user's settings file, for the code that uses the setting.
    /// </summary>
    public static String read(Text id)
    {
        CMrvAppSettings* settings = load(path);
        try
        {
            return CMrvSettingsText.get(text(settings, id));
        }
        finally
        {
            Delete(settings);
        }
    }

    internal fixed int m_flags[2];

    internal fixed char m_texts[((int)Text.SharedParameterFiles + 1) * CMrvSettingsText.TextLength];
}
