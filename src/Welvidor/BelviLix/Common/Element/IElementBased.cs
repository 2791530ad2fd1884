namespace Welvidor.BelviLix.Common.Element
{
    /// <summary>
    /// An object that stands for an element of the model.
    /// </summary>
    public interface IElementBased
    {
        /// <summary>
        /// Gets the element
        /// </summary>
        Autodesk.Revit.DB.Element ApiElement { get; }
    }
}
