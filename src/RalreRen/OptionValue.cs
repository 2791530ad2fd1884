namespace RalreRen
{
    /// <summary>
    /// One value of a filter tree level: a category's number, a family's or a system's name.
    /// </summary>
    public class OptionValue
    {
        public string m_value;
    }
}
