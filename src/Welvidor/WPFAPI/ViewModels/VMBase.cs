using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Welvidor.WPFAPI.ViewModels.Utils;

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
        /// items stay quiet while the lists are filled. A view model that sets it decides for itself.
        /// </summary>
        public bool InUse
        {
            get { return m_inUse ?? sm_windowsInUse > 0; }
            set { m_inUse = value; }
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

        protected void NotifyPropertyChanged(string name)
        {
            OnPropertyChanged(name);
        }

        /// <summary>
        /// True when no value the view model holds reports an error.
        /// </summary>
        protected bool ValidateProperties()
        {
            return System.Linq.Enumerable.All(System.Linq.Enumerable.OfType<IDataErrorInfo>(m_values.Values), v => string.IsNullOrEmpty(v.Error));
        }

        /// <summary>
        /// The values of the restorable properties, a nested one's as its own state.
        /// </summary>
        public VMState GetRestorableState(string restorableVersion)
        {
            VMState state = new VMState(restorableVersion);
            foreach (var property in restorableProperties())
            {
                object value = property.Key.GetValue(this);
                state.Values[property.Key.Name] = property.Value.IsNested ? (value as VMBase)?.GetRestorableState(restorableVersion) : value;
            }
            return state;
        }

        /// <summary>
        /// Gives the restorable properties the values of a state kept under the same version.
        /// </summary>
        public virtual void ApplyRestorableState(VMState state, string restorableVersion)
        {
            if (state == null || state.Version != restorableVersion)
            {
                return;
            }
            foreach (var property in restorableProperties())
            {
                object value;
                if (!state.Values.TryGetValue(property.Key.Name, out value))
                {
                    continue;
                }
                if (property.Value.IsNested)
                {
                    (property.Key.GetValue(this) as VMBase)?.ApplyRestorableState(value as VMState, restorableVersion);
                }
                else if (property.Key.SetMethod != null)
                {
                    property.Key.SetValue(this, value);
                }
            }
        }

        private IEnumerable<KeyValuePair<System.Reflection.PropertyInfo, RestorablePropertyAttribute>> restorableProperties()
        {
            foreach (System.Reflection.PropertyInfo property in GetType().GetProperties())
            {
                RestorablePropertyAttribute attribute = (RestorablePropertyAttribute)Attribute.GetCustomAttribute(property, typeof(RestorablePropertyAttribute));
                if (attribute != null)
                {
                    yield return new KeyValuePair<System.Reflection.PropertyInfo, RestorablePropertyAttribute>(property, attribute);
                }
            }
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

        private bool? m_inUse;
    }
}
