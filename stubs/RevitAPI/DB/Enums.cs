// Stands in for the enumerations of Revit's RevitAPI (Autodesk.Revit.DB and sub-namespaces) that the add-in
// names. Only the members the code uses; the numbers of categories and parameters that the code compares
// as integers keep Revit's values, the rest are this stand-in's own.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_AreaSchemeLines = -2009001,
        OST_CLines = -2009002,
        OST_CableTray = -2008130,
        OST_CableTrayTags = -2009003,
        OST_Cameras = -2009004,
        OST_Ceilings = -2000038,
        OST_Columns = -2000100,
        OST_Conduit = -2008132,
        OST_Dimensions = -2000260,
        OST_Doors = -2000023,
        OST_DuctAccessory = -2008016,
        OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010,
        OST_DuctTags = -2009005,
        OST_DuctTerminal = -2008013,
        OST_FireAlarmDevices = -2009006,
        OST_FlexDuctCurves = -2008020,
        OST_FlexPipeCurves = -2008050,
        OST_Floors = -2000032,
        OST_Furniture = -2009007,
        OST_GenericModel = -2000151,
        OST_Grids = -2000220,
        OST_IOSDetailGroups = -2009008,
        OST_IOSModelGroups = -2009009,
        OST_Levels = -2000240,
        OST_Lines = -2000051,
        OST_Mass = -2003400,
        OST_MEPSpaceTags = -2009010,
        OST_MEPSpaces = -2009011,
        OST_MechanicalEquipment = -2001140,
        OST_MultiCategoryTags = -2009012,
        OST_Parking = -2009013,
        OST_PipeAccessory = -2008055,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_PipeSegments = -2009014,
        OST_PipeTags = -2009015,
        OST_PlumbingFixtures = -2001160,
        OST_Ramps = -2009016,
        OST_RoofSoffit = -2009017,
        OST_RoomSeparationLines = -2009018,
        OST_RoomTags = -2009019,
        OST_Rooms = -2000160,
        OST_RvtLinks = -2001352,
        OST_SpecialityEquipment = -2009020,
        OST_Sprinklers = -2008099,
        OST_Stairs = -2009021,
        OST_StairsRailing = -2009022,
        OST_StructuralColumns = -2001330,
        OST_StructuralFraming = -2001320,
        OST_TextNotes = -2000300,
        OST_TitleBlocks = -2009023,
        OST_Viewers = -2009024,
        OST_Views = -2000279,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Wire = -2009025,
        OST_CableTrayFitting = -2008126,
        OST_ConduitFitting = -2008128,
        OST_DetailComponents = -2009026,
        OST_GenericAnnotation = -2009027,
        OST_PipingSystem = -2009028,
        OST_DuctSystem = -2009029,
        OST_CableTrayRun = -2009030,
        OST_ConduitRun = -2009031,
        OST_Materials = -2009032,
        OST_FillPatterns = -2009033,
        OST_LineStyles = -2009034,
        OST_TextNoteType = -2009035,
        OST_ElectricalEquipment = -2009036,
        OST_LightingFixtures = -2009037,
        OST_SharedBasePoint = -2009038,
        OST_ProjectBasePoint = -2009039,
        OST_Rebar = -2009040,
        OST_FilledRegion = -2009041,
        OST_DuctInsulations = -2009042,
        OST_PipeInsulations = -2009043,
        OST_Roofs = -2009044,
        OST_Site = -2009045,
        OST_Topography = -2009046,
        OST_Sheets = -2009047,
        OST_ReferenceLines = -2009048,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1200001,
        ALL_MODEL_MARK = -1200002,
        ALL_MODEL_TYPE_NAME = -1200003,
        DIM_DISPLAY_DIMENSION_LINE = -1200004,
        DIM_EQ_UNEQ_WITH_USER_TEXT = -1200005,
        DIM_INTERSECTION_OFFSET = -1200006,
        DIM_LEADER_OFFSET = -1200007,
        DIM_LEADER_TYPE = -1200008,
        DIM_LINE_BRK_SIZE = -1200009,
        DIM_LINE_SNAP_DIST = -1200010,
        DIM_LINE_STYLE = -1200011,
        DIM_PREFIX_SUFFIX = -1200012,
        DIM_SNAP_IGNORE = -1200013,
        DIM_STACK_LEADER_LENGTH_PARAM = -1200014,
        DIM_STYLE_TICK_MARK_PEN = -1200015,
        DIM_TEXT_BACKGROUND = -1200016,
        DIM_TICK_JUMP_LENGTH = -1200017,
        DIM_TICK_SIZE = -1200018,
        DIM_WITNESS_LINE_CONTROL = -1200019,
        DIM_WITNESS_LINE_LENGTH = -1200020,
        ELECTRICAL_CABLETRAY_BEND_RADIUS = -1200021,
        ELEM_FAMILY_AND_TYPE_PARAM = -1200022,
        ELEM_TYPE_PARAM = -1200023,
        ELEV_HEAD_DIR = -1200024,
        FAMILY_LEVEL_OFFSET_PARAM = -1200025,
        FAMILY_LEVEL_PARAM = -1200026,
        FAMILY_TOP_LEVEL_OFFSET_PARAM = -1200027,
        FAMILY_TOP_LEVEL_PARAM = -1200028,
        FILLED_REGION_BACKGROUND_PATTERN_ID = -1200029,
        FILLED_REGION_FILL_PATTERN_ID = -1200030,
        FILLED_REGION_FOREGROUND_PATTERN_ID = -1200031,
        FILLED_REGION_IS_MASKING = -1200032,
        FILL_BACKGROUND = -1200033,
        FILL_PATTERN_BACKGROUND = -1200034,
        FLOOR_ATTR_THICKNESS_PARAM = -1200035,
        INSTANCE_ELEVATION_PARAM = -1200036,
        INSTANCE_FREE_HOST_OFFSET_PARAM = -1200037,
        INSTANCE_REFERENCE_LEVEL_PARAM = -1200038,
        LEADER_LINE = -1200039,
        LEADER_OFFSET_SHEET = -1200040,
        LEVEL_ELEV = -1200041,
        LINE_COLOR = -1200042,
        LINE_PEN = -1200043,
        RBS_CABLETRAY_HEIGHT_PARAM = -1200044,
        RBS_CABLETRAY_WIDTH_PARAM = -1140122,
        RBS_CONDUIT_DIAMETER_PARAM = -1140127,
        RBS_CONDUIT_OFFSET_PARAM = -1200045,
        RBS_CTC_SERVICE_TYPE = -1200046,
        RBS_CURVETYPE_DEFAULT_CROSS_PARAM = -1200047,
        RBS_CURVETYPE_DEFAULT_ELBOW_PARAM = -1200048,
        RBS_CURVETYPE_DEFAULT_TAKEOFF_PARAM = -1200049,
        RBS_CURVETYPE_DEFAULT_TEE_PARAM = -1200050,
        RBS_CURVETYPE_DEFAULT_TRANSITION_PARAM = -1200051,
        RBS_CURVE_DIAMETER_PARAM = -1114103,
        RBS_CURVE_HEIGHT_PARAM = -1114102,
        RBS_CURVE_WIDTH_PARAM = -1114101,
        RBS_DUCT_DIAMETER_PARAM = -1200052,
        RBS_DUCT_SLOPE = -1200053,
        RBS_DUCT_SYSTEM_ABBREVIATION = -1200054,
        RBS_DUCT_SYSTEM_TYPE_PARAM = -1200055,
        RBS_END_OFFSET_PARAM = -1200056,
        RBS_EQ_DIAMETER_CALC = -1200057,
        RBS_FLOW_DIRECTION_PARAM = -1200058,
        RBS_OFFSET_PARAM = -1114132,
        RBS_PIPE_DIAMETER_PARAM = -1200059,
        RBS_PIPE_INNER_DIAM_PARAM = -1200060,
        RBS_PIPE_INSULATION_THICKNESS = -1200061,
        RBS_PIPE_OUTER_DIAMETER = -1140238,
        RBS_PIPE_SEGMENT_DEVICE_PARAM = -1200062,
        RBS_PIPE_SLOPE = -1200063,
        RBS_PIPE_SYSTEM_TYPE_PARAM = -1200064,
        RBS_PIPING_SYSTEM_TYPE_PARAM = -1200065,
        RBS_REFERENCE_INSULATION_THICKNESS = -1200066,
        RBS_START_LEVEL_PARAM = -1200067,
        RBS_START_OFFSET_PARAM = -1200068,
        RBS_SYSTEM_ABBREVIATION_PARAM = -1200069,
        RBS_SYSTEM_CLASSIFICATION_PARAM = -1200070,
        RBS_SYSTEM_NAME_PARAM = -1200071,
        RBS_SYSTEM_TYPE_PARAM = -1200072,
        RELBOW_RISE_ANGLE = -1200073,
        ROOM_NUMBER = -1200074,
        SPOT_COORD_ANGULAR = -1200075,
        SYMBOL_FAMILY_NAME_PARAM = -1200076,
        SYMBOL_ID_PARAM = -1200077,
        SYMBOL_NAME_PARAM = -1200078,
        TEXT_BACKGROUND = -1200079,
        TEXT_BOX_VISIBILITY = -1200080,
        TEXT_FONT = -1200081,
        TEXT_SHOW_PROPERTIES_BORDER = -1200082,
        TEXT_SIZE = -1200083,
        TEXT_STYLE_BOLD = -1200084,
        TEXT_WIDTH_SCALE = -1200085,
        VIEW_SCALE_PULLDOWN_METRIC = -1200086,
        WALL_BASE_CONSTRAINT = -1200087,
        WALL_BASE_OFFSET = -1200088,
        WALL_KEY_REF_PARAM = -1200089,
        WALL_USER_HEIGHT_PARAM = -1200090,
        CURVE_ELEM_LENGTH = -1200091,
        ELEM_CATEGORY_PARAM = -1200092,
        ELEM_FAMILY_PARAM = -1200093,
        VIEW_NAME = -1200094,
        WALL_TOP_OFFSET = -1200095,
        WALL_HEIGHT_TYPE = -1200096,
    }

    public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }
    public enum ParameterType { Invalid = 0, Text = 1, Integer = 2, Number = 3, Length = 4, Angle = 9, YesNo = 10, Material = 11 }
    public enum UnitType { UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area = 1, UT_Volume = 2, UT_Angle = 3, UT_Number = 4 }
    public enum DisplayUnitType { DUT_UNDEFINED = -2, DUT_CUSTOM = -1, DUT_METERS = 0, DUT_CENTIMETERS = 1, DUT_MILLIMETERS = 2, DUT_DECIMAL_FEET = 3, DUT_DECIMAL_DEGREES = 15 }
    public enum BuiltInParameterGroup { INVALID = -1, PG_DATA = -5000100, PG_ANALYTICAL_MODEL = -5000200, PG_TEXT = -5000300, PG_GEOMETRY = -5000400, PG_IDENTITY_DATA = -5000500, PG_CONSTRAINTS = -5000600, PG_MECHANICAL = -5000700 }
    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 19, Reference = 128, Logical = 256, BlankEnd = 513, NodeReference = 1024, MasterSurface = 2048, AllModes = 16777215 }
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }
    public enum Domain { DomainUndefined = 0, DomainHvac = 1, DomainElectrical = 2, DomainPiping = 3, DomainCableTrayConduit = 4 }
    public enum FlowDirectionType { Bidirectional = 0, In = 1, Out = 2 }
    public enum MEPSystemClassification { UndefinedSystemClassification = 0, SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3, SupplyHydronic = 7, ReturnHydronic = 8, DomesticHotWater = 17, DomesticColdWater = 18, Sanitary = 19, FireProtectWet = 21, OtherPipe = 24, CableTrayConduit = 30, OtherAir = 31 }
    public enum PartType { Undefined = 0, Normal = 1, DuctMounted = 2, JunctionBox = 3, Elbow = 5, Tee = 6, Cross = 7, Transition = 8, Union = 9, Cap = 10, TapPerpendicular = 11, TapAdjustable = 12, Offset = 13 }
    public enum ViewType { Undefined = 0, FloorPlan = 1, CeilingPlan = 2, Elevation = 3, ThreeD = 4, Schedule = 5, DrawingSheet = 6, Report = 8, DraftingView = 10, Legend = 11, EngineeringPlan = 115, AreaPlan = 116, Section = 117, Detail = 118, CostReport = 119, LoadsReport = 120, PresureLossReport = 121, ColumnSchedule = 122, PanelSchedule = 123, Walkthrough = 124, Rendering = 125, SystemBrowser = 126, ProjectBrowser = 7, Internal = 214 }
    public enum ViewFamily { Invalid = 0, ThreeDimensional = 102, Walkthrough = 103, ImageView = 104, Schedule = 106, CostReport = 107, Sheet = 108, Legend = 109, FloorPlan = 110, CeilingPlan = 111, AreaPlan = 112, StructuralPlan = 113, Section = 114, Detail = 115, Elevation = 116, Drafting = 117 }
    public enum TagMode { TM_ADDBY_CATEGORY = 0, TM_ADDBY_MULTICATEGORY = 1, TM_ADDBY_MATERIAL = 2 }
    public enum TagOrientation { Horizontal = 0, Vertical = 1, AnyModelDirection = 2 }
    public enum TextAlignFlags { TEF_ALIGN_LEFT = 64, TEF_ALIGN_RIGHT = 128, TEF_ALIGN_CENTER = 256, TEF_ALIGN_TOP = 512, TEF_ALIGN_BOTTOM = 1024, TEF_ALIGN_MIDDLE = 2048 }
    public enum HorizontalTextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum VerticalTextAlignment { Top = 0, Middle = 1, Bottom = 2 }
    public enum ElementTypeGroup { TextNoteType = 0, DuctType = 1, PipeType = 2, WallType = 3, LevelType = 4, DimensionType = 5, LinearDimensionType = 6 }
    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Pending = 4, Error = 5, Proceed = 6 }
    public enum WallLocationLine { WallCenterline = 0, CoreCenterline = 1, FinishFaceExterior = 2, FinishFaceInterior = 3, CoreExterior = 4, CoreInterior = 5 }
    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }
    public enum FailureProcessingResult { Continue = 0, ProceedWithRollBack = 1, ProceedWithCommit = 2, WaitForUserInput = 3 }
    public enum ChangePriority { Structure = 1, FloorsRoofsStructuralWalls = 2, MEPSystems = 10, MEPAccessories = 11, MEPFixtures = 12, Annotations = 15, Views = 16, DetailComponents = 17, Rooms = 18 }
    public enum ContourType { External = 0, Internal = 1 }

    namespace Structure
    {
        public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }
    }

    namespace Plumbing
    {
        public enum PipeSystemType { UndefinedSystemType = 0, SupplyHydronic = 7, ReturnHydronic = 8, DomesticHotWater = 17, DomesticColdWater = 18, Sanitary = 19, OtherPipe = 24 }
    }

    namespace Mechanical
    {
        public enum DuctSystemType { UndefinedSystemType = 0, SupplyAir = 1, ReturnAir = 2, ExhaustAir = 3, OtherAir = 31 }
        public enum DuctShape { Round = 0, Rectangular = 1, Oval = 2 }
    }
}
