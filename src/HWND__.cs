/// <summary>
/// The native window handle type that Revit's window handles point to.
/// </summary>
public struct HWND__
{
    public int unused;
}
