using System.Collections.Generic;
using System.Linq;
using BelviLix.Plugins.Features1.UI.Models;

namespace NorroVan.Utils
{
    /// <summary>
    /// Rules of the levels page.
    /// </summary>
    public static class ProjectWizardLevelUtility
    {
        /// <summary>
        /// A level of the list has the name already.
        /// </summary>
        public static bool DetectDuplicateName(string name, IEnumerable<ProjectWizardLevel> levels)
        {
            return levels.Any(l => l.Name == name);
        }
    }
}
