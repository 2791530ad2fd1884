using System;
using Welvidor.WPFAPI.Utils;

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// A list item: its texts, an id, a number and whether it is selected and enabled. Items sort by
    /// their first text in natural order ("Level 2" before "Level 10").
    /// </summary>
    public class SimpleItemVM : VMBase, IComparable
    {
        public SimpleItemVM()
        {
            IsEnabled = true;
        }

        public SimpleItemVM(bool isSelected) : this()
        {
            IsSelected = isSelected;
        }

        public SimpleItemVM(string text1) : this()
        {
            Text1 = text1;
        }

        public SimpleItemVM(string text1, long id) : this(text1)
        {
            Id = id;
        }

        public SimpleItemVM(string text1, string text2) : this(text1)
        {
            Text2 = text2;
        }

        public long Id { get => PropertyValue(() => Id); set => SetPropertyValue(() => Id, value); }

        public string Text1 { get => PropertyValue(() => Text1); set => SetPropertyValue(() => Text1, value); }

        public string Text2 { get => PropertyValue(() => Text2); set => SetPropertyValue(() => Text2, value); }

        public string Text3 { get => PropertyValue(() => Text3); set => SetPropertyValue(() => Text3, value); }

        public double ValueDouble { get => PropertyValue(() => ValueDouble); set => SetPropertyValue(() => ValueDouble, value); }

        public int Role { get => PropertyValue(() => Role); set => SetPropertyValue(() => Role, value); }

        public bool IsSelected { get => PropertyValue(() => IsSelected); set => SetPropertyValue(() => IsSelected, value); }

        public bool IsEnabled { get => PropertyValue(() => IsEnabled); set => SetPropertyValue(() => IsEnabled, value); }

        public string Description { get => PropertyValue(() => Description); set => SetPropertyValue(() => Description, value); }

        public int CompareTo(object obj)
        {
            return sm_comparer.Compare(Text1, (obj as SimpleItemVM)?.Text1);
        }

        public override string ToString()
        {
            return Text1;
        }

        /// <summary>
        /// Whether the item is the active one of its list, as the chosen parameter of a parameter list.
        /// </summary>
        public bool IsActive { get => PropertyValue(() => IsActive); set => SetPropertyValue(() => IsActive, value); }

        /// <summary>
        /// A new item with this item's values.
        /// </summary>
        public virtual object Clone()
        {
            SimpleItemVM clone = new SimpleItemVM();
            CloneTo(clone);
            return clone;
        }

        /// <summary>
        /// Gives the other item this item's values, its id included.
        /// </summary>
        protected void CloneTo(SimpleItemVM other)
        {
            other.Id = Id;
            other.Text1 = Text1;
            other.Text2 = Text2;
            other.Text3 = Text3;
            other.ValueDouble = ValueDouble;
            other.Role = Role;
            other.IsSelected = IsSelected;
            other.IsEnabled = IsEnabled;
            other.IsActive = IsActive;
            other.Description = Description;
        }

        private static readonly NaturalStringOrderComparer sm_comparer = new NaturalStringOrderComparer();
    }
}
