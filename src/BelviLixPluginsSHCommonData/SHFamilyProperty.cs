using System;
using Autodesk.Revit.DB;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// What a support's family says of it, read from its text parameters (the instance's, else its
    /// type's): manufacturer code, usage, connect type, system direction (the enums by name) and
    /// the specifications of its suspended (hanging) and crossed (horizontal) steel.
    /// </summary>
    public class SHFamilyProperty
    {
        public SHFamilyProperty(FamilyInstance instance)
        {
            ManufacturerCode = text(instance, "Manufacturer Code") ?? "";
            UsageFlag = flag(instance, "Usage", SHUsageFlag.SHON_NORMAL);
            ConnectType = flag(instance, "Connect Type", SHConnectType.EM_ASS_CONNECT_TYPE_CEILING);
            SystemDirType = flag(instance, "System Direction", MEPSystemDirection.SUCH_NONE);
            SuspendSteel = text(instance, "Suspend Steel");
            CrossedSteel = text(instance, "Crossed Steel");
        }

        public string ManufacturerCode { get; }

        public SHUsageFlag UsageFlag { get; }

        public SHConnectType ConnectType { get; }

        public MEPSystemDirection SystemDirType { get; }

        public string SuspendSteel { get; }

        public string CrossedSteel { get; }

        private static string text(FamilyInstance instance, string name)
        {
            Parameter p = instance.LookupParameter(name) ?? instance.Symbol?.LookupParameter(name);
            return p?.AsString();
        }

        private static T flag<T>(FamilyInstance instance, string name, T unset) where T : struct
        {
            return Enum.TryParse(text(instance, name), out T value) ? value : unset;
        }
    }
}
