/// <summary>
/// A selection of the virtual database's content for a command; commands name lists of them. Nothing
/// reads one yet.
/// </summary>
public class CRevDBSelect
{
}
