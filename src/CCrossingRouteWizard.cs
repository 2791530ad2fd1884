using System.Runtime.InteropServices;

/// <summary>
/// The route wizard of the crossing commands.
/// </summary>
public unsafe struct CCrossingRouteWizard
{
    public CRouteWizard CRouteWizard;

    public static CCrossingRouteWizard* create()
    {
        CCrossingRouteWizard* wizard = (CCrossingRouteWizard*)Marshal.AllocHGlobal(sizeof(CCrossingRouteWizard));
        wizard->CRouteWizard = default(CRouteWizard);
        return wizard;
    }
}
