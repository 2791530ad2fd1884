// Revit's stand-in: the session's Idling event, which every UIApplication of the application shares.
using System;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        internal EventHandler<IdlingEventArgs> m_idling;
    }
}
