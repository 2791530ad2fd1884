using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using NorroVan.Utils;

namespace NorroVan.Models
{
    /// <summary>
    /// A space of the project, or a room or space of a linked model to make a space from: number,
    /// name, level, phase, offsets and its point (in the project's coordinates).
    /// </summary>
    [LinkInstanceClass(Catecgory = BuiltInCategory.OST_MEPSpaces, Title = "Spaces", GridTitle = "Spaces", StyleName = "SpacesStyle")]
    public class SpaceModel : BaseData
    {
        private string m_number;

        public SpaceModel()
        {
        }

        public SpaceModel(Element element)
        {
            setCurrent(element);
            read(element, Transform.Identity);
        }

        public string Id { get; set; }

        public override string Name
        {
            get => base.Name;
            set
            {
                base.Name = value;
                updateEdited();
            }
        }

        /// <summary>
        /// Asked before a new number is taken; false refuses it.
        /// </summary>
        public Func<BaseData, string, bool> CheckUniqueNumberFunc { get; set; }

        public string Number
        {
            get => m_number;
            set
            {
                if (CheckUniqueNumberFunc != null && !CheckUniqueNumberFunc(this, value))
                {
                    OnPropertyChanged();
                    return;
                }
                m_number = value;
                updateEdited();
                OnPropertyChanged();
            }
        }

        public double Area { get; set; }

        /// <summary>
        /// The level of the element (the linked model's level for a linked one).
        /// </summary>
        public Level SelectedLevel { get; set; }

        /// <summary>
        /// The project's level and phase the space gets.
        /// </summary>
        public Level CurrentLevel { get; set; }

        public Phase CurrentPhase { get; set; }

        public Level UpperLimit { get; set; }

        public double BaseOffset { get; set; }

        public double LimitOffset { get; set; }

        public XYZ Point { get; set; }

        public List<Curve> BoundaryCurves { get; set; } = new List<Curve>();

        /// <summary>
        /// The element comes from a linked IFC model.
        /// </summary>
        public bool IsFromIfcModel => LinkDoc != null && LinkDoc.PathName.ToLower().EndsWith(".ifc.rvt");

        public bool IsSpaceFromIfcModel()
        {
            return IsFromIfcModel && (Element is Space || Element?.Category?.BuiltInCategory == BuiltInCategory.OST_IOSModelGroups);
        }

        public override void SetOtherData(RevitLinkInstance linkInstance, Element element)
        {
            base.SetOtherData(linkInstance, element);
            read(element, Transform);
        }

        /// <summary>
        /// The same space by its number.
        /// </summary>
        public bool IsSame(SpaceModel other)
        {
            return other != null && !string.IsNullOrEmpty(Number) && Number == other.Number;
        }

        public bool IsSameSpace(Space space)
        {
            return space != null && !string.IsNullOrEmpty(Number) && Number == space.Number;
        }

        /// <summary>
        /// The same place: the points meet.
        /// </summary>
        public bool IsSameBoundary(SpaceModel other)
        {
            return Point != null && other?.Point != null && Point.DistanceTo(other.Point) < 1e-3;
        }

        private void read(Element element, Transform transform)
        {
            setNameQuiet(element.get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString() ?? element.Name);
            m_number = element.GetParameterString(BuiltInParameter.ROOM_NUMBER);
            Id = element.UniqueId;
            SpatialElement spatial = element as SpatialElement;
            Area = spatial?.Area ?? 0.0;
            SelectedLevel = CurrentLevel = spatial?.Level;
            CurrentPhase = element.GetParameterElement<Phase>(BuiltInParameter.ROOM_PHASE);
            UpperLimit = element.GetParameterElement<Level>(BuiltInParameter.ROOM_UPPER_LEVEL);
            BaseOffset = element.get_Parameter(BuiltInParameter.ROOM_LOWER_OFFSET)?.AsDouble() ?? 0.0;
            LimitOffset = element.get_Parameter(BuiltInParameter.ROOM_UPPER_OFFSET)?.AsDouble() ?? 0.0;
            XYZ point = (element.Location as LocationPoint)?.Point;
            Point = point == null ? null : transform.OfPoint(point);
        }

        private void updateEdited()
        {
            IsEdited = Element != null && IsCurrent
                && (Name != Element.GetParameterString(BuiltInParameter.ROOM_NAME) || Number != Element.GetParameterString(BuiltInParameter.ROOM_NUMBER));
        }
    }
}
