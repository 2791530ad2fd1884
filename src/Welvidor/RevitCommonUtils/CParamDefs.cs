using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// The definitions of BelviLix's shared and project parameters in a Revit session: the name each
    /// parameter id stands under on the elements.
    /// </summary>
    public class CParamDefs
    {
        /// <summary>
        /// One set of definitions per Revit application.
        /// </summary>
        public static CParamDefs instance(Application application)
        {
            CParamDefs defs;
            if (!sm_instances.TryGetValue(application, out defs))
            {
                defs = new CParamDefs();
                sm_instances[application] = defs;
            }
            return defs;
        }

        public static String name(CSharedParamId id)
        {
            return id.ToString();
        }

        public static String name(CParamId id)
        {
            return id.ToString();
        }

        private static readonly Dictionary<Application, CParamDefs> sm_instances = new Dictionary<Application, CParamDefs>();
    }
}
