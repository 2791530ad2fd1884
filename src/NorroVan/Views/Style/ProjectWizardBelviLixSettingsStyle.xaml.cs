using System.Windows;

namespace NorroVan.Views.Style
{
    public partial class ProjectWizardBelviLixSettingsStyle : ResourceDictionary
    {
    }
}
