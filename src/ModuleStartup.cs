using System;

/// <summary>
/// The C++/CLI module's start-up support: its progress, its language support, the exceptions of a
/// failed load, and the handlers run when the application domain unloads.
/// </summary>
internal static class ModuleStartup
{
    internal enum Progress
    {
        NotStarted,
        Started,
        Finished
    }

    /// <summary>
    /// Holds the message of the start-up stage that runs (a handle, see GCHandleSlot).
    /// </summary>
    internal struct LanguageSupport
    {
        internal GCHandleSlot m_message;
    }

    internal class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message) : base(message)
        {
        }

        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        internal Exception NestedException { get; }
    }

    /// <summary>
    /// Runs the handlers added when the application domain unloads.
    /// </summary>
    internal class ModuleUninitializer
    {
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        internal void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
        }
    }

    /// <summary>
    /// A type of the module, to find the module by.
    /// </summary>
    internal class ThisModule
    {
    }
}
