/*
 * Holds one grid row of the grids page: a single grid or a multi-segment grid, from the project or
 * a linked model, with its segments, name, type id value and scope box. Alongside the current
 * values it keeps the ones read from the element, and HasChanged compares the two. The Name,
 * TypeCode and ScopeBox setters hand off to static handlers. The Set methods only store the value,
 * raise PropertyChanged and call UpdateBtnStatus. Because the handlers are static, one assignment
 * serves every GridInfo at once, and a handler that is null is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NorroVan.Models;
using NorroVan.Utils;
using Welvidor.RevitAPI.Element;

namespace BelviLix.Plugins.Features1.UI.Models
{
    /// <summary>
    /// A grid of the project or of a linked model: a single grid or a multi-segment one, its name,
    /// type (the value of the type's id) and scope box. The page sets the handlers that check a
    /// new name and carry a change to the other selected grids.
    /// </summary>
    [LinkInstanceClass(Catecgory = BuiltInCategory.OST_Grids, Title = "Grids", GridTitle = "Grids", StyleName = "GridsStyle")]
    public class GridInfo : BaseData, IComparable<GridInfo>
    {
        /// <summary>
        /// Static fields, so each handler is shared by all instances; every caller checks for null
        /// before invoking.
        /// </summary>
        public static Action UpdateBtnStatus;
        public static Action<GridInfo, string> CheckIsNameUnique;
        public static Action<GridInfo> UpdateMultiSelType;
        public static Action<GridInfo> UpdateMultiScopeBox;

        /// <summary>
        /// The m_init fields hold the values read from the element and are compared in HasChanged.
        /// </summary>
        private long m_typeCode;
        private ScopeBoxInfo m_scopeBox;
        private string m_initName;
        private long m_initTypeCode;
        private string m_initScopeBox;

        public GridInfo()
        {
        }

        /// <summary>
        /// For a multi-segment grid, the name and type come from the grid itself, but the scope box
        /// comes from its first segment; with no segments, it comes from the grid.
        /// </summary>
        public GridInfo(Document doc, MultiSegmentGrid grid)
        {
            setCurrent(grid);
            // Each id of the grid is cast to Grid, giving one CurveInfo per segment.
            LstCurveInfo = grid.GetGridIds().Select(id => new CurveInfo((Grid)doc.GetElement(id))).ToList();
            read(grid, LstCurveInfo.FirstOrDefault()?.Element ?? grid);
        }

        /// <summary>
        /// A single grid is its own only segment, so IsSingleGrid is true.
        /// </summary>
        public GridInfo(Document doc, Grid grid)
        {
            setCurrent(grid);
            LstCurveInfo = new List<CurveInfo> { new CurveInfo(grid) };
            read(grid, grid);
        }

        public List<CurveInfo> LstCurveInfo { get; set; } = new List<CurveInfo>();

        public ElementId ElementId => Element?.Id ?? ElementId.InvalidElementId;

        public bool IsSingleGrid => LstCurveInfo.Count == 1;

        public override string Name
        {
            get => base.Name;
            set
            {
                // With CheckIsNameUnique set, the setter stores nothing itself and passes the
                // value to the handler; only without a handler is the name stored through SetName.
                if (CheckIsNameUnique != null)
                {
                    CheckIsNameUnique(this, value);
                }
                else
                {
                    SetName(value);
                }
            }
        }

        public void SetName(string name)
        {
            setNameQuiet(name);
            OnPropertyChanged(nameof(Name));
            UpdateBtnStatus?.Invoke();
        }

        public long TypeCode
        {
            get => m_typeCode;
            set
            {
                // The Set methods never call the multi handlers, so a handler can call SetTypeCode
                // on the other selected grids without coming back here.
                SetTypeCode(value);
                UpdateMultiSelType?.Invoke(this);
            }
        }

        public void SetTypeCode(long code)
        {
            m_typeCode = code;
            OnPropertyChanged(nameof(TypeCode));
            UpdateBtnStatus?.Invoke();
        }

        public ScopeBoxInfo ScopeBox
        {
            get => m_scopeBox;
            set
            {
                SetScopeBox(value);
                UpdateMultiScopeBox?.Invoke(this);
            }
        }

        public void SetScopeBox(ScopeBoxInfo scopeBox)
        {
            m_scopeBox = scopeBox;
            OnPropertyChanged(nameof(ScopeBox));
            UpdateBtnStatus?.Invoke();
        }

        /// <summary>
        /// Name, type or scope box changed, or the grid is yet to be made in the project.
        /// </summary>
        public bool HasChanged()
        {
            // A grid not yet in the project counts as changed whatever its values. Scope boxes
            // compare by name, so picking another box with the same name is no change.
            return !IsCurrent || Name != m_initName || m_typeCode != m_initTypeCode || m_scopeBox?.Name != m_initScopeBox;
        }

        public override void SetOtherData(RevitLinkInstance linkInstance, Element element)
        {
            // For a linked Grid, the segment list is replaced by a single CurveInfo; any other
            // element keeps the current list.
            base.SetOtherData(linkInstance, element);
            if (element is Grid grid)
            {
                LstCurveInfo = new List<CurveInfo> { new CurveInfo(grid) };
                read(grid, grid);
            }
        }

        public int CompareTo(GridInfo other)
        {
            // A new comparer is made on each call; a null other compares with a null name.
            return new BelviLix.Plugins.Features1.UI.Views.Behavior.NaturalStringOrderComparer().Compare(Name, other?.Name);
        }

        public GridInfo Clone()
        {
            // The copy is shallow: LstCurveInfo and ScopeBox are the same objects as in the
            // original.
            return (GridInfo)MemberwiseClone();
        }

        private void read(Element grid, Element segment)
        {
            setNameQuiet(grid.Name);
            // The type id's value becomes both the current and the initial type code.
            m_typeCode = m_initTypeCode = ElemId.GetValue(grid.GetTypeId());
            // The scope box is read from the segment's DATUM_VOLUME_OF_INTEREST parameter; when
            // GetElement gives null, Create makes the choice with no scope box.
            Element box = segment.Document.GetElement(segment.GetParameterElementId(BuiltInParameter.DATUM_VOLUME_OF_INTEREST));
            m_scopeBox = ScopeBoxInfo.Create(box);
            m_initScopeBox = m_scopeBox.Name;
            m_initName = grid.Name;
        }
    }
}
