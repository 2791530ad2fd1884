using System;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The BelviLix classification code of a system type: the five values the classification
    /// handler picks, kept on the type in its global and local classification code, system type,
    /// system category and addition to system type parameters, in that order.
    /// </summary>
    public class SystemClassificationCodeItemVM : VMBase, IComparable
    {
        public SystemClassificationCodeItemVM(string classification, string classCode, string code, string type, string abbreviation)
        {
            Classification = classification;
            Class = classCode;
            Code = code;
            Type = type;
            Abbreviation = abbreviation;
        }

        public SystemClassificationCodeItemVM(SystemClassificationCodeItemVM other)
            : this(other.Classification, other.Class, other.Code, other.Type, other.Abbreviation)
        {
        }

        public string Classification { get => PropertyValue(() => Classification); set => SetPropertyValue(() => Classification, value); }

        public string Class { get => PropertyValue(() => Class); set => SetPropertyValue(() => Class, value); }

        public string Code { get => PropertyValue(() => Code); set => SetPropertyValue(() => Code, value); }

        public string Type { get => PropertyValue(() => Type); set => SetPropertyValue(() => Type, value); }

        public string Abbreviation { get => PropertyValue(() => Abbreviation); set => SetPropertyValue(() => Abbreviation, value); }

        /// <summary>
        /// Zero when all five values are the same; otherwise the order of the first that differs.
        /// </summary>
        public int CompareTo(object obj)
        {
            SystemClassificationCodeItemVM other = (SystemClassificationCodeItemVM)obj;
            string[] mine = { Classification, Class, Code, Type, Abbreviation };
            string[] theirs = { other.Classification, other.Class, other.Code, other.Type, other.Abbreviation };
            for (int i = 0; i < mine.Length; i++)
            {
                int result = String.CompareOrdinal(mine[i] ?? "", theirs[i] ?? "");
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }
    }
}
