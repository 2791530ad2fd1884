using System;
using System.Collections.Generic;

namespace BelviLixRevitSHInteraction
{
    /// <summary>
    /// A window in the tree of a dialog's windows: its handle, class, rectangle and child windows.
    /// </summary>
    public class WindowTreeNode
    {
        public IntPtr Hwnd { get; set; }
        public string WindowClassName { get; set; } = "";
        public RECT WindowRec { get; set; }
        public List<WindowTreeNode> Nodes { get; } = new List<WindowTreeNode>();
    }
}
