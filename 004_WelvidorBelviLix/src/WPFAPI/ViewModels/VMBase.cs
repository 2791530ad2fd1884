using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// Base of the view models: keeps each property's value by name and tells the view when one
    /// changes. A property never set reads as its type's default.
    /// </summary>
    public class VMBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True while a window shows a view model: a window's view model is in use from its load to
        /// its close, and so are the item view models it holds. Before that, change handlers of the
        /// items stay quiet while the lists are filled.
        /// </summary>
        public bool InUse
        {
            get { return sm_windowsInUse > 0; }
        }

        protected T PropertyValue<T>(string name)
        {
            object value;
            if (m_values.TryGetValue(name, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        protected T PropertyValue<T>(Expression<Func<T>> property)
        {
            return PropertyValue<T>(propertyName(property));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one.
        /// </summary>
        protected void SetPropertyValue<T>(string name, T value)
        {
            object old;
            if (m_values.TryGetValue(name, out old) && Equals(old, value))
            {
                return;
            }
            m_values[name] = value;
            OnPropertyChanged(name);
        }

        protected void SetPropertyValue<T>(Expression<Func<T>> property, T value)
        {
            SetPropertyValue(propertyName(property), value);
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        internal static void windowInUse(bool inUse)
        {
            sm_windowsInUse += inUse ? 1 : -1;
        }

        private static string propertyName<T>(Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }

        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        private static int sm_windowsInUse;
    }
}
