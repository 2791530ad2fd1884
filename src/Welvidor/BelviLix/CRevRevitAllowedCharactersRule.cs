using System.Globalization;
using System.Windows.Controls;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Checks that a name holds none of the characters Revit refuses in names:
    /// \ : { } [ ] | ; &lt; &gt; ? ` ~
    /// </summary>
    public class CRevRevitAllowedCharactersRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value as string ?? string.Empty;
            if (text.IndexOfAny(sm_prohibited) >= 0)
            {
                return new ValidationResult(false, CRevString.localStr(72612, "The name can't hold any of these characters: ") + new string(sm_prohibited));
            }
            return new ValidationResult(true, string.Empty);
        }

        private static readonly char[] sm_prohibited = "\\:{}[]|;<>?`~".ToCharArray();
    }
}
