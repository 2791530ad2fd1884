using System;

namespace Welvidor.BelviLix.Command
{
    /// <summary>
    /// Names the command id of a command class; CExtBaseCommand reads it when it runs and the
    /// ribbon reads it to key each button.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CommandIdAttribute : Attribute
    {
        public CommandIdAttribute(CommandId id)
        {
            m_id = id;
        }

        public CommandId id
        {
            get { return m_id; }
        }

        /// <summary>
        /// The id on the type itself, or -1 when the type carries none.
        /// </summary>
        public static CommandId of(Type type)
        {
            object[] attributes;
            try
            {
                attributes = type.GetCustomAttributes(typeof(CommandIdAttribute), false);
            }
            catch (TypeLoadException)
            {
                // A command whose window field's type can't load here (WPF under Mono) keys no id.
                return (CommandId)(-1);
            }
            return attributes.Length == 0 ? (CommandId)(-1) : ((CommandIdAttribute)attributes[0]).id;
        }

        private readonly CommandId m_id;
    }
}
