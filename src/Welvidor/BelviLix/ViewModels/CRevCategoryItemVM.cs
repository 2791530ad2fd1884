using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// A category (a BuiltInCategory's value) or a part class in a list of categories to choose
    /// from. Two items of the same id are the same category, so a copy of an item stands for it.
    /// </summary>
    public class CRevCategoryItemVM : SimpleItemVM
    {
        public CRevCategoryItemVM(string name, long id) : base(name, id)
        {
        }

        public override object Clone()
        {
            CRevCategoryItemVM clone = new CRevCategoryItemVM(Text1, Id);
            CloneTo(clone);
            return clone;
        }

        public override bool Equals(object obj)
        {
            return obj is CRevCategoryItemVM other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
