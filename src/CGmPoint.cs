/// <summary>
/// A native geometry point: its coordinates.
/// </summary>
internal partial struct CGmPoint
{
    internal double m_x;
    internal double m_y;
    internal double m_z;
}
