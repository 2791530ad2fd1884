using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The messages an operation leaves for the user, each about an element.
    /// </summary>
    public class CRevOperationResult
    {
        public List<CRevResultMessage> messages { get; } = new List<CRevResultMessage>();

        public void addResultMessage(string text, int code, CRevResultMessage.ResultType type, Element element)
        {
            messages.Add(new CRevResultMessage(text, code, type, element));
        }
    }
}
