/*
 * Holds one result message of an operation: its text, numeric code, severity and element, each set
 * once in the constructor.
 */
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A message of an operation's result.
    /// </summary>
    public class CRevResultMessage
    {
        public enum ResultType
        {
            Info,
            Warning,
            Error,
            /// <summary>
            /// These names are aliases: eRTInformation and eROK have Info's value, kError and
            /// eRError have Error's, so they compare equal to those members.
            /// </summary>
            eRTInformation = Info,
            kError = Error,
            eROK = Info,
            eRError = Error
        }

        public CRevResultMessage(string text, int code, ResultType type, Element element)
        {
            this.text = text;
            this.code = code;
            this.type = type;
            this.element = element;
        }

        public string text { get; private set; }

        public int code { get; private set; }

        public ResultType type { get; private set; }

        public Element element { get; private set; }
    }
}
