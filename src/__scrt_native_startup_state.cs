/// <summary>
/// How far the C runtime's native start-up has gone.
/// </summary>
internal enum __scrt_native_startup_state
{
    __scrt_native_startup_state_uninitialized,
    __scrt_native_startup_state_initializing,
    __scrt_native_startup_state_initialized
}
