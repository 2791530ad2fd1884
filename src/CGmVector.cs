/// <summary>
/// A native geometry vector: its components.
/// </summary>
internal partial struct CGmVector
{
    internal double m_x;
    internal double m_y;
    internal double m_z;
}
