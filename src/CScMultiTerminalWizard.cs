using System.Runtime.InteropServices;

/// <summary>
/// The route wizard that routes several devices to their terminal, each as the route-to-terminal
/// decorator routes one.
/// </summary>
public unsafe struct CScMultiTerminalWizard
{
    public CRouteWizard CRouteWizard;

    public static CScMultiTerminalWizard* create()
    {
        CScMultiTerminalWizard* wizard = (CScMultiTerminalWizard*)Marshal.AllocHGlobal(sizeof(CScMultiTerminalWizard));
        wizard->CRouteWizard = default(CRouteWizard);
        wizard->CRouteWizard.terminalCount = int.MaxValue;
        return wizard;
    }
}
