using System;
using System.ComponentModel;

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// An input field: its value, the value as text, and whether the validator accepts it. The
    /// validator runs on each new value; its message, or the field's default error text, is shown
    /// while the value is not valid.
    /// </summary>
    public class InputFieldVM<T> : VMBase, IDataErrorInfo
    {
        public delegate bool ValidationDelegate(T value, out string error);

        public event EventHandler ValueChanged;

        public InputFieldVM(string errorText, ValidationDelegate validation)
        {
            m_errorText = errorText;
            m_validation = validation;
            IsValueValid = true;
        }

        public T Value
        {
            get => PropertyValue(() => Value);
            set
            {
                string error = null;
                IsValueValid = m_validation == null || m_validation(value, out error);
                ErrorText = IsValueValid ? null : (string.IsNullOrEmpty(error) ? m_errorText : error);
                SetPropertyValue(() => Value, value);
                OnPropertyChanged("ValueString");
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string ValueString
        {
            get { return Value == null ? string.Empty : Convert.ToString(Value, System.Globalization.CultureInfo.CurrentCulture); }
            set { Value = (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.CurrentCulture); }
        }

        public bool IsValueValid { get => PropertyValue(() => IsValueValid); private set => SetPropertyValue(() => IsValueValid, value); }

        public string ErrorText { get => PropertyValue(() => ErrorText); private set => SetPropertyValue(() => ErrorText, value); }

        string IDataErrorInfo.Error => ErrorText;

        string IDataErrorInfo.this[string columnName] => columnName == "Value" || columnName == "ValueString" ? ErrorText : null;

        private readonly string m_errorText;

        private readonly ValidationDelegate m_validation;
    }
}
