using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Developer
{
    partial class CRevInstanceTool
    {
        /// <summary>
        /// The categories of the products the tool installs.
        /// </summary>
        public static List<BuiltInCategory> categories()
        {
            return new List<BuiltInCategory> { BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_DuctTerminal,
                BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_PlumbingFixtures, BuiltInCategory.OST_Sprinklers,
                BuiltInCategory.OST_MechanicalEquipment, BuiltInCategory.OST_ElectricalFixtures, BuiltInCategory.OST_ElectricalEquipment, BuiltInCategory.OST_LightingFixtures };
        }

        /// <summary>
        /// A wall along the x axis on the lowest level, in the transaction open on the document.
        /// </summary>
        private static Wall createBaseHostWall(Document document)
        {
            Level level = lowestLevel(document);
            double z = level?.Elevation ?? 0.0;
            return Wall.Create(document, Line.CreateBound(new XYZ(0, 0, z), new XYZ(100, 0, z)), level?.Id ?? ElementId.InvalidElementId, false);
        }

        /// <summary>
        /// Installs the grid of the elbow type's sizes and the angles on the lowest level, from the
        /// point the user picks; null when the user cancels or no pipe type routes with the elbow.
        /// </summary>
        public CRevLevelInstallGrid installGrid(FamilySymbol elbowType, List<double> angles)
        {
            XYZ point = selectLevelPoint(m_uiDocument, CRevString.localStr(74560, "Pick the corner of the install grid"));
            if (point == null)
            {
                return null;
            }
            CRevLevelInstallGrid grid = new CRevLevelInstallGrid(m_document, elbowType, point, lowestLevel(m_document));
            return grid.install(angles) ? grid : null;
        }
    }
}
