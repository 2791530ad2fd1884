using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A command's run in a batch: on a document of the batch, unattended.
    /// </summary>
    public abstract partial class CExtBaseCommand
    {
        /// <summary>
        /// Runs the command on the document: no view is checked, the dataset demand holds. The
        /// message tells why a run failed or was cancelled.
        /// </summary>
        internal Result runInBatch(UIApplication uiApp, Document document, out String message)
        {
            message = "";
            m_inBatch = true;
            try
            {
                m_uiApplication = uiApp;
                m_uiDocument = new UIDocument(document);
                m_application = uiApp.Application;
                m_document = document;
                m_rdocument = CRevDocument.get(document);
                m_initOk = true;
                m_cmdId = CommandIdAttribute.of(GetType());
                m_status = Result.Succeeded;
                if (environmentDemands.datasetDemand && !m_rdocument.datasetSelected)
                {
                    message = "The document names no dataset.";
                    return Result.Cancelled;
                }
                bool done = Run();
                return !done && m_status == Result.Succeeded ? Result.Cancelled : m_status;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            catch (Exception e)
            {
                message = e.Message;
                return Result.Failed;
            }
            finally
            {
                finishCommand();
                m_inBatch = false;
            }
        }

        /// <summary>
        /// Whether the command runs in a batch, where no one answers a dialog.
        /// </summary>
        private protected bool m_inBatch;
    }
}
