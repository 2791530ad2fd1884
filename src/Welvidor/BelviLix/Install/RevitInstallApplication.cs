/*
 * Discipline-specific product install commands. The abstract base asks the user to pick a family
 * instance whose category belongs to the subclass's discipline. It builds an installer from that
 * instance's type and prompts for placements repeatedly until the user cancels. The three
 * subclasses differ only in the discipline they return, which chooses the category list in
 * disciplineCategories. The command reports success when at least one prompt completed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix.Install
{
    /// <summary>
    /// Product install base class.
    /// </summary>
    public abstract class CExtProductInstall : CExtBaseCommand
    {
        /// <summary>
        /// Each product install command gives the view discipline it works in.
        /// </summary>
        protected abstract ViewDiscipline defaultDiscipline { get; }

        /// <summary>
        /// The user picks a product of the command's discipline like the ones to install, then the
        /// points where one each is installed, until Esc.
        /// </summary>
        private protected override bool performCommandTasks()
        {
            BuiltInCategory[] categories = disciplineCategories(defaultDiscipline);
            // The filter accepts only family instances whose category is in the discipline's list.
            // Cancelling this pick throws and ends the command before anything is installed.
            Reference reference = m_uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element,
                new Features.Common.ElementPredicateFilter(e => e is FamilyInstance && System.Array.IndexOf(categories, e.Category.BuiltInCategory) >= 0),
                CRevString.localStr(74550, "Select a product like the ones to install"));
            // The installer is built from the picked instance's family type rather than from the
            // instance itself.
            CRevProductInstaller installer = new CRevProductInstaller(m_uiDocument, new CRevProduct(((FamilyInstance)m_document.GetElement(reference)).Symbol));
            int count = 0;
            try
            {
                // This loop has no exit of its own. It ends only when promptToInstall throws
                // OperationCanceledException, as Esc does. Any other exception leaves the method.
                while (true)
                {
                    installer.promptToInstall();
                    // A placement is counted only after promptToInstall returns, so the cancelled
                    // final prompt is not counted.
                    count++;
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            // For example, two placements followed by Esc give a count of 2 and true, while Esc at
            // the first prompt gives 0 and false.
            return count > 0;
        }

        /// <summary>
        /// The categories of the products of a discipline.
        /// </summary>
        internal static BuiltInCategory[] disciplineCategories(ViewDiscipline discipline)
        {
            // Any discipline other than Mechanical or Plumbing, Electrical included, gets the
            // electrical and device categories. Mechanical equipment appears in both the
            // Mechanical and Plumbing lists.
            switch (discipline)
            {
                case ViewDiscipline.Mechanical:
                    return new[] { BuiltInCategory.OST_DuctTerminal, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_MechanicalEquipment };
                case ViewDiscipline.Plumbing:
                    return new[] { BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_Sprinklers, BuiltInCategory.OST_MechanicalEquipment };
                default:
                    return new[] { BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_LightingFixtures, BuiltInCategory.OST_LightingDevices,
                        BuiltInCategory.OST_CommunicationDevices, BuiltInCategory.OST_DataDevices, BuiltInCategory.OST_FireAlarmDevices, BuiltInCategory.OST_SecurityDevices,
                        BuiltInCategory.OST_TelephoneDevices, BuiltInCategory.OST_NurseCallDevices };
            }
        }
    }

    /// <summary>
    /// The ventilation, piping and electrical install classes carry identical attributes, including
    /// the same command id and duct terminal content, so they differ only in class.
    /// </summary>
    [ARevDatasetDemand(true),
    ARevDatasetSaveDemand(true, 21351),
    ARevPropertyArray(PropertyArrayId.BelviLixViewInfoId, PropertyArrayId.BelviLixProjectInfoId),
    ARevVirtualDbContentId(VirtualDataContentId.DuctTerminal),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitCommandInstallMVent)]
    public class CExtVentilationProductInstall : CExtProductInstall
    {
        /// <summary>
        /// Limits the pick to duct terminals, duct accessories and mechanical equipment.
        /// </summary>
        protected override ViewDiscipline defaultDiscipline
        {
            get { return ViewDiscipline.Mechanical; }
        }
    }

    [ARevDatasetDemand(true),
    ARevDatasetSaveDemand(true, 21351),
    ARevPropertyArray(PropertyArrayId.BelviLixViewInfoId, PropertyArrayId.BelviLixProjectInfoId),
    ARevVirtualDbContentId(VirtualDataContentId.DuctTerminal),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitCommandInstallMVent)]
    public class CExtPipingProductInstall : CExtProductInstall
    {
        /// <summary>
        /// Limits the pick to plumbing fixtures, pipe accessories, sprinklers and mechanical
        /// equipment.
        /// </summary>
        protected override ViewDiscipline defaultDiscipline
        {
            get { return ViewDiscipline.Plumbing; }
        }
    }

    [ARevDatasetDemand(true),
    ARevDatasetSaveDemand(true, 21351),
    ARevPropertyArray(PropertyArrayId.BelviLixViewInfoId, PropertyArrayId.BelviLixProjectInfoId),
    ARevVirtualDbContentId(VirtualDataContentId.DuctTerminal),
    Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual),
    Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.NoCommandData),
    Command.CommandId(Command.CommandId.RevitCommandInstallMVent)]
    public class CExtElectricalProductInstall : CExtProductInstall
    {
        /// <summary>
        /// Electrical has no case of its own and reaches the default branch of
        /// disciplineCategories.
        /// </summary>
        protected override ViewDiscipline defaultDiscipline
        {
            get { return ViewDiscipline.Electrical; }
        }
    }
}
