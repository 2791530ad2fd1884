namespace BelviLix.Plugins.Features1.UI.Models
{
    /// <summary>
    /// The levels to create at once: the lowest elevation and the height between them (mm), how
    /// many, and their names: a prefix and a running number of the given digits.
    /// </summary>
    public class ProjectWizardCreateLevelsM
    {
        public double BottomLevelElev { get; set; }

        public double LevelHeight { get; set; } = 3000;

        public int NumbersOfLevels { get; set; } = 1;

        public int FirstNumber { get; set; } = 1;

        public int NumberOfDigits { get; set; } = 2;

        public string Prefix { get; set; } = "Level ";

        /// <summary>
        /// The name of the level of the number, e.g. "Level 03".
        /// </summary>
        public string AutoNaming(int number)
        {
            return Prefix + number.ToString().PadLeft(NumberOfDigits, '0');
        }
    }
}
