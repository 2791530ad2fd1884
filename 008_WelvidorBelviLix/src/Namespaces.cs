// Namespaces that the project's files import while none of their types is in the build yet. A
// namespace leaves this list when a type of it is written.
namespace Welvidor.BelviLix.Common.ErrorHandling { }
namespace Welvidor.BelviLix.UIAdapters { }
namespace Welvidor.BelviLix.Command.CommandTargets { }
namespace Welvidor.BelviLix.Market { }
namespace Welvidor.RevitAPI.Communication { }
namespace RevitCommonUtilsDotNet { }
namespace Welvidor.WPFAPI.Utils { }
namespace Welvidor.BelviLix.Controller { }
namespace Welvidor.BelviLix.ELV.Tray { }
namespace Welvidor.BelviLix.GroupsAndViews.View { }
namespace Welvidor.BelviLix.LogicalSystems { }
namespace Welvidor.BelviLix.HVAC { }
namespace MCR.ELV.IFS.IFContainer { }
namespace MCR.API.Services { }
namespace MCR.API.Operations.Commands { }
namespace MCR.API.Operations.Context { }
namespace MCR.ELV.DTO.Parameters { }
namespace MCR.HVAC.DTO.Parameters { }
namespace MCR.API.DTO { }
namespace Welvidor.RevitAPI.Common { }
namespace Welvidor.Utilities { }
