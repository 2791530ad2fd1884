namespace SelvaLin
{
    /// <summary>
    /// The unit the generic AHU's flows are given in: cubic metres an hour or litres a second.
    /// </summary>
    public enum FlowUnitEnum
    {
        M3h,
        LPS,
    }
}
