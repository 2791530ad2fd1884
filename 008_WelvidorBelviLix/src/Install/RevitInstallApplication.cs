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
    }
}
