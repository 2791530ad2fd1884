namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// BelviLix's own project parameters, found on an element by the name CParamDefs gives them.
    /// </summary>
    public enum CParamId
    {
        paramid_manufacturer = 1,
        paramid_part_type,
        paramid_number_of_devices = 1046
    }
}
