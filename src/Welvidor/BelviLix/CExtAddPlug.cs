/*
 * Runs the base CExtAddProduct flow again and again, so the user can place plugs on open ends one
 * after another until they cancel. The loop in performCommandTasks stops when
 * checkProductVisibility fails or Revit throws OperationCanceledException at a pick; both cases
 * set m_userCanceled. The other overrides remove the data steps: the family symbol comes straight
 * from the product, installation is always possible, and no installation data is asked for.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Welvidor;
using Welvidor.BelviLix;
using Welvidor.BelviLix.Command;
namespace Welvidor.BelviLix
{
    [ARevDatasetDemand(false)]
    [Journaling(JournalingMode.UsingCommandData)]
    [CommandId(CommandId.AddPlug)]
    [Transaction(TransactionMode.Manual)]
    public class CExtAddPlug : CExtAddProduct
    {
        private FamilySymbol m_familySymbol;
        private FamilyInstance m_familyInstance;
        private XYZ m_installationPoint;
        private Level m_installationLevel;
        private Reference m_reference;
        private Connector m_curveConnector;
        private List<FamilySymbol> m_plugTypes;
        private List<Connector> m_openEndConnectors;
        /// <summary>
        /// Shared by performCommandTasks and checkProductVisibility, and cleared at the start of
        /// each run so that a cancel from an earlier run does not stop a new one.
        /// </summary>
        private bool m_userCanceled;



        [return: MarshalAs(UnmanagedType.U1)]
        override private protected bool performCommandTasks()
        {
            m_userCanceled = false;
            // A failed visibility check or Esc at a pick sets the cancel flag, so each pass installs
            // one more plug until then.
            while (!m_userCanceled)
            {
                try
                {
                    // Each call is one full pick-and-install pass of the base class. Exceptions
                    // other than OperationCanceledException leave the loop and propagate to the
                    // caller.
                    base.performCommandTasks();
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    m_userCanceled = true;
                }
            }

            return (true);
        }

        override private protected FamilySymbol loadProduct(CRevProduct product)
        {
            // The product's family symbol is used as it is, with no loading step.
            return (product.familySymbol);
        }


        /// <summary>
        /// Installs the plug at the open end the user picks, joined to it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        override private protected bool installProduct(CRevProduct product)
        {
            // installAtOpenEnd also returns the connector of the picked end through the out
            // parameter.
            m_familyInstance = new CRevProductInstaller(m_uiDocument, product).installAtOpenEnd(out m_curveConnector);
            return (true);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        override private protected bool checkProductVisibility()
        {
            if (!base.checkProductVisibility())
            {
                // Setting the flag before returning false is what ends the loop in
                // performCommandTasks.
                m_userCanceled = true;
                return (false);
            }

            return (true);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        override private protected unsafe bool isInstallationPossible()
        {
            return (true);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        override private protected bool installationDataNeeded()
        {
            // Plugs need no installation data, which matches getInstallationData, which returns
            // true without filling iData.
            return (false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        override private protected unsafe bool getInstallationData(CRevProduct product, CMrvDeviceInstallationInfo* iData)
        {

            return (true);
        }
    }
}
