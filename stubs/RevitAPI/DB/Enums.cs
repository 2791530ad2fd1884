// Revit's stand-in: the enumerations of Autodesk.Revit.DB that BelviLix names. Values are the stand-in's own.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Areas = -2003200, OST_Assemblies = -2000267, OST_CableTray = -2008130, OST_CableTrayFitting = -2008126,
        OST_Casework = -2001000, OST_Ceilings = -2000038, OST_CommunicationDevices = -2008081, OST_Conduit = -2008132,
        OST_ConduitFitting = -2008128, OST_CurtainWallPanels = -2000170, OST_DataDevices = -2008083, OST_DetailComponents = -2002000,
        OST_Doors = -2000023, OST_DuctAccessory = -2008016, OST_DuctCurves = -2008000, OST_DuctFitting = -2008010,
        OST_DuctInsulations = -2008123, OST_DuctLinings = -2008179, OST_DuctTerminal = -2008013, OST_DuctSystem = -2008015,
        OST_ElectricalCircuit = -2008037, OST_ElectricalEquipment = -2001040, OST_ElectricalFixtures = -2001060, OST_Elev = -2000535,
        OST_FireAlarmDevices = -2008085, OST_FlexDuctCurves = -2008020, OST_FlexPipeCurves = -2008050, OST_Floors = -2000032,
        OST_Furniture = -2000080, OST_FurnitureSystems = -2001100, OST_GenericModel = -2000151, OST_GridChains = -2000221,
        OST_Grids = -2000220, OST_IOSModelGroups = -2000095, OST_Levels = -2000240, OST_LightingDevices = -2008087,
        OST_LightingFixtures = -2001120, OST_Lines = -2000051, OST_MEPSpaces = -2003600, OST_Mass = -2003400,
        OST_Materials = -2000700, OST_MechanicalEquipment = -2001140, OST_NurseCallDevices = -2008077, OST_Parking = -2001180,
        OST_Parts = -2000269, OST_Phases = -2000260, OST_PipeAccessory = -2008055, OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049, OST_PipeInsulations = -2008122, OST_PipingSystem = -2008043, OST_PlaceHolderDucts = -2008161,
        OST_PlaceHolderPipes = -2008160, OST_Planting = -2001360, OST_PlumbingFixtures = -2001160, OST_ProjectInformation = -2003101,
        OST_Rebar = -2009000, OST_Roofs = -2000035, OST_Rooms = -2000160, OST_SectionBox = -2000301,
        OST_SecurityDevices = -2008079, OST_Site = -2001260, OST_SpecialityEquipment = -2001350, OST_Sprinklers = -2008099,
        OST_Stairs = -2000120, OST_StructuralColumns = -2001330, OST_StructuralFoundation = -2001300, OST_StructuralFraming = -2001320,
        OST_TelephoneDevices = -2008075, OST_Views = -2000279, OST_VolumeOfInterest = -2006000, OST_Walls = -2000011,
        OST_Windows = -2000014, OST_Wire = -2008039, OST_Sheets = -2003100, OST_GenericAnnotation = -2000150,
        OST_DetailComponentTags = -2000970, OST_DuctTags = -2008003, OST_PipeTags = -2008047, OST_MechanicalEquipmentTags = -2005020,
        OST_FabricationDuctwork = -2008193,
        OST_DuctFittingTags = -2009900, OST_DuctTerminalTags = -2009901, OST_DuctAccessoryTags = -2009902, OST_PipeFittingTags = -2009903, OST_PipeAccessoryTags = -2009904, OST_SprinklerTags = -2009905, OST_PlumbingFixtureTags = -2009906, OST_ElectricalEquipmentTags = -2009907, OST_ElectricalFixtureTags = -2009908, OST_LightingFixtureTags = -2009909, OST_LightingDeviceTags = -2009910, OST_FireAlarmDeviceTags = -2009911, OST_DataDeviceTags = -2009912, OST_CommunicationDeviceTags = -2009913, OST_SecurityDeviceTags = -2009914, OST_TelephoneDeviceTags = -2009915, OST_NurseCallDeviceTags = -2009916, OST_CableTrayTags = -2009917, OST_CableTrayFittingTags = -2009918, OST_ConduitTags = -2009919, OST_ConduitFittingTags = -2009920, OST_GenericModelTags = -2009921, OST_FlexDuctTags = -2009922, OST_FlexPipeTags = -2009923, OST_WireTags = -2009924, OST_FabricationPipework = -2008208, OST_TextNotes = -2000300, OST_RvtLinks = -2001352, OST_MEPSpaceSeparationLines = -2003238, OST_RoomSeparationLines = -2000066
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1100000,
        /// <summary>
        /// Only ALL_MODEL_INSTANCE_COMMENTS has a set value, and each later name counts up by one
        /// from it (ALL_MODEL_MANUFACTURER is -1099999, ALL_MODEL_MARK -1099998). A parameter's int
        /// here therefore depends on its place in this list, unlike Revit, where each built-in
        /// parameter has its own fixed value.
        /// </summary>
        ALL_MODEL_MANUFACTURER, ALL_MODEL_MARK, ALL_MODEL_MODEL, ALL_MODEL_TYPE_NAME, ALL_MODEL_TYPE_COMMENTS,
        ALL_MODEL_DESCRIPTION, DATUM_TEXT, ELEM_FAMILY_AND_TYPE_PARAM, ELEM_FAMILY_PARAM, ELEM_TYPE_PARAM,
        ELEM_CATEGORY_PARAM, INSTANCE_REFERENCE_LEVEL_PARAM, LEVEL_IS_BUILDING_STORY, LEVEL_ELEV,
        LEVEL_REL_ELEV_BEHAVIOR, MECHANICAL_SYSTEM_ABBREVIATION_PARAM, MODELGROUP_NAME, PHASE_SEQUENCE_NUMBER,
        PLAN_VIEW_LEVEL, RBS_CABLETRAY_HEIGHT_PARAM, RBS_CABLETRAY_WIDTH_PARAM, RBS_CONDUIT_DIAMETER_PARAM,
        RBS_CONNECTOR_HEIGHT, RBS_CONNECTOR_WIDTH, RBS_CURVE_DIAMETER_PARAM, RBS_CURVE_HEIGHT_PARAM,
        RBS_CURVE_WIDTH_PARAM, RBS_PIPE_DIAMETER_PARAM, RBS_PIPE_FLUID_TEMPERATURE_PARAM, RBS_PIPE_FLUID_TYPE_PARAM,
        RBS_REFERENCE_INSULATION_THICKNESS, RBS_SYSTEM_BOTTOM_ELEVATION_PARAM, RBS_SYSTEM_CLASSIFICATION_PARAM,
        RBS_SYSTEM_NAME_PARAM, RBS_SYSTEM_TYPE_PARAM, RBS_OFFSET_PARAM, RBS_START_LEVEL_PARAM, RBS_DUCT_FLOW_PARAM,
        RBS_PIPE_FLOW_PARAM, RBS_VELOCITY, RBS_PIPE_VELOCITY_PARAM, RBS_PRESSURE_DROP, RBS_PIPE_PRESSUREDROP_PARAM,
        RBS_LOSS_COEFFICIENT, CURVE_ELEM_LENGTH, RBS_DUCT_SYSTEM_TYPE_PARAM, RBS_PIPING_SYSTEM_TYPE_PARAM,
        RBS_PIPE_SEGMENT_PARAM, ROOM_LOWER_OFFSET, ROOM_NAME, ROOM_NUMBER, ROOM_PHASE, ROOM_UPPER_LEVEL,
        ROOM_UPPER_OFFSET, SHEET_NAME, SHEET_NUMBER, SYMBOL_ID_PARAM, SYMBOL_NAME_PARAM, VIEWER_SHEET_NUMBER,
        VIEWER_VOLUME_OF_INTEREST_CROP, VIEWPORT_SHEET_NAME, VIEW_DEPENDENCY, VIEW_DESCRIPTION, VIEW_DETAIL_LEVEL,
        VIEW_DISCIPLINE, VIEW_NAME, VIEW_PARTS_VISIBILITY, VIEW_PHASE, VIEW_PHASE_FILTER, VIEW_SCALE,
        VIEW_SCALE_PULLDOWN_METRIC, VIEW_SUB_DISCIPLINE, VIEW_TEMPLATE, VOLUME_OF_INTEREST_NAME, WALL_KEY_REF_PARAM,
        FAMILY_CONTENT_PART_TYPE,
        IFC_EXPORT_ELEMENT_TYPE_AS, PHASE_CREATED, PHASE_DEMOLISHED, RBS_CALCULATED_SIZE,
        FAMILY_LEVEL_PARAM, INSTANCE_ELEVATION_PARAM, INSTANCE_FREE_HOST_OFFSET_PARAM, PROJECT_NAME, PROJECT_NUMBER,
        RBS_ELEC_PANEL_NAME, RBS_ELEC_CIRCUIT_NUMBER, DATUM_VOLUME_OF_INTEREST
    }

    public enum ViewType
    {
        Undefined = 0, FloorPlan = 1, EngineeringPlan = 115, AreaPlan = 116, CeilingPlan = 2, Elevation = 3, Section = 117,
        Detail = 118, ThreeD = 4, Schedule = 5, DraftingView = 10, DrawingSheet = 6, Legend = 11, Report = 8, ProjectBrowser = 7,
        SystemBrowser = 12, CostReport = 13, LoadsReport = 14, PresureLossReport = 15, PanelSchedule = 16, ColumnSchedule = 17,
        Walkthrough = 119, Rendering = 120, SystemsAnalysisReport = 121, Internal = 214
    }

    public enum ViewFamily
    {
        Invalid = 0, ThreeDimensional, Walkthrough, ImageView, Schedule, CostReport, LoadsReport, PressureLossReport, Legend,
        PanelSchedule, GraphicalColumnSchedule, StructuralPlan, Elevation, Section, Detail, FloorPlan, CeilingPlan, AreaPlan,
        Drafting, Sheet, SystemsAnalysisReport
    }

    public enum StorageType { None, Integer, Double, String, ElementId }
    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }
    public enum DisplayStyle { Undefined, Wireframe, HLR, Shading, ShadingWithEdges, Rendering, Realistic, FlatColors, RealisticWithEdges }
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }
}
