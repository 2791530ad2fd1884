using Autodesk.Revit.DB;

namespace NorroVan.Models
{
    /// <summary>
    /// A scope box of the project or of a linked model.
    /// </summary>
    [LinkInstanceClass(Catecgory = BuiltInCategory.OST_VolumeOfInterest, Title = "ScopeBoxes", GridTitle = "ScopeBoxes", StyleName = "ScopeBoxesStyle")]
    public class ScopeBoxesModel : BaseData
    {
        public ScopeBoxesModel()
        {
        }

        public ScopeBoxesModel(Element element)
        {
            setCurrent(element);
        }
    }
}
