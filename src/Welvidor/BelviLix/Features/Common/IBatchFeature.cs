namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// Marks a feature that can run in a batch, unattended, on many documents.
    /// </summary>
    public interface IBatchFeature
    {
    }
}
