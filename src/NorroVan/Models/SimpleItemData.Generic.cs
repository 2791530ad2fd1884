using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NorroVan.Models
{
    /// <summary>
    /// An item that wraps a value: an element shows its name, other items their Text1, else the
    /// value itself. A new value is refused when IsUniqueCheck says no; a taken value tells
    /// UpdateStatus and UpdateAssociated.
    /// </summary>
    public class SimpleItemData<T> : SimpleItemData
    {
        private T m_data;
        private readonly T m_initialData;
        private bool m_isSelected;

        public SimpleItemData(T data)
        {
            m_data = data;
            m_initialData = data;
        }

        public T Data
        {
            get => m_data;
            set
            {
                if (EqualityComparer<T>.Default.Equals(m_data, value))
                {
                    return;
                }
                if (IsUniqueCheck != null && !IsUniqueCheck(value))
                {
                    OnPropertyChanged(nameof(Data));
                    return;
                }
                m_data = value;
                OnPropertyChanged(nameof(Data));
                OnPropertyChanged(nameof(Display));
                UpdateStatus?.Invoke(IsChanged);
                UpdateAssociated?.Invoke(this);
            }
        }

        public string Text1 { get; set; }

        public override string Display => m_data is Element element ? element.Name : Text1 ?? m_data?.ToString();

        public bool IsSelected
        {
            get => m_isSelected;
            set { m_isSelected = value; OnPropertyChanged(); }
        }

        public bool IsEditable { get; set; } = true;

        public bool IsChanged => !EqualityComparer<T>.Default.Equals(m_data, m_initialData);

        /// <summary>
        /// Told the item after its value changed, to carry the change to related items.
        /// </summary>
        public Action<SimpleItemData<T>> UpdateAssociated { get; set; }

        public Predicate<T> IsUniqueCheck { get; set; }

        /// <summary>
        /// Gives the other item this item's handlers and returns it.
        /// </summary>
        public SimpleItemData DuplicateTo(SimpleItemData target)
        {
            if (target is SimpleItemData<T> item)
            {
                item.IsUniqueCheck = IsUniqueCheck;
                item.UpdateAssociated = UpdateAssociated;
                item.UpdateStatus = UpdateStatus;
                item.IsEditable = IsEditable;
            }
            return target;
        }

        public override Type GetDataType() => m_data == null ? null : typeof(T);

        public override object GetData() => m_data;

        public override string ToString() => Display;
    }
}
