using System.Collections.Generic;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// The lengths (mm) of one MEP element, by its unique id, that a support carries: the sum is
    /// the length whose weight the support takes.
    /// </summary>
    public class PipeLineInfo
    {
        public PipeLineInfo()
        {
        }

        public PipeLineInfo(string pipeId)
        {
            PipeId = pipeId;
        }

        public string PipeId { get; set; }

        public List<double> ValueList { get; set; } = new List<double>();
    }
}
