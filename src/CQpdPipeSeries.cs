/// <summary>
/// A pipe series of BelviLix's native product data, as the native layer hands it over.
/// </summary>
public struct CQpdPipeSeries
{
}
