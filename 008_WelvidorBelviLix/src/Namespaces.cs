// Namespaces that the project's files import while none of their types is in the build yet. A
// namespace leaves this list when a type of it is written.
namespace Welvidor.BelviLix.Common.ErrorHandling { }
namespace Welvidor.BelviLix.UIAdapters { }
namespace Welvidor.BelviLix.Command.CommandTargets { }
namespace Welvidor.BelviLix.Market { }
namespace Welvidor.RevitAPI.Communication { }
namespace RevitCommonUtilsDotNet { }
namespace Welvidor.WPFAPI.Utils { }
