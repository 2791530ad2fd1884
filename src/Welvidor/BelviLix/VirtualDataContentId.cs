namespace Welvidor.BelviLix
{
    /// <summary>
    /// Parts of the virtual database that a command can ask to be loaded.
    /// </summary>
    public enum VirtualDataContentId
    {
        All, Common, Systems, Climate, CalculationResults, SysDataMepAndArc, DeviceMep, Duct, DuctTerminal, Pipe, Piping,
        Ventilation, SOURCES, DUCTWORK_LAYOUT, DUCTWORK_LAYOUT_CHANGES, DesignAreaQ, DesignAreaQv, DesignAreaExtra, AdditionalDevices
    }
}
