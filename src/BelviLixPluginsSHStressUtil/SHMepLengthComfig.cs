/*
 * Reads and writes the remembered carried lengths of supports as one XML list through SHXmlFile;
 * saving replaces the whole file, so pass every template to keep.
 */
using System.Collections.Generic;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// The file of the supports' carried lengths.
    /// </summary>
    public static class SHMepLengthComfig
    {
        public static List<XMLMepLengthTem> GetAllMepLengthTemplates(string file)
        {
            return SHXmlFile.read<XMLMepLengthTem>(file);
        }

        public static void SaveAllMepLengthTemplates(List<XMLMepLengthTem> templates, string file)
        {
            SHXmlFile.write(templates, file);
        }
    }
}
