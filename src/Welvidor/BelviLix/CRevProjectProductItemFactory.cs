/*
 * Builds the product tree of a document from a fixed list of twenty categories. createItems walks
 * them in list order, asks fetchElementsOfCategory for each category's elements and
 * createProductItem for a node per element, and keeps only categories that got a node. The
 * creating, grouping and fetching steps are virtual so a subclass can change them; the base makes
 * a family node with one child per family type. Instance checks and the family lookup go through
 * one CRevFamilyTreeManager, made for the document in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Makes the tree of a project's products: a node for each product category that has
    /// products, a family under it, the family's types under the family.
    /// </summary>
    public abstract class CRevProjectProductItemFactory
    {
        protected CRevProjectProductItemFactory(Document doc)
        {
            m_document = doc;
            m_familyTreeManager = new CRevFamilyTreeManager(doc);
        }

        public List<CRevProjectItem> createItems()
        {
            List<CRevProjectItem> items = new List<CRevProjectItem>();
            foreach (BuiltInCategory category in sm_categories)
            {
                // The name is null when the document has no such category; the item is still made.
                CRevProjectCategoryItem categoryItem = createCategoryItem((long)category, Category.GetCategory(m_document, category)?.Name);
                foreach (Element element in fetchElementsOfCategory(category))
                {
                    CRevProjectItem item = createProductItem(element);
                    // Elements that createProductItem rejects come back null and are skipped.
                    if (item != null)
                    {
                        categoryItem.addChild(item);
                    }
                }
                // A category with no product nodes is left out of the tree.
                if (categoryItem.children.Count > 0)
                {
                    items.Add(categoryItem);
                }
            }
            return items;
        }

        protected CRevFamilyTreeManager familyTreeManager
        {
            get { return m_familyTreeManager; }
        }

        protected virtual CRevProjectCategoryItem createCategoryItem(long id, string name)
        {
            return new CRevProjectCategoryItem(id, name);
        }

        /// <summary>
        /// A family with its types under it; null for an element that is no family or a family
        /// without types.
        /// </summary>
        protected virtual CRevProjectItem createProductItem(Element elem)
        {
            Family family = elem as Family;
            // A family without types gets no node, so a category holding only such families drops
            // out too.
            if (family == null || !family.HasSymbols())
            {
                return null;
            }
            // The family counts as having instances when any of its types has one.
            CRevProjectProductItem item = new CRevProjectProductItem(family, family.Symbols().Any(familyTreeManager.HasInstance));
            foreach (CRevProjectProductItem product in createGroupedProducts(family))
            {
                item.addChild(product);
            }
            return item;
        }

        /// <summary>
        /// The products of a family: a product a type.
        /// </summary>
        protected virtual List<CRevProjectProductItem> createGroupedProducts(Element elem)
        {
            // Casts to Family, so an override of createProductItem that passes another element
            // would throw here; the base only calls it after its Family check.
            return ((Family)elem).Symbols().Select(symbol => new CRevProjectProductItem(symbol, familyTreeManager.HasInstance(symbol))).ToList();
        }

        protected virtual List<Element> fetchElementsOfCategory(BuiltInCategory cat)
        {
            // Delegates to the tree manager, passing the document again.
            return familyTreeManager.Families(m_document, cat).Cast<Element>().ToList();
        }

        protected readonly Document m_document;

        private readonly CRevFamilyTreeManager m_familyTreeManager;

        /// <summary>
        /// The categories of the products BelviLix designs with.
        /// </summary>
        private static readonly BuiltInCategory[] sm_categories =
        {
            BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctTerminal,
            BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_Sprinklers,
            BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_LightingFixtures, BuiltInCategory.OST_LightingDevices,
            BuiltInCategory.OST_CommunicationDevices, BuiltInCategory.OST_DataDevices, BuiltInCategory.OST_FireAlarmDevices, BuiltInCategory.OST_NurseCallDevices,
            BuiltInCategory.OST_SecurityDevices, BuiltInCategory.OST_TelephoneDevices, BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_ConduitFitting
        };
    }
}
