// Revit's stand-in: tags of Autodesk.Revit.DB (IndependentTag) and the preview image of an element type.
using System.Collections.Generic;
using System.Drawing;

namespace Autodesk.Revit.DB
{
    public enum TagOrientation { Horizontal, Vertical, AnyModelDirection }

    /// <summary>A tag in a view on one element; its category is its tag type's, its name its type's name.</summary>
    public partial class IndependentTag : Element
    {
        public static IndependentTag Create(Document document, ElementId symbolId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            document.checkModifiable();
            Element symbol = document.GetElement(symbolId) as FamilySymbol ?? throw new Exceptions.ArgumentException("The tag type " + symbolId + " does not exist.");
            IndependentTag tag = new IndependentTag { m_category = symbol.m_category, m_typeId = symbolId, OwnerViewId = ownerDBViewId, Location = new LocationPoint(pnt) };
            tag.m_props["tagged"] = referenceToTag.ElementId.Value;
            document.addElement(tag, "");
            return tag;
        }
        public override string Name => Document?.GetElement(m_typeId)?.Name ?? base.Name;
        public ISet<ElementId> GetTaggedLocalElementIds() => new HashSet<ElementId> { new ElementId((long)m_props["tagged"]) };
    }

    public partial class ElementType
    {
        /// <summary>A plain picture of the type: its name in a frame on white, of the size asked for.</summary>
        public Bitmap GetPreviewImage(Size size)
        {
            Bitmap image = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 9))
            {
                g.Clear(System.Drawing.Color.White);
                g.DrawRectangle(Pens.Black, 2, 2, size.Width - 5, size.Height - 5);
                g.DrawString(Name, font, Brushes.Black, new RectangleF(6, 6, size.Width - 12, size.Height - 12));
            }
            return image;
        }
    }
}
