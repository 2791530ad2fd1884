/// <summary>
/// A segment a connection tool works on, as the route wizard takes it: its element id, the ends of
/// its line and its size (diameter, or the side it crosses with), in internal units. A device a
/// connection tool connects is a host too: its line runs from its connector out along the
/// connector's direction, and it names the host it is connected to.
/// </summary>
public unsafe struct CConnectionHost
{
    /// <summary>
    /// What a host is to a connection tool.
    /// </summary>
    public enum hostTypeKinds
    {
        CONNECT_DEVICE,
        CONNECT_SELECTED_CURVE_PART
    }

    public long hostId;
    public fixed double line[6];
    public double size;
    public hostTypeKinds kind;

    /// <summary>
    /// The ids of the host's connectors the tool works with: a device's connector, or a curve's end
    /// connector nearest the pick (-1 when none is meant).
    /// </summary>
    public fixed int connectors[1];

    /// <summary>
    /// The host this one is connected to, or null.
    /// </summary>
    public CConnectionHost* connectionHost;

    public CConnectionHostConnector* this[int index]
    {
        get
        {
            fixed (int* ids = connectors)
            {
                return (CConnectionHostConnector*)(ids + index);
            }
        }
    }

    public bool isConnectionHost(hostTypeKinds hostKind)
    {
        return kind == hostKind;
    }

    /// <summary>
    /// Whether the host is connected to a host of the kind.
    /// </summary>
    public bool hasConnectionHost(hostTypeKinds hostKind)
    {
        return connectionHost != null && connectionHost->isConnectionHost(hostKind);
    }
}
