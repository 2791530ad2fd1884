// Revit's stand-in: a linked Revit model (Autodesk.Revit.DB.RevitLinkInstance). Its props "path" names the
// linked model file, relative to the host model's folder; its point and rotation place the link.
using System.IO;

namespace Autodesk.Revit.DB
{
    public partial class RevitLinkInstance : Element
    {
        private Document m_linkDocument;

        /// <summary>The linked model, read once; null when its file is not there (an unloaded link).</summary>
        public Document GetLinkDocument()
        {
            if (m_linkDocument == null && m_props.TryGetValue("path", out object p))
            {
                string path = Path.Combine(Path.GetDirectoryName(Document.PathName) ?? "", (string)p);
                if (File.Exists(path)) { m_linkDocument = ModelFile.Load(Document.Application, path); m_linkDocument.IsLinked = true; }
            }
            return m_linkDocument;
        }

        /// <summary>From the linked model's coordinates to the host's: the link's rotation about Z, then its point.</summary>
        public Transform GetTotalTransform()
        {
            LocationPoint location = Location as LocationPoint;
            if (location == null)
                return Transform.CreateTranslation(m_props.TryGetValue("offset", out object o) && o is System.Collections.Generic.List<object> l ? new XYZ((double)l[0], (double)l[1], (double)l[2]) : XYZ.Zero);
            Transform t = Transform.CreateRotation(XYZ.BasisZ, location.Rotation);
            t.Origin = location.Point;
            return t;
        }
    }
}
