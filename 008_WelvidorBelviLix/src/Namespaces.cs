// Namespaces that the project's files import while none of their types is in the build yet. A
// namespace leaves this list when a type of it is written.
namespace Welvidor.BelviLix.Common.ErrorHandling { }
namespace Welvidor.BelviLix.UIAdapters { }
namespace Welvidor.BelviLix.Command.CommandTargets { }
namespace Welvidor.BelviLix.Market { }
namespace Welvidor.RevitAPI.Communication { }
namespace RevitCommonUtilsDotNet { }
namespace Welvidor.WPFAPI.Utils { }
namespace Welvidor.Common { }
namespace Welvidor.BelviLix.GUI.Interfaces { }
namespace Welvidor.BelviLix.Features.ProductInstall { }
namespace Welvidor.BelviLix.UI { }
namespace Revit.Async { }
namespace Welvidor.BelviLix.Data { }
namespace Welvidor.BelviLix.MEPProject { }
namespace Welvidor.BelviLix.Log { }
namespace Welvidor.BelviLix.Common.Revit { }
namespace MCREV_Interop { }
namespace Welvidor.BelviLix.SelectionBox { }
namespace Welvidor.BelviLix.Feature.Core.IFC { }
namespace Welvidor.BelviLix.Models.Common { }
namespace Welvidor.BelviLix.InstallationTools { }
namespace Welvidor.BelviLix.Features.Ventilation { }
namespace Autodesk.Revit.DB.ExtensibleStorage { }
