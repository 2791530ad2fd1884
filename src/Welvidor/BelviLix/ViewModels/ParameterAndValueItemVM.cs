using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A parameter's name and its value as text.
    /// </summary>
    public class ParameterAndValueItemVM : VMBase
    {
        public ParameterAndValueItemVM(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
