using System.Collections.Generic;
using System.Linq;
using BelviLixPluginsSHCommonData;
using BelviLixPluginsSHInteraction;
using ElemId = Welvidor.RevitAPI.Element.ElemId;

namespace BelviLixPluginsSHBusinessLogic
{
    /// <summary>
    /// What the support and hanger tools ask of a support in the current document.
    /// </summary>
    public static class SHCommonLogic
    {
        public static string GetInstanceElementID(SHInstance sh)
        {
            return ElemId.GetValue(sh.Instance.Id).ToString();
        }

        /// <summary>
        /// The support with the other parts of the current document's assemblies it belongs to.
        /// </summary>
        public static HashSet<string> getAllRelatedSHInculdeAssInCurDoc(string instanceId)
        {
            HashSet<string> ids = new HashSet<string> { instanceId };
            int docCode = SHInteractionManager.GetInstance().SHInteraction.Document.GetHashCode();
            foreach (List<string> assembly in SHInstanceDB.getAllAssemblySH(docCode).Where(a => a.Contains(instanceId)))
            {
                ids.UnionWith(assembly);
            }
            return ids;
        }
    }
}
