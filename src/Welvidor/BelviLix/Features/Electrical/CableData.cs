namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// A cable that runs in a cable tray filling.
    /// </summary>
    public class CableData
    {
        /// <summary>
        /// The cable's name, as the filling lists it.
        /// </summary>
        public string name;
    }
}
