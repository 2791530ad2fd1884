using System.Collections.Generic;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// The MEP elements a support carries, its reference element first.
    /// </summary>
    public class MEPDataList : List<MEPModelData>
    {
    }
}
