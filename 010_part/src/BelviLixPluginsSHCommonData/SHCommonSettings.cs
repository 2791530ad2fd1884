using System.Resources;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// The support and hanger tools' settings: their texts.
    /// </summary>
    public static class SHCommonSettings
    {
        public static ResourceManager SHResourceManager { get; } = new SHTexts();
    }
}
