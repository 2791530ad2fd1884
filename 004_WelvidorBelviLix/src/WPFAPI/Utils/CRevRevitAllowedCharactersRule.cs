using System.Globalization;
using System.Windows.Controls;

namespace Welvidor.WPFAPI.Utils
{
    /// <summary>
    /// Accepts a name that Revit allows for an element: none of \ : { } [ ] | ; &lt; &gt; ? ` ~.
    /// </summary>
    public class CRevRevitAllowedCharactersRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string text = value as string ?? "";
            if (text.IndexOfAny(sm_prohibited) >= 0)
            {
                return new ValidationResult(false, "The name can't contain any of these characters: " + new string(sm_prohibited));
            }
            return ValidationResult.ValidResult;
        }

        private static readonly char[] sm_prohibited = "\\:{}[]|;<>?`~".ToCharArray();
    }
}
