// Revit's stand-in: loading a family file into a project (Document.LoadFamily). A family file here is a
// model file (JSON, "family": true) holding the family and its types; the family takes the file's name.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>Loads the family of the file, named after the file; false when a family of that name is loaded already.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            checkModifiable();
            family = null;
            string name = Path.GetFileNameWithoutExtension(filename);
            if (m_elements.Values.OfType<Family>().Any(f => f.Name == name))
            {
                return false;
            }
            if (!File.Exists(filename)) throw new Exceptions.ArgumentException("The family file does not exist: " + filename);
            family = copyFamily(ModelFile.Load(Application, filename), name);
            return true;
        }

        /// <summary>Adds the family of the family document, with its types, under the name.</summary>
        internal Family copyFamily(Document source, string name)
        {
            Family owner = source.OwnerFamily ?? throw new Exceptions.ArgumentException("The file holds no family.");
            Family family = new Family { m_category = owner.m_category };
            addElement(family, name);
            foreach (FamilySymbol symbol in source.m_elements.Values.OfType<FamilySymbol>())
            {
                FamilySymbol copy = new FamilySymbol { m_category = symbol.m_category };
                copy.m_props = new Dictionary<string, object>(symbol.m_props) { ["family"] = family.Id.Value };
                foreach (Parameter p in symbol.m_params)
                    copy.AddParameter(p.Definition.Name, p.StorageType, p.m_value, p.GUID, ((InternalDefinition)p.Definition).BuiltInParameter);
                addElement(copy, symbol.Name);
            }
            return family;
        }
    }
}
