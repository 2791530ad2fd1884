namespace RalreRen
{
    /// <summary>
    /// What shows the progress of a clash or clearance run.
    /// </summary>
    public interface IProgressOperation
    {
        /// <summary>
        /// Shows the part done, from 0 to 1.
        /// </summary>
        void SetProgress(double fraction);
    }
}
