/// <summary>
/// The installation data of a device that an add-product command asks before it installs the device,
/// as the native layer takes it.
/// </summary>
public struct CMrvDeviceInstallationInfo
{
}
