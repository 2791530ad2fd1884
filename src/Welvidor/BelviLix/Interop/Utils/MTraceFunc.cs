using System;
using System.Reflection;

namespace Welvidor.BelviLix.Interop.Utils
{
    /// <summary>
    /// Traces the entry and the exit of a method for as long as it is in use (a using block).
    /// </summary>
    public sealed class MTraceFunc : IDisposable
    {
        public MTraceFunc(MethodBase method) : this(method.DeclaringType?.Name + "." + method.Name)
        {
        }

        public MTraceFunc(string name)
        {
            m_name = name;
            MTrace.WriteLine(MTrace.Note, "> " + m_name);
        }

        public void Dispose()
        {
            MTrace.WriteLine(MTrace.Note, "< " + m_name);
        }

        private readonly string m_name;
    }
}
