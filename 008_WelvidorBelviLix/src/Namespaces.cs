// Namespaces that the project's files import while none of their types is in the build yet. A
// namespace leaves this list when a type of it is written.
namespace Welvidor.BelviLix.Common.ErrorHandling { }
namespace Welvidor.BelviLix.UIAdapters { }
namespace Welvidor.BelviLix.Command.CommandTargets { }
namespace Welvidor.BelviLix.Market { }
namespace Welvidor.RevitAPI.Communication { }
namespace RevitCommonUtilsDotNet { }
namespace MCREV { }
namespace MCREV_API { }
namespace MCREV_Common { }
namespace WPFAPI.Exception { }
namespace RevitCommonUtils { }
namespace Welvidor.BelviLix.GUI.Utilities { }
namespace Welvidor.BelviLix.GUI.ViewModels { }
namespace Welvidor.BelviLix.GUI.Views.Utilities { }
namespace Welvidor.BelviLix.ReferenceXMLModel.GroupItems { }
namespace Welvidor.RevitAPI.Selection { }
namespace Welvidor.RevitAPI.Exception { }
namespace Welvidor.Utilities { }
namespace Welvidor.BelviLix.Electrical.Element { }
namespace Welvidor.WPFAPI.Resources { }
namespace Welvidor.BelviLix.Utility { }
namespace CQpd { }
namespace Welvidor.BelviLix.GUI.Interfaces { }
namespace Welvidor.BelviLix.Lang { }
