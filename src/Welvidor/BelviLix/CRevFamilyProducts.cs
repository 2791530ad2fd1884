using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The product families of one category, generalized for handing the project over: by the
    /// generalizer settings their families and types get plain names ("category n", "Type n") and
    /// their types and instances lose manufacturer data and links.
    /// </summary>
    class CRevFamilyProducts
    {
        public CRevFamilyProducts(Document doc, BuiltInCategory cat)
        {
            m_document = doc;
            m_category = cat;
            m_settings = new CRevGeneralizerSettings();
        }

        /// <summary>
        /// Whether the electrical product data (product and information links, manufacturer) is
        /// cleared too.
        /// </summary>
        protected bool isRemoveAllZallanexElectricData
        {
            get { return m_settings.removeAllZallanexElectricData; }
        }

        /// <summary>
        /// Generalizes each family of the category, in the open transaction, and tells generalized
        /// of each; a family or type that can't take its new name is noted in failed with the
        /// reason.
        /// </summary>
        public void generalize(CRevGeneralizerSettings settings, Action<Family> generalized, Dictionary<long, string> failed)
        {
            m_settings = settings;
            String categoryName = Category.GetCategory(m_document, m_category)?.Name ?? m_category.ToString();
            List<Family> families = new FilteredElementCollector(m_document).OfClass(typeof(Family)).Cast<Family>()
                .Where(f => f.FamilyCategory?.BuiltInCategory == m_category).OrderBy(f => f.Id.Value).ToList();
            int familyNumber = 0;
            foreach (Family family in families)
            {
                familyNumber++;
                if (m_settings.renameFamilyNames)
                {
                    rename(family, categoryName + " " + familyNumber, failed);
                }
                List<ElementId> typeIds = family.GetFamilySymbolIds().OrderBy(id => id.Value).ToList();
                int typeNumber = 0;
                foreach (ElementId typeId in typeIds)
                {
                    ElementType type = m_document.GetElement(typeId) as ElementType;
                    typeNumber++;
                    if (m_settings.renameTypeNames)
                    {
                        rename(type, "Type " + typeNumber, failed);
                    }
                    clearTypeParameters(type);
                }
                foreach (Element instance in new FilteredElementCollector(m_document).OfClass(typeof(FamilyInstance)).Where(i => typeIds.Contains(i.GetTypeId())))
                {
                    clearInstanceParameters(instance);
                }
                generalized(family);
            }
        }

        /// <summary>
        /// Clears the type's manufacturer and model when manufacturer data is removed, and its
        /// product data as an instance's.
        /// </summary>
        /// <param name="type">Data</param>
        /// <returns>true or false</returns>
        protected virtual bool clearTypeParameters(ElementType type)
        {
            if (type == null || !type.IsValidObject)
            {
                return false;
            }
            using (CElementParameters parameters = new CElementParameters(type))
            {
                if (m_settings.removeManufacturerData || m_settings.removeAllManufacturerData)
                {
                    parameters.resetValue(BuiltInParameter.ALL_MODEL_MANUFACTURER);
                    parameters.resetValue(BuiltInParameter.ALL_MODEL_MODEL);
                }
            }
            clearProductData(type);
            return true;
        }

        /// <summary>
        /// Clears the BelviLix manufacturer when all manufacturer data is removed, and the product
        /// and information links when links are removed.
        /// </summary>
        /// <param name="instance">Data</param>
        /// <returns>true or false</returns>
        protected virtual bool clearInstanceParameters(Element instance)
        {
            if (instance == null || !instance.IsValidObject)
            {
                return false;
            }
            clearProductData(instance);
            return true;
        }

        private void clearProductData(Element element)
        {
            using (CElementParameters parameters = new CElementParameters(element))
            {
                if (m_settings.removeAllManufacturerData)
                {
                    parameters.resetValue(CSharedParamId.ManufacturerParamId);
                }
                if (m_settings.removeAllURLLinks)
                {
                    parameters.resetValue(CSharedParamId.ProductURLParamId);
                    parameters.resetValue(CSharedParamId.ProductInformationURLParamId);
                }
            }
        }

        private static void rename(Element element, String name, Dictionary<long, string> failed)
        {
            try
            {
                element.Name = name;
            }
            catch (Exception e)
            {
                failed[element.Id.Value] = e.Message;
            }
        }

        private readonly Document m_document;
        private readonly BuiltInCategory m_category;
        private CRevGeneralizerSettings m_settings;
    }
}
