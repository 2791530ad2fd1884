namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// A registered support manufacturer: whether its supports may be calculated and checked.
    /// </summary>
    public class SHManufacturerData
    {
        public SHManufacturerData(bool isSupportCal, bool isSupportCheck)
        {
            IsSupportCal = isSupportCal;
            IsSupportCheck = isSupportCheck;
        }

        public bool IsSupportCal { get; }

        public bool IsSupportCheck { get; }
    }
}
