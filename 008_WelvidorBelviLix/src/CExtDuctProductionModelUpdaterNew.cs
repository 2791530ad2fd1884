using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Access;
using Welvidor.BelviLix.Access.WebService;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Data;
using Welvidor.BelviLix.Log;
using Welvidor.Common.Data.ProductData;
using Welvidor.BelviLix.Features.Common.Utils;
using Welvidor.BelviLix.MEPProject;
using Welvidor.BelviLix.MEPProject.Loader;
using Welvidor.BelviLix.MEPProject.ProductFinder;
using Welvidor.BelviLix.MEPProject.ProductFinder.Matchers;
using Welvidor.BelviLix.MEPProject.ProductUpdater;
using Welvidor.BelviLix.Updater;
using Welvidor.RevitAPI.Common.ProductData;
using Welvidor.RevitAPI.MEPProject.ProductUpdater;
using Welvidor.BelviLix.UI;
using Welvidor.RevitAPI.MEPProject.ProductFinder.Matchers;
using Welvidor.BelviLix.MEPProject.ProductFinder.Data;
using Welvidor.RevitAPI.Element;
using Welvidor.BelviLix.MEPProject.ProductUpdater.Validation;
using Revit.Async;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Product model updater command for ductwork; all behaviour comes from the base command.
    /// </summary>
    [ARevDatasetDemand(false)]
    [ARevVirtualDbCategories(4)]
    [Journaling(JournalingMode.UsingCommandData)]
    [Transaction(TransactionMode.Manual)]
    [CommandId(CommandId.DuctProductionModelUpdaterNew)]
    public class CExtDuctProductionModelUpdaterNew : CExtBaseCommand
    {    
    }
}
