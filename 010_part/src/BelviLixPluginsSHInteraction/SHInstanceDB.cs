using System.Collections.Generic;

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
    }
}
