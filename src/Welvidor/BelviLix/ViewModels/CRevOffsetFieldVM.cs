using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// An offset in millimetres as the user gives it: measured from the origin Offset (the level's
    /// elevation when heights are absolute, else 0).
    /// </summary>
    public class CRevOffsetFieldVM : InputFieldVM<int>
    {
        public CRevOffsetFieldVM(string errorText) : base(errorText, null)
        {
        }

        /// <summary>
        /// The origin the value is measured from, in millimetres.
        /// </summary>
        public int Offset { get => PropertyValue(() => Offset); set => SetPropertyValue(() => Offset, value); }

        /// <summary>
        /// The value above the level.
        /// </summary>
        public double ValueRelativeToOffset
        {
            get { return Value - Offset; }
        }
    }
}
