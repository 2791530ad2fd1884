using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The project's overrides of the configuration folders, as the project settings keep them: a
    /// bit of the folder overrides for each overridden folder, and its folder in a text slot.
    /// </summary>
    public class CRevProjectFolderSettings
    {
        public List<CRevProjectFolderItem> items { get; } = new List<CRevProjectFolderItem>();

        /// <summary>
        /// The item of the folder, or null.
        /// </summary>
        public CRevProjectFolderItem itemById(ConfFolderId id)
        {
            return items.FirstOrDefault(i => i.id == id);
        }

        public static unsafe CRevProjectFolderSettings read(CMrvProjectSettings* settings)
        {
            CRevProjectFolderSettings folders = new CRevProjectFolderSettings();
            int overrides = *CMrvProjectSettings.value(settings, CMrvProjectSettings.Value.FolderOverrides);
            foreach (ConfFolderId id in Enum.GetValues(typeof(ConfFolderId)))
            {
                folders.items.Add(new CRevProjectFolderItem((long)id, (overrides & (1 << (int)id)) != 0, CMrvSettingsText.get(slot(settings, id))));
            }
            return folders;
        }

        public unsafe void write(CMrvProjectSettings* settings)
        {
            int overrides = 0;
            foreach (CRevProjectFolderItem item in items)
            {
                overrides |= item.isProjectOverride ? 1 << (int)item.id : 0;
                CMrvSettingsText.set(slot(settings, item.id), item.folder);
            }
            *CMrvProjectSettings.value(settings, CMrvProjectSettings.Value.FolderOverrides) = overrides;
        }

        private static unsafe char* slot(CMrvProjectSettings* settings, ConfFolderId id)
        {
            return CMrvProjectSettings.text(settings, CMrvProjectSettings.Text.IfcFolder + (int)id);
        }
    }
}
