using System.Collections.Generic;
using System.Linq;

namespace BelviLixPluginsSHInteraction
{
    /// <summary>
    /// The support assemblies of each document (by its hash code): groups of supports, by unique
    /// id, that are placed and picked together.
    /// </summary>
    public static class SHInstanceDB
    {
        private static readonly Dictionary<int, List<List<string>>> sm_assemblies = new Dictionary<int, List<List<string>>>();

        public static List<List<string>> getAllAssemblySH(int docCode)
        {
            if (!sm_assemblies.TryGetValue(docCode, out List<List<string>> assemblies))
            {
                sm_assemblies[docCode] = assemblies = new List<List<string>>();
            }
            return assemblies;
        }

        /// <summary>
        /// The parts of the current document's assembly that holds the support (none when it is in
        /// no assembly); each part's support data goes into the map.
        /// </summary>
        public static HashSet<string> getAllAssemblyPartIds(string instanceId, Dictionary<string, BelviLixPluginsSHCommonData.SHInstance> partIdToInstance)
        {
            SHInteraction interaction = SHInteractionManager.GetInstance().SHInteraction;
            HashSet<string> ids = new HashSet<string>();
            foreach (List<string> assembly in getAllAssemblySH(interaction.Document.GetHashCode()).Where(a => a.Contains(instanceId)))
            {
                ids.UnionWith(assembly);
            }
            foreach (string id in ids.Where(id => interaction.Document.GetElement(id) != null))
            {
                partIdToInstance[id] = interaction.GetSHInstance(id);
            }
            return ids;
        }
    }
}
