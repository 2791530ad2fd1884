using SelvaLin;

namespace BelviLixModifyUtility
{
    /// <summary>
    /// The segment adjustment's picks in Revit.
    /// </summary>
    public static class RevitModifyInteraction
    {
        /// <summary>
        /// Ends the running pick, so that the next one starts with the changed settings.
        /// </summary>
        public static void SendESC()
        {
            RevitRubberPick.SendESC(ESCPurpose.SelectElement);
        }
    }
}
