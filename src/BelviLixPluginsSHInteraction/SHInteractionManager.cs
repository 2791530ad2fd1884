namespace BelviLixPluginsSHInteraction
{
    /// <summary>
    /// The one manager of the support and hanger tools' interaction with the model: a command
    /// gives it the interaction with its document before the tools run.
    /// </summary>
    public class SHInteractionManager
    {
        private static SHInteractionManager sm_instance;

        private SHInteractionManager()
        {
        }

        public static SHInteractionManager GetInstance()
        {
            return sm_instance ?? (sm_instance = new SHInteractionManager());
        }

        public SHInteraction SHInteraction { get; set; }
    }
}
