using System;
using Autodesk.Revit.DB;
using BelviLix.Plugins.Features1.UI.Models;

namespace NorroVan.Models
{
    /// <summary>
    /// A row of a project wizard page: an element of the project, or of a linked model to copy from,
    /// with its name, pin (IsEnable is unpinned) and the state of its edits.
    /// </summary>
    public class BaseData : NotifyPropertyChanged
    {
        private string m_name;
        private bool m_isChecked;
        private bool m_isEnable = true;

        public virtual string Name
        {
            get => m_name;
            set
            {
                if (CheckIsNameUniquePredicate != null && !CheckIsNameUniquePredicate(this, value))
                {
                    OnPropertyChanged();
                    return;
                }
                m_name = value;
                IsEdited = Element != null && IsCurrent && Element.Name != value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the name without its check.
        /// </summary>
        protected void setNameQuiet(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// Asked before a new name is taken; false refuses it.
        /// </summary>
        public Func<BaseData, string, bool> CheckIsNameUniquePredicate { get; set; }

        /// <summary>
        /// Chosen in the copy from a linked model; a change is told to UpdateMultiChecked.
        /// </summary>
        public bool IsChecked
        {
            get => m_isChecked;
            set
            {
                m_isChecked = value;
                OnPropertyChanged();
                UpdateMultiChecked?.Invoke(value);
            }
        }

        public Action<bool> UpdateMultiChecked { get; set; }

        /// <summary>
        /// Unpinned: the row may be changed and removed.
        /// </summary>
        public bool IsEnable
        {
            get => m_isEnable;
            set { m_isEnable = value; OnPropertyChanged(); }
        }

        public bool DefaultEnable { get; set; } = true;

        public bool IsDeleted { get; set; }

        public bool IsEdited { get; set; }

        /// <summary>
        /// The element is the project's own, not a linked model's.
        /// </summary>
        public bool IsCurrent { get; set; } = true;

        public bool IsNewlyAdded { get; set; }

        public Element Element { get; set; }

        public RevitLinkInstance LinkInstance { get; set; }

        public Document LinkDoc { get; set; }

        public Transform Transform { get; set; }

        /// <summary>
        /// Takes an element of a linked model: the row is the link's, pinned as the element is.
        /// </summary>
        public virtual void SetOtherData(RevitLinkInstance linkInstance, Element element)
        {
            LinkInstance = linkInstance;
            LinkDoc = linkInstance.GetLinkDocument();
            Transform = linkInstance.GetTransform();
            Element = element;
            IsCurrent = false;
            IsEnable = DefaultEnable = !element.Pinned;
        }

        /// <summary>
        /// Takes an element of the project.
        /// </summary>
        protected void setCurrent(Element element)
        {
            Element = element;
            m_name = element?.Name;
            IsCurrent = true;
            IsEnable = DefaultEnable = !(element?.Pinned ?? false);
        }
    }
}
