/*
 * Serves the tools' texts from a fixed in-memory table: both GetString overloads end in one
 * lookup, and an id with no entry comes back as itself, so a missing text shows its id rather than
 * null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// The texts of the support and hanger tools, by the ids their code asks for.
    /// </summary>
    public class SHTexts : ResourceManager
    {
        private static readonly Dictionary<string, string> sm_texts = new Dictionary<string, string>
        {
            { "INTERACTION_PickSH", "Pick a support" },
            { "INTERACTION_PickMultiSHs", "Pick supports" },
            { "Stress_SatisfyStr", "Satisfied" },
            { "Stress_DissatisfyStr", "Not satisfied" },
            { "UI_IsCalSupported", "Calculable" },
            { "UI_IsNotCalSupported", "Not calculable" },
            { "UI_ArrayNum", "Count" },
            { "UI_WaringTitle", "Warning" },
        };

        public override string GetString(string name)
        {
            return GetString(name, null);
        }

        public override string GetString(string name, CultureInfo culture)
        {
            // The culture is not used, so every culture gets the same English text.
            return sm_texts.TryGetValue(name, out string text) ? text : name;
        }
    }
}
