using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// A project's dataset as native code holds it: its name and the folder of its files. Each dataset
/// is a folder of its own in %APPDATA%/BelviLix/Datasets, named as the dataset; a project names its
/// dataset in Project Information (PROJECT_DATASET).
/// </summary>
public unsafe struct CMrvProject
{
    /// <summary>
    /// The folder that holds the datasets.
    /// </summary>
    public static String datasetsFolder
    {
        get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelviLix", "Datasets"); }
    }

    /// <summary>
    /// The names of the datasets available, in order; none when there is no datasets folder.
    /// </summary>
    public static List<String> datasets()
    {
        if (!Directory.Exists(datasetsFolder))
        {
            return new List<String>();
        }
        return Directory.GetDirectories(datasetsFolder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>
    /// A new block in native memory for the dataset of the name; free it with Delete.
    /// </summary>
    public static CMrvProject* open(String name)
    {
        CMrvProject* project = (CMrvProject*)Marshal.AllocHGlobal(sizeof(CMrvProject));
        *project = new CMrvProject();
        CMrvSettingsText.set(project->m_name, name);
        CMrvSettingsText.set(project->m_folder, Path.Combine(datasetsFolder, name));
        return project;
    }

    public static void Delete(CMrvProject* project)
    {
        if (project != null)
        {
            Marshal.FreeHGlobal((IntPtr)project);
        }
    }

    public static String name(CMrvProject* project)
    {
        return CMrvSettingsText.get(project->m_name);
    }

    public static String folder(CMrvProject* project)
    {
        return CMrvSettingsText.get(project->m_folder);
    }

    internal fixed char m_name[CMrvSettingsText.TextLength];

    internal fixed char m_folder[CMrvSettingsText.TextLength];
}
