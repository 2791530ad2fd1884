// Revit's stand-in: ribbon panels, buttons and TaskDialog of Autodesk.Revit.UI, recorded in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public enum RibbonItemType { PushButton, PulldownButton, SplitButton, ToggleButton, RadioButtonGroup, ComboBox, TextBox, StackedItem }

    public abstract partial class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public object ToolTipImage { get; set; }
        /// <summary>
        /// Does nothing in this stub; Revit attaches the help that F1 opens over the item.
        /// </summary>
        public void SetContextualHelp(ContextualHelp help) { }
    }
    public abstract partial class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
    }
    public partial class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }
    public partial class PulldownButtonData : ButtonData { public PulldownButtonData(string name, string text) : base(name, text) { } }
    public partial class SplitButtonData : PulldownButtonData { public SplitButtonData(string name, string text) : base(name, text) { } }
    public partial class ContextualHelp
    {
        /// <summary>
        /// The help type is dropped here; Revit keeps it as the help's type.
        /// </summary>
        public ContextualHelp(ContextualHelpType type, string path) { HelpPath = path; }
        public string HelpPath { get; }
    }
    public enum ContextualHelpType { None, Url, ChmFile, ContextId }

    public abstract partial class RibbonItem
    {
        protected RibbonItem(RibbonItemData data, RibbonPanel panel) { Name = data.Name; ItemText = data.Text; ToolTip = data.ToolTip; Panel = panel; }
        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public abstract RibbonItemType ItemType { get; }
        internal RibbonPanel Panel { get; }
        public void SetContextualHelp(ContextualHelp help) { }
    }
    public abstract partial class RibbonButton : RibbonItem
    {
        protected RibbonButton(ButtonData data, RibbonPanel panel) : base(data, panel) { Image = data.Image; LargeImage = data.LargeImage; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
    }
    public partial class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data, RibbonPanel panel) : base(data, panel) { AssemblyName = data.AssemblyName; ClassName = data.ClassName; AvailabilityClassName = data.AvailabilityClassName; }
        public string AssemblyName { get; set; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; set; }
        public override RibbonItemType ItemType => RibbonItemType.PushButton;
    }
    public partial class PulldownButton : RibbonButton
    {
        internal readonly List<PushButton> m_items = new List<PushButton>();
        internal PulldownButton(PulldownButtonData data, RibbonPanel panel) : base(data, panel) { }
        public override RibbonItemType ItemType => RibbonItemType.PulldownButton;
        public PushButton AddPushButton(PushButtonData data) { PushButton b = new PushButton(data, Panel); m_items.Add(b); return b; }
        /// <summary>
        /// Adds nothing here; Revit draws a separator between the pulldown's buttons.
        /// </summary>
        public void AddSeparator() { }
        public IList<PushButton> GetItems() => m_items.ToList();
    }
    public partial class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data, RibbonPanel panel) : base(data, panel) { }
        public override RibbonItemType ItemType => RibbonItemType.SplitButton;
        public PushButton CurrentButton { get; set; }
        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    }

    public partial class RibbonPanel
    {
        private readonly List<RibbonItem> m_items = new List<RibbonItem>();
        internal RibbonPanel(string name, string tab) { Name = name; Title = name; TabName = tab; }
        public string Name { get; }
        public string Title { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        /// <summary>The tab the panel sits on; stand-in host side.</summary>
        public string TabName { get; }
        public RibbonItem AddItem(RibbonItemData data)
        {
            if (m_items.Any(i => i.Name == data.Name)) throw new Exceptions.ArgumentException("The panel already has an item named " + data.Name + ".");
            // Data other than split, pulldown or push button data fails the cast here, where Revit
            // creates the matching kind of item.
            RibbonItem item = data is SplitButtonData s ? new SplitButton(s, this) : data is PulldownButtonData p ? new PulldownButton(p, this)
                : (RibbonItem)new PushButton((PushButtonData)data, this);
            m_items.Add(item);
            return item;
        }
        /// <summary>
        /// Stacked items are added here as ordinary separate items; Revit stacks them in one
        /// column.
        /// </summary>
        public IList<RibbonItem> AddStackedItems(RibbonItemData a, RibbonItemData b) => new List<RibbonItem> { AddItem(a), AddItem(b) };
        public IList<RibbonItem> AddStackedItems(RibbonItemData a, RibbonItemData b, RibbonItemData c) => new List<RibbonItem> { AddItem(a), AddItem(b), AddItem(c) };
        /// <summary>
        /// Neither is recorded here; Revit adds a separator line or starts the panel's slide-out
        /// part.
        /// </summary>
        public void AddSeparator() { }
        public void AddSlideOut() { }
        public IList<RibbonItem> GetItems() => m_items.ToList();
    }

    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    public enum TaskDialogIcon { TaskDialogIconNone, TaskDialogIconWarning, TaskDialogIconError, TaskDialogIconInformation, TaskDialogIconShield }

    public partial class TaskDialog : IDisposable
    {
        private readonly List<(TaskDialogCommandLinkId id, string text)> m_links = new List<(TaskDialogCommandLinkId, string)>();
        public TaskDialog(string title) { Title = title; }
        public string Title { get; set; }
        public bool TitleAutoPrefix { get; set; } = true;
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string ExpandedContent { get; set; }
        public string FooterText { get; set; }
        public string VerificationText { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }
        public bool AllowCancellation { get; set; } = true;
        public bool EnableMarqueeProgressBar { get; set; }
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent) => m_links.Add((id, mainContent));
        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent, string supportingContent) => m_links.Add((id, mainContent));
        /// <summary>
        /// Always false here, as nothing is shown; Revit tells whether the user ticked the
        /// verification box.
        /// </summary>
        public bool WasVerificationChecked() => false;
        public bool WasExpandedContentShown => false;
        /// <summary>Every dialog shown, for the host and tests: title, instruction and content.</summary>
        public static readonly List<string> Shown = new List<string>();

        public TaskDialogResult Show()
        {
            string text = "[TaskDialog] " + Title + ": " + MainInstruction + (string.IsNullOrEmpty(MainContent) ? "" : " | " + MainContent);
            foreach (var l in m_links) text += "\n  [" + l.id + "] " + l.text;
            Shown.Add(text);
            Console.WriteLine(text);
            // Revit shows a modal dialog and returns the user's choice; here the answer is the
            // default button, else the first command link, else the first of Ok, Yes, Retry, No,
            // Cancel set in CommonButtons, else Close, so Yes|No with no default answers Yes.
            TaskDialogResult answer = DefaultButton != TaskDialogResult.None ? DefaultButton
                : m_links.Count > 0 ? (TaskDialogResult)m_links[0].id
                : CommonButtons.HasFlag(TaskDialogCommonButtons.Ok) ? TaskDialogResult.Ok
                : CommonButtons.HasFlag(TaskDialogCommonButtons.Yes) ? TaskDialogResult.Yes
                : CommonButtons.HasFlag(TaskDialogCommonButtons.Retry) ? TaskDialogResult.Retry
                : CommonButtons.HasFlag(TaskDialogCommonButtons.No) ? TaskDialogResult.No
                : CommonButtons.HasFlag(TaskDialogCommonButtons.Cancel) ? TaskDialogResult.Cancel : TaskDialogResult.Close;
            Console.WriteLine("[TaskDialog] answered " + answer);
            return answer;
        }
        public static TaskDialogResult Show(string title, string mainInstruction) => new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons)
            => new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons }.Show();
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton)
            => new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons, DefaultButton = defaultButton }.Show();
        public void Dispose() { }
    }
}
