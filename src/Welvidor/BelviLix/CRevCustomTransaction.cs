using System;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A transaction that can be started again after each commit or roll back; in silent mode its
    /// failures go to its failure resolution instead of the user.
    /// </summary>
    public class CRevCustomTransaction : IDisposable
    {
        public CRevCustomTransaction(IFailuresPreprocessor failureResolution, Document document, string name)
        {
            m_resolution = failureResolution;
            m_transaction = new Transaction(document, name);
        }

        public bool silentMode { get; set; }

        public TransactionStatus Start()
        {
            TransactionStatus status = m_transaction.Start();
            if (silentMode)
            {
                m_transaction.SetFailureHandlingOptions(m_transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(m_resolution));
            }
            return status;
        }

        public TransactionStatus Commit()
        {
            return m_transaction.Commit();
        }

        public TransactionStatus RollBack()
        {
            return m_transaction.RollBack();
        }

        public void Dispose()
        {
            m_transaction.Dispose();
        }

        private readonly IFailuresPreprocessor m_resolution;

        private readonly Transaction m_transaction;
    }
}
