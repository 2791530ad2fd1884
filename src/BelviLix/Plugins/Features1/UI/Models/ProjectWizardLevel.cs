using System;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using NorroVan.Models;
using NorroVan.Utils;

namespace BelviLix.Plugins.Features1.UI.Models
{
    /// <summary>
    /// A level of the levels page: of the project, of a linked model, or new. Its elevation is in
    /// millimetres from the chosen elevation base. The page sets the handlers that check a new name,
    /// keep the list in order and carry a change to the other selected levels.
    /// </summary>
    [LinkInstanceClass(Catecgory = BuiltInCategory.OST_Levels, Title = "Levels", GridTitle = "Levels", StyleName = "LevelsStyle", IsHaveMonitor = true)]
    public class ProjectWizardLevel : BaseData
    {
        public static Action UpdateBtnStatus;
        public static Action OrderByElevationAction;
        public static Action<ProjectWizardLevel, string> CheckIsNameUniqueAction;
        public static Action<ProjectWizardLevel> UpdateMultiScopeBox;
        public static Action<bool> UpdateMultiBuildCheck;

        // The elevation from the project base point, and the project base point's elevation.
        private double m_elevation;
        private double m_projectBase;
        private bool m_storey;
        private ScopeBoxInfo m_scopeBox;
        private object[] m_init;

        public ProjectWizardLevel()
        {
        }

        /// <summary>
        /// A copy of the level with the next free name ("Level 1 (2)"), not in the project yet.
        /// </summary>
        public ProjectWizardLevel(ProjectWizardLevel level, ObservableCollection<ProjectWizardLevel> levels) : this(level)
        {
            string name;
            int i = 2;
            do
            {
                name = level.Name + " (" + i++ + ")";
            }
            while (levels.Any(l => l.Name == name));
            setNameQuiet(name);
            IsLevelInCurrProj = false;
            LevelElementId = null;
            LinkInstance = null;
            IsEnable = DefaultEnable = true;
        }

        /// <summary>
        /// A new level.
        /// </summary>
        public ProjectWizardLevel(double elevation, string name, int elevationBaseCode, bool isEnable)
        {
            setNameQuiet(name);
            ElevationBaseCode = elevationBaseCode;
            m_elevation = elevation;
            IsEnable = DefaultEnable = isEnable;
            m_scopeBox = ScopeBoxInfo.Create(null);
        }

        /// <summary>
        /// A level of the document.
        /// </summary>
        public ProjectWizardLevel(Document doc, ElementId id, bool isCurrent)
        {
            Level level = (Level)doc.GetElement(id);
            setCurrent(level);
            read(level);
            IsLevelInCurrProj = isCurrent;
            recordInitMembers();
        }

        /// <summary>
        /// A copy of the level's values.
        /// </summary>
        public ProjectWizardLevel(ProjectWizardLevel level)
        {
            setNameQuiet(level.Name);
            Element = level.Element;
            LinkInstance = level.LinkInstance;
            LinkDoc = level.LinkDoc;
            Transform = level.Transform;
            IsCurrent = level.IsCurrent;
            IsEnable = level.IsEnable;
            DefaultEnable = level.DefaultEnable;
            m_elevation = level.m_elevation;
            m_projectBase = level.m_projectBase;
            m_storey = level.m_storey;
            m_scopeBox = level.m_scopeBox;
            ElevationBaseCode = level.ElevationBaseCode;
            ElevationBase = level.ElevationBase;
            IsLevelInCurrProj = level.IsLevelInCurrProj;
            LevelElementId = level.LevelElementId;
            m_init = level.m_init;
        }

        public override string Name
        {
            get => base.Name;
            set
            {
                string old = base.Name;
                setNameQuiet(value);
                OnPropertyChanged();
                CheckIsNameUniqueAction?.Invoke(this, old);
                UpdateBtnStatus?.Invoke();
            }
        }

        public void restoreName(string name)
        {
            setNameQuiet(name);
            OnPropertyChanged(nameof(Name));
        }

        /// <summary>
        /// Millimetres from the elevation base.
        /// </summary>
        public double Elevation
        {
            get => m_elevation + (ElevationBaseCode == 1 ? m_projectBase : 0.0);
            set
            {
                m_elevation = value - (ElevationBaseCode == 1 ? m_projectBase : 0.0);
                OnPropertyChanged();
                OrderByElevationAction?.Invoke();
                UpdateBtnStatus?.Invoke();
            }
        }

        /// <summary>
        /// 0 project base point, 1 survey point.
        /// </summary>
        public int ElevationBaseCode { get; set; }

        /// <summary>
        /// The name of the elevation base.
        /// </summary>
        public string ElevationBase { get; set; }

        /// <summary>
        /// Shows the elevation from the base of the code; the survey point's from the project base
        /// point's elevation.
        /// </summary>
        public void SetElevationBase(int code, double projectBaseElevation)
        {
            ElevationBaseCode = code;
            m_projectBase = projectBaseElevation;
            OnPropertyChanged(nameof(Elevation));
        }

        /// <summary>
        /// A building story.
        /// </summary>
        public bool Storey
        {
            get => m_storey;
            set
            {
                if (m_storey == value)
                {
                    return;
                }
                m_storey = value;
                OnPropertyChanged();
                UpdateMultiBuildCheck?.Invoke(value);
                UpdateBtnStatus?.Invoke();
            }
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

        public bool IsLevelInCurrProj { get; set; }

        /// <summary>
        /// The level's id in the project, or in the linked model for a linked level.
        /// </summary>
        public ElementId LevelElementId { get; set; }

        public bool HasChanged()
        {
            return !IsLevelInCurrProj || m_init == null || !m_init.SequenceEqual(state());
        }

        public void recordInitMembers()
        {
            m_init = state();
        }

        public void restoreLevel()
        {
            if (m_init == null)
            {
                return;
            }
            setNameQuiet((string)m_init[0]);
            m_elevation = (double)m_init[1];
            m_storey = (bool)m_init[2];
            m_scopeBox = (ScopeBoxInfo)m_init[3];
            IsEnable = DefaultEnable;
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Elevation));
            OnPropertyChanged(nameof(Storey));
            OnPropertyChanged(nameof(ScopeBox));
        }

        public override void SetOtherData(RevitLinkInstance linkInstance, Element element)
        {
            base.SetOtherData(linkInstance, element);
            read((Level)element);
            IsLevelInCurrProj = false;
        }

        private object[] state()
        {
            return new object[] { Name, m_elevation, m_storey, m_scopeBox };
        }

        private void read(Level level)
        {
            setNameQuiet(level.Name);
            LevelElementId = level.Id;
            m_elevation = level.Elevation * 304.8;
            m_storey = level.GetParameterInt(BuiltInParameter.LEVEL_IS_BUILDING_STORY) == 1;
            ElevationBaseCode = level.Document.GetElement(level.GetTypeId())?.GetParameterInt(BuiltInParameter.LEVEL_REL_ELEV_BEHAVIOR) ?? 0;
            ElevationBase = ElevationBaseCode == 1 ? "Survey Point" : "Project Base Point";
            m_scopeBox = ScopeBoxInfo.Create(level.Document.GetElement(level.GetParameterElementId(BuiltInParameter.DATUM_VOLUME_OF_INTEREST)));
        }
    }
}
