using System;
using System.Collections.Generic;

namespace RalreRen
{
    /// <summary>
    /// A document's clash data: the elements read, the clashes found and the clearance analysis.
    /// </summary>
    public class ClashDatabase : IDisposable
    {
        public ClashBroadphase m_broadphaseInterface = new ClashBroadphase();

        public List<ClashResult> m_clashes = new List<ClashResult>();

        public BelviLixClashDetection.ClearanceAnalysisContainer m_clearanceAnalysisContainer = new BelviLixClashDetection.ClearanceAnalysisContainer();

        public void Dispose()
        {
            m_broadphaseInterface.clear();
            m_clashes.Clear();
        }
    }
}
