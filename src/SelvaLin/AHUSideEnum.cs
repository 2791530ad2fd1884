namespace SelvaLin
{
    /// <summary>
    /// The side of the unit a connection is on: left and right across the length (x), front and back
    /// across the width (y), top and bottom.
    /// </summary>
    public enum AHUSideEnum
    {
        Left,
        Right,
        Front,
        Back,
        Top,
        Bottom,
    }
}
