namespace RalreRen
{
    /// <summary>
    /// The clash check's settings of a document, in feet: the hard clash tolerance, the soft clash
    /// distances by discipline (cable trays: a at the sides, b below, c above), and the pipe and
    /// conduit sizes under which they are left out.
    /// </summary>
    public class ConfigureData
    {
        public double m_hardClashTolerance;
        public double m_softClashToleranceOfVentilation;
        public double m_softClashToleranceOfPiping;
        public double m_softClashToleranceOfConduit;
        public double m_softClashToleranceOfElectrical_a;
        public double m_softClashToleranceOfElectrical_b;
        public double m_softClashToleranceOfElectrical_c;
        public double m_softClashPipingLessThan;
        public double m_softClashConduitLessThan;
    }
}
