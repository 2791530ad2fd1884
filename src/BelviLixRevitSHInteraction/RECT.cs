namespace BelviLixRevitSHInteraction
{
    /// <summary>
    /// A window's rectangle on the screen, in pixels.
    /// </summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
