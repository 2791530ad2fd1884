namespace RalreRen
{
    /// <summary>
    /// The progress of a run: each range takes a share of the whole and is split into its steps;
    /// the narrow progress, when one is set, is told the part done.
    /// </summary>
    public class ProgressManager
    {
        private static ProgressManager sm_instance;

        private IProgressOperation m_narrowProgress;
        private double m_done;
        private double m_stepShare;

        public static ProgressManager GetInstance()
        {
            if (sm_instance == null)
            {
                sm_instance = new ProgressManager();
            }
            return sm_instance;
        }

        /// <summary>
        /// Sets what shows the progress; a new one starts from nothing done.
        /// </summary>
        public void SetNarrowProgress(IProgressOperation progress)
        {
            m_narrowProgress = progress;
            m_done = 0;
            m_stepShare = 0;
        }

        /// <summary>
        /// Starts a range of the given number of steps that takes the given share of the whole.
        /// </summary>
        public void ProgressAddNewRange(int steps, double share)
        {
            m_stepShare = steps > 0 ? share / steps : 0;
        }

        /// <summary>
        /// One step of the current range is done.
        /// </summary>
        public void ProgressIncrementStable()
        {
            m_done = System.Math.Min(1.0, m_done + m_stepShare);
            m_narrowProgress?.SetProgress(m_done);
        }
    }
}
