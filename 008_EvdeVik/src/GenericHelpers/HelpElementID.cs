/*
 * Numeric help IDs in three blocks: main tabs at 3000000 plus a running number, settings pages at
 * 3010000, and override pages at 3020000. Settings and override IDs each add their zero-based
 * position plus 2. The integer value is what gets sent, as a string, to the help callback. The
 * conversion helpers rebuild IDs by adding an index to a block's base, so values must stay in
 * sequence.
 */
namespace GenericHelpers;

public enum HelpElementID
    {
        // Main Window TabControl
        TabBar = 3000000 + 1,
        /// <summary>
        /// A section index is added to TabBar_Settings: 0 gives 3000002 here, 1 gives TabBar_Other,
        /// and an undefined result falls back to Settings.
        /// </summary>
        TabBar_Settings = 3000000 + 2,
        TabBar_Other = 3000000 + 3,
        TabBar_PrintmodeOverrides = 3000000 + 4,
        TabBar_Cutter = 3000000 + 5,
        TabBar_ImportOptions = 3000000 + 6,

        // TabBar_Settings Page
        TabBar_General      = 3010000 + (0 + 2),
        /// <summary>
        /// Tab index 1 plus TabBar_General's 3010002 gives 3010003, which is this entry; inserting
        /// a member mid-list would shift every later mapping.
        /// </summary>
        TabBar_HotFolder    = 3010000 + (1 + 2),
        TabBar_MediaSetup   = 3010000 + (2 + 2),
        TabBar_LayoutManager = 3010000 + (3 + 2),
        TabBar_PrinterStatus = 3010000 + (4 + 2),
        TabBar_Job_Reserve  = 3010000 + (5 + 2),
        TabBar_Cropmarks    = 3010000 + (6 + 2),
        TabBar_PrintLabels = 3010000 + (7 + 2),
        TabBar_Decorations = 3010000 + (8 + 2),
        TabBar_PDF_Export = 3010000 + (9 + 2),
        TabBar_Grommet = 3010000 + (10 + 2),
        TabBar_PrinterOptions = 3010000 + (11 + 2),
        TabBar_ColorAdjustments = 3010000 + (12 + 2),
        TabBar_SeparationCurves = 3010000 + (13 + 2),
        TabBar_MaxInk = 3010000 + (14 + 2),
        TabBar_IccProfiles = 3010000 + (15 + 2),
        TabBar_Halftones = 3010000 + (16 + 2),
        TabBar_VariableDot = 3010000 + (17 + 2),
        TabBar_Performance = 3010000 + (18 + 2),
        TabBar_LayerProfile = 3010000 + (19 + 2),
        TabBar_BmpOptions   = 3010000 + (20 + 2),
        TabBar_Resolution = 3010000 + (21 + 2),
        TabBar_ColorActions = 3010000 + (22 + 2),
        TabBar_CutterOptions  = 3010000 + (23 + 2),
        TabBar_Regmarks = 3010000 + (24 + 2),
        TabBar_Sorting = 3010000 + (25 + 2),
        TabBar_Weedborders = 3010000 + (26 + 2),
        TabBar_Costing = 3010000 + (27 + 2),
        TabBar_Log = 3010000 + (28 + 2),
        TabBar_History = 3010000 + (29 + 2),
        TabBar_Notes = 3010000 + (30 + 2),
        TabBar_Cost = 3010000 + (31 + 2),
        TabBar_ContourCut = 3010000 + (32 + 2),
        TabBar_Options_General = 3010000 + (33 + 2),
        TabBar_Options_Basefolder = 3010000 + (34 + 2),
        TabBar_Options_Rip = 3010000 + (35 + 2),
        TabBar_Options_Process = 3010000 + (36 + 2),
        TabBar_Options_Preview = 3010000 + (37 + 2),
        TabBar_Criteria = 3010000 + (38 + 2),
        TabBar_InkRemoval = 3010000 + (39 + 2),
        TabBar_Options_Camera = 3010000 + (40 + 2),
        TabBar_ShapeNesting = 3010000 + (41 + 2),
        TabBar_Options_PDF = 3010000 + (42 + 2),
        TabBar_PDF_Import = 3010000 + (43 + 2),
        TabBar_VDW_Settings = 3010000 + (44 + 2),
        TabBar_QScheduling_Options = 3010000 + (45 + 2),
        TabBar_Options_Clipping= 3010000 + (46 + 2),
        /// <summary>
        /// This is the last settings ID, 3010049 for index 47; index 48 gives an undefined value
        /// and falls back to TabBar_General.
        /// </summary>
        Tarbar_Confidence_Strip= 3010000 + (47 + 2),

        // TabBar_Overrides Page
        TabBar_Reserved = 3020000 + (0 + 2),
        /// <summary>
        /// The same position-plus-2 pattern applies, so this page is 3020003.
        /// </summary>
        ColorActionsPage = 3020000 + (1 + 2),
        ManageDeviceSpots_Export = 3020000 + (2 + 2),
        ManageDeviceSpots_Import = 3020000 + (3 + 2),
        ManageDeviceSpots_CreateSwatch = 3020000 + (4 + 2),
        ManageDeviceSpots_ColorVariatiobn = 3020000 + (5 + 2)
    }
