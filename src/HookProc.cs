/// <summary>
/// A Windows hook procedure.
/// </summary>
internal delegate int HookProc(int nCode, int wParam, System.IntPtr lParam);
