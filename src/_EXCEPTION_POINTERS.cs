/// <summary>
/// The exception record and context that a native exception filter gets. Held through pointers and handed to the native functions only.
/// </summary>
internal partial struct _EXCEPTION_POINTERS { }
