/*
 * Reads and writes the remembered loads of MEP elements as one XML list through SHXmlFile; saving
 * rewrites the file whole, so pass every template to keep.
 */
using System.Collections.Generic;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// The file of the MEP elements' loads.
    /// </summary>
    public static class SHMepLoadComfig
    {
        public static List<XMLMepLoadTem> GetAllMepLoadTemplates(string file)
        {
            return SHXmlFile.read<XMLMepLoadTem>(file);
        }

        public static void SaveAllMepLoadTemplates(List<XMLMepLoadTem> templates, string file)
        {
            SHXmlFile.write(templates, file);
        }
    }
}
