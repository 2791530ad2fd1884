using System.Collections.Generic;

namespace RalreRen
{
    /// <summary>
    /// A node of a filter tree: its value at each level, and whether it is a support and hanger type.
    /// </summary>
    public class TreeElement
    {
        public Dictionary<TreeOption, OptionValue> m_optionValueList = new Dictionary<TreeOption, OptionValue>();

        public bool m_isSupportHangerType;
    }
}
