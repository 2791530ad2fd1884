using System.Collections.Generic;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// The carried lengths a support was last calculated with, by its unique id.
    /// </summary>
    public class XMLMepLengthTem
    {
        public XMLMepLengthTem()
        {
        }

        public XMLMepLengthTem(string shElementId)
        {
            SHElementId = shElementId;
        }

        public string SHElementId { get; set; }

        public List<PipeLineInfo> PipeLengthInfos { get; set; }
    }
}
