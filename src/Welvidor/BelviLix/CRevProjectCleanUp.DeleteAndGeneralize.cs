/*
 * Deletes chosen elements and generalizes the product families of a fixed set of categories, each
 * run inside one transaction of m_document. Both methods record failures in the shared m_failed
 * map, keyed by element id with a reason. Each judges success by whether that map grew during the
 * call, so entries left from earlier calls stay and don't turn a later result false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    partial class CRevProjectCleanUp
    {
        /// <summary>
        /// Deletes the elements in one transaction; one that can't be deleted is noted in failed
        /// with the reason. False when any failed.
        /// </summary>
        public bool deleteElements(List<Element> elements)
        {
            // The count before the loop is the baseline; the map is never cleared here.
            int failedBefore = m_failed.Count;
            using (Transaction transaction = new Transaction(m_document, "deleting elements"))
            {
                transaction.Start();
                foreach (Element element in elements)
                {
                    // The id is read before the delete so the catch can key the failure without
                    // touching the element again.
                    long id = element.Id.Value;
                    try
                    {
                        m_document.Delete(element.Id);
                    }
                    catch (Exception e)
                    {
                        // One failing delete doesn't stop the loop; the rest are still deleted.
                        m_failed[id] = e.Message;
                    }
                }
                // Committed even when some deletes failed, so the successful ones are kept.
                transaction.Commit();
            }
            return m_failed.Count == failedBefore;
        }

        /// <summary>
        /// Generalizes the product families of the project by the settings, in one transaction, and
        /// raises itemGeneralized for each family. False when a family or type could not be
        /// renamed.
        /// </summary>
        public bool generalizeItems(CRevGeneralizerSettings settings)
        {
            int failedBefore = m_failed.Count;
            using (Transaction transaction = new Transaction(m_document, "generalizing products"))
            {
                transaction.Start();
                foreach (BuiltInCategory category in sm_productCategories)
                {
                    // Electrical categories get CRevElectricalProducts, the rest the plain
                    // CRevFamilyProducts.
                    CRevFamilyProducts products = sm_electricalCategories.Contains(category)
                        ? new CRevElectricalProducts(m_document, category) : new CRevFamilyProducts(m_document, category);
                    products.generalize(settings, family => raise_itemGeneralized(family, m_dmyArgs), m_failed);
                }
                transaction.Commit();
            }
            return m_failed.Count == failedBefore;
        }

        private static readonly BuiltInCategory[] sm_electricalCategories =
        {
            BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_LightingFixtures,
            BuiltInCategory.OST_LightingDevices, BuiltInCategory.OST_FireAlarmDevices, BuiltInCategory.OST_CommunicationDevices,
            BuiltInCategory.OST_DataDevices, BuiltInCategory.OST_SecurityDevices, BuiltInCategory.OST_TelephoneDevices,
            BuiltInCategory.OST_NurseCallDevices, BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_ConduitFitting
        };

        /// <summary>
        /// Built from sm_electricalCategories, which must stay declared above this field so it is
        /// initialized first; otherwise Concat would get null. Holds 20 categories.
        /// </summary>
        private static readonly BuiltInCategory[] sm_productCategories = new[]
        {
            BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_DuctTerminal,
            BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory,
            BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_Sprinklers
        }.Concat(sm_electricalCategories).ToArray();
    }
}
