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
            IsEnabled = true;
        }

        /// <summary>
        /// A field that starts with the value, unchecked; the value is also its default.
        /// </summary>
        public InputFieldVM(string errorText, ValidationDelegate validation, T value) : this(errorText, validation)
        {
            DefaultValue = value;
            SetValueInternal(value);
        }

        public T Value
        {
            get => PropertyValue(() => Value);
            set
            {
                validate(value);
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

        /// <summary>
        /// The value the field started with.
        /// </summary>
        public T DefaultValue { get; private set; }

        public bool IsEnabled { get => PropertyValue(() => IsEnabled); set => SetPropertyValue(() => IsEnabled, value); }

        /// <summary>
        /// Sets the value without checking it and without raising ValueChanged.
        /// </summary>
        public void SetValueInternal(T value)
        {
            SetPropertyValue(() => Value, value);
            OnPropertyChanged("ValueString");
        }

        /// <summary>
        /// Checks the value again, as what the validator reads may have changed.
        /// </summary>
        public void ForceValidation()
        {
            validate(Value);
        }

        private void validate(T value)
        {
            string error = null;
            IsValueValid = m_validation == null || m_validation(value, out error);
            ErrorText = IsValueValid ? null : (string.IsNullOrEmpty(error) ? m_errorText : error);
        }

        string IDataErrorInfo.Error => ErrorText;

        string IDataErrorInfo.this[string columnName] => columnName == "Value" || columnName == "ValueString" ? ErrorText : null;

        private readonly string m_errorText;

        private readonly ValidationDelegate m_validation;
    }
}
