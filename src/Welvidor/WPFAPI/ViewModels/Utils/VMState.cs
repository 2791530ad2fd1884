using System.Collections.Generic;

namespace Welvidor.WPFAPI.ViewModels.Utils
{
    /// <summary>
    /// The kept values of a view model's restorable properties, by property name, under the version
    /// they were kept for.
    /// </summary>
    public class VMState
    {
        public VMState(string version)
        {
            Version = version;
        }

        public string Version { get; private set; }

        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
    }
}
