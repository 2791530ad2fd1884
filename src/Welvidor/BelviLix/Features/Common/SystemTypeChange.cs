using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// What the system types window changes on one system type of the project: the type's edited
    /// values, a new type copied from it under a name of its own, or the type deleted. A value left
    /// null stays as the type has it; a null line colour turns the colour override off.
    /// </summary>
    public class SystemTypeChange
    {
        /// <summary>
        /// The type edited or deleted, or the one a new type is copied from.
        /// </summary>
        public MEPSystemType systemType;

        public bool isNew;

        public bool isDeleted;

        public string name;

        public string abbreviation;

        public SystemCalculationLevel? calculationLevel;

        public ElementId fluidTypeId;

        /// <summary>
        /// The fluid temperature, in degrees Celsius.
        /// </summary>
        public double? temperature;

        public Color lineColor;

        /// <summary>
        /// 1 to 16, or -1 for no override.
        /// </summary>
        public int? lineWeight;

        public ElementId linePatternId;

        public ElementId materialId;

        /// <summary>
        /// The classification code: global and local classification code, system type, system
        /// category and addition to system type.
        /// </summary>
        public string[] classification;

        /// <summary>
        /// Applies the changes to their document in one transaction: new types first, so a type
        /// deleted in the same go can still be copied, deletions last. False when there is none.
        /// </summary>
        public static bool apply(IList<SystemTypeChange> changes)
        {
            if (changes.Count == 0)
            {
                return false;
            }
            Document document = changes[0].systemType.Document;
            using (Transaction t = new Transaction(document, "System Types"))
            {
                t.Start();
                foreach (SystemTypeChange change in changes.OrderBy(c => c.isDeleted))
                {
                    change.apply();
                }
                t.Commit();
            }
            return true;
        }

        private void apply()
        {
            if (isDeleted)
            {
                systemType.Document.Delete(systemType.Id);
                return;
            }
            MEPSystemType type = isNew ? (MEPSystemType)systemType.Duplicate(name) : systemType;
            if (name != null && type.Name != name)
            {
                type.Name = name;
            }
            if (abbreviation != null)
            {
                type.Abbreviation = abbreviation;
            }
            if (calculationLevel.HasValue)
            {
                type.CalculationLevel = calculationLevel.Value;
            }
            using (CElementParameters parameters = new CElementParameters(type))
            {
                if (fluidTypeId != null)
                {
                    parameters.setValue(BuiltInParameter.RBS_PIPE_FLUID_TYPE_PARAM, fluidTypeId);
                }
                if (temperature.HasValue)
                {
                    parameters.setValue(BuiltInParameter.RBS_PIPE_FLUID_TEMPERATURE_PARAM, temperature.Value, UnitTypeId.Celsius);
                }
                if (classification != null)
                {
                    for (int i = 0; i < sm_classificationParameters.Length; i++)
                    {
                        parameters.setValue(sm_classificationParameters[i], classification[i] ?? "");
                    }
                }
            }
            type.LineColor = lineColor ?? Color.InvalidColorValue;
            if (lineWeight.HasValue)
            {
                type.LineWeight = lineWeight.Value;
            }
            if (linePatternId != null)
            {
                type.LinePatternId = linePatternId;
            }
            if (materialId != null)
            {
                type.MaterialId = materialId;
            }
        }

        private static readonly CSharedParamId[] sm_classificationParameters =
        {
            CSharedParamId.maGlobalClassificationCode, CSharedParamId.maLocalClassificationCode, CSharedParamId.maSystemType,
            CSharedParamId.maSystemCategory, CSharedParamId.maAdditionToSystemType
        };
    }
}
