using System;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Whether a command may change the dataset, which is then saved; textId names the question
    /// asked before saving.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ARevDatasetSaveDemandAttribute : Attribute
    {
        public ARevDatasetSaveDemandAttribute(bool demand, int textId)
        {
            this.demand = demand;
            this.textId = textId;
        }

        public bool demand { get; }

        public int textId { get; }
    }
}
