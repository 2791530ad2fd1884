using System;
using System.Collections.Generic;

namespace NorroVan.Utils
{
    /// <summary>
    /// Delivers a message to every handler registered for it, in the order of registration.
    /// </summary>
    public static class MessageHandle
    {
        private static readonly Dictionary<MessageEnum, List<Delegate>> sm_handlers = new Dictionary<MessageEnum, List<Delegate>>();

        public static void Register(MessageEnum message, Delegate handler)
        {
            if (!sm_handlers.TryGetValue(message, out List<Delegate> handlers))
            {
                sm_handlers[message] = handlers = new List<Delegate>();
            }
            handlers.Add(handler);
        }

        /// <summary>
        /// Calls the message's handlers with the arguments; a message without handlers does nothing.
        /// </summary>
        public static void Invoke(MessageEnum message, params object[] args)
        {
            if (sm_handlers.TryGetValue(message, out List<Delegate> handlers))
            {
                foreach (Delegate handler in handlers.ToArray())
                {
                    handler.DynamicInvoke(args);
                }
            }
        }

        public static void Clear()
        {
            sm_handlers.Clear();
        }
    }
}
