/*
 * Gathers into one static class a three-member enum of fixed test type numbers and a long list of
 * public static string fields, grouped by name prefix. The enum gives integer values that other
 * code can compare against or cast to and from. Every string field except MM_PILE holds a value
 * spelled exactly like its own name, so a field and the text it carries can be read
 * interchangeably; MM_PILE holds "MM_Pile" instead. Nothing here runs logic, and no call order is
 * needed: the static field initializers run once, before the class is first used, in the order
 * they are written.
 */
namespace dorvatra
{
    /// <summary>
    /// The class is static, so it cannot be instantiated and every member is reached as
    /// Define.Name. The string fields are static but neither const nor readonly. They therefore
    /// cannot serve as constant case labels or attribute arguments, which need compile-time
    /// constants. An assignment to one anywhere in the program also changes the value every later
    /// reader sees.
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// Test types (TESTTYPES.ID) whose test places open a data window of their own: plate
        /// load tests, temperature wells and laboratory tests.
        /// </summary>
        public enum EQTT
        {
            /// <summary>
            /// The numbers are explicit and not consecutive, with 5 left unnamed between STF_PLTM
            /// and TMP_WELL. Casting 5 to EQTT gives a value with no member name: Enum.IsDefined
            /// returns false for it and ToString prints "5".
            /// </summary>
            STF_PLTM = 4,
            /// <summary>
            /// A test type held as the integer 6 compares equal to (int)EQTT.TMP_WELL. Changing any
            /// of these three numbers changes which integer IDs match the members, so they must
            /// stay in step with the IDs they are compared against.
            /// </summary>
            TMP_WELL = 6,
            /// <summary>
            /// LAB_GMM is the highest value, 7. The underlying type is int by default, and
            /// default(EQTT) is 0, which none of the three members carries, so an unassigned EQTT
            /// field matches no member.
            /// </summary>
            LAB_GMM = 7
        }

        #region Public fields
        /// <summary>
        /// These two keys sit ahead of the alphabetical SET_ group further down. They are separate
        /// strings from SET_GOOGLE_MAPSIZE and SET_YANDEX_MAPSIZE, so the WIDTH and SIZE names
        /// never stand for the same value.
        /// </summary>
        public static string SET_GOOGLE_MAPWIDTH = "SET_GOOGLE_MAPWIDTH";
        public static string SET_YANDEX_MAPWIDTH = "SET_YANDEX_MAPWIDTH";
        public static string  LBL_DELETE = "LBL_DELETE";
        public static string  DLG_CONFIRM = "DLG_CONFIRM";
        public static string  LBL_MNEMO = "LBL_MNEMO";
        public static string  LBL_CALCTYPES = "LBL_CALCTYPES";
        public static string LBL_CMTMNEMO = "LBL_CMTMNEMO";

        /// <summary>
        /// This field is kept apart from the MSG_ group below. Its counterpart
        /// MSG_OPERATION_SUCCESS is declared there, and the two strings differ only in their last
        /// word.
        /// </summary>
        public static string MSG_OPERATION_FAILED = "MSG_OPERATION_FAILED";

        /// <summary>
        /// From here on, most prefix groups are listed in alphabetical order of their names.
        /// BLD_100 comes first because the digit 1 sorts before any letter. Keeping that order when
        /// adding a key makes near-duplicates easy to spot, and the compiler rejects a second field
        /// with the same name anyway.
        /// </summary>
        public static string BLD_100 = "BLD_100";
        public static string BLD_ANTENNA_GROUNDED = "BLD_ANTENNA_GROUNDED";
        public static string BLD_ANTENNA_ISOLATED = "BLD_ANTENNA_ISOLATED";
        public static string BLD_CHIMNEYS_100 = "BLD_CHIMNEYS_100";
        public static string BLD_CHIMNEYS_200 = "BLD_CHIMNEYS_200";
        public static string BLD_CHIMNEYS_300 = "BLD_CHIMNEYS_300";
        public static string BLD_CHIMNEYS_301 = "BLD_CHIMNEYS_301";
        public static string BLD_CONCRETE_ELEVATOR = "BLD_CONCRETE_ELEVATOR";
        public static string BLD_CONCRETE_ELEVATOR_MONOLITH = "BLD_CONCRETE_ELEVATOR_MONOLITH";
        public static string BLD_CONCRETE_ELEVATOR_MONOLITH_WITH_BLD = "BLD_CONCRETE_ELEVATOR_MONOLITH_WITH_BLD";
        public static string BLD_CONCRETE_ELEVATOR_WITH_BLD = "BLD_CONCRETE_ELEVATOR_WITH_BLD";
        public static string BLD_FULL_CONCRETE_FRAME = "BLD_FULL_CONCRETE_FRAME";
        public static string BLD_FULL_CONCRETE_FRAME_MONOLITH = "BLD_FULL_CONCRETE_FRAME_MONOLITH";
        public static string BLD_FULL_STEEL_FRAME = "BLD_FULL_STEEL_FRAME";
        public static string BLD_FULL_STEEL_FRAME_MONOLITH = "BLD_FULL_STEEL_FRAME_MONOLITH";
        public static string BLD_NO_EFFORTS_IN_CONSTRUCTIONS = "BLD_NO_EFFORTS_IN_CONSTRUCTIONS";
        public static string BLD_NO_FRAME_BIG_BLOCKS = "BLD_NO_FRAME_BIG_BLOCKS";
        public static string BLD_NO_FRAME_BIG_BLOCKS_ARMING = "BLD_NO_FRAME_BIG_BLOCKS_ARMING";
        public static string BLD_NO_FRAME_BIG_PANELS = "BLD_NO_FRAME_BIG_PANELS";
        public static string BLD_POWER_LINES_SUPPORT_ANKER = "BLD_POWER_LINES_SUPPORT_ANKER";
        public static string BLD_POWER_LINES_SUPPORT_CORNER = "BLD_POWER_LINES_SUPPORT_CORNER";
        public static string BLD_POWER_LINES_SUPPORT_STRAIGHT = "BLD_POWER_LINES_SUPPORT_STRAIGHT";
        public static string BLD_TOWER_BLOCK = "BLD_TOWER_BLOCK";
        public static string BLD_TOWER_RADIO = "BLD_TOWER_RADIO";
        public static string BLD_TOWER_SHORT_WAVE = "BLD_TOWER_SHORT_WAVE"; 
        
        public static string BTN_CANCEL = "BTN_CANCEL";
        public static string BTN_DEL = "BTN_DEL";
        public static string BTN_LOAD = "BTN_LOAD";
        public static string BTN_NEW = "BTN_NEW";
        public static string BTN_OK = "BTN_OK";
        public static string BTN_OPEN = "BTN_OPEN";
        /// <summary>
        /// BTN_SAV and BTN_SAVE are separate fields with different values, "BTN_SAV" and
        /// "BTN_SAVE". Choosing one or the other selects a different identifier, even though one
        /// name is a prefix of the other.
        /// </summary>
        public static string BTN_SAV = "BTN_SAV";
        public static string BTN_SAVE = "BTN_SAVE";
        public static string BTN_SET = "BTN_SET";
        public static string BTN_UNLOAD = "BTN_UNLOAD";

        /// <summary>
        /// Every CHR_ name except CHR_EY has a CLM_ twin with the same suffix in the next group,
        /// for example CHR_PHI and CLM_PHI. CHR_EY has no exact twin and lines up only with the
        /// CLM_EY25_ and CLM_EY50_ variants.
        /// </summary>
        public static string CHR_BQ = "CHR_BQ";
        public static string CHR_C = "CHR_C";
        public static string CHR_E = "CHR_E";
        public static string CHR_EOED = "CHR_EOED";
        public static string CHR_EY = "CHR_EY";
        public static string CHR_FNORM = "CHR_FNORM";
        public static string CHR_GAMMA = "CHR_GAMMA";
        public static string CHR_GMAX = "CHR_GMAX";
        public static string CHR_IC = "CHR_IC";
        public static string CHR_ID = "CHR_ID";
        public static string CHR_IL = "CHR_IL";
        public static string CHR_K0 = "CHR_K0";
        public static string CHR_KE = "CHR_KE";
        public static string CHR_KF = "CHR_KF";
        public static string CHR_MV = "CHR_MV";
        public static string CHR_OCR = "CHR_OCR";
        public static string CHR_PD = "CHR_PD";
        public static string CHR_PHI = "CHR_PHI";
        public static string CHR_QCORR = "CHR_QCORR";
        public static string CHR_QNORM = "CHR_QNORM";
        public static string CHR_QNORM2 = "CHR_QNORM2";
        public static string CHR_RF = "CHR_RF";
        public static string CHR_SIGMAV = "CHR_SIGMAV";
        public static string CHR_SIGMAV2 = "CHR_SIGMAV2";
        public static string CHR_SOILTYPE = "CHR_SOILTYPE";
        public static string CHR_ST = "CHR_ST";
        public static string CHR_VS = "CHR_VS";
        
        /// <summary>
        /// Besides the twins of the CHR_ names, this group holds suffixed variants such as
        /// CLM_EOED_BULS_SANG_MIN and CLM_PHI_ROB. Each variant is its own string, so "CLM_PHI" and
        /// "CLM_PHI_ROB" never compare equal. However, a StartsWith("CLM_PHI") test matches all
        /// seven PHI entries, CLM_PHI itself plus six variants.
        /// </summary>
        public static string CLM_BQ = "CLM_BQ";
        public static string CLM_C = "CLM_C";
        public static string CLM_E = "CLM_E";
        public static string CLM_EOED = "CLM_EOED";
        public static string CLM_EOED_BULS = "CLM_EOED_BULS";
        public static string CLM_EOED_BULS_CL = "CLM_EOED_BULS_CL";
        public static string CLM_EOED_BULS_SANG_AVG = "CLM_EOED_BULS_SANG_AVG";
        public static string CLM_EOED_BULS_SANG_MAX = "CLM_EOED_BULS_SANG_MAX";
        public static string CLM_EOED_BULS_SANG_MIN = "CLM_EOED_BULS_SANG_MIN";
        public static string CLM_EOED_KULH = "CLM_EOED_KULH";
        public static string CLM_EOED_LUNNE = "CLM_EOED_LUNNE";
        public static string CLM_EOED_MITCHEL = "CLM_EOED_MITCHEL";
        public static string CLM_EOED_ROB = "CLM_EOED_ROB";
        public static string CLM_EY25_ROB = "CLM_EY25_ROB";
        public static string CLM_EY25_SCHMERT = "CLM_EY25_SCHMERT";
        public static string CLM_EY50_ROB = "CLM_EY50_ROB";
        public static string CLM_EY50_SCHMERT = "CLM_EY50_SCHMERT";
        public static string CLM_E_SP47 = "CLM_E_SP47";
        public static string CLM_E_TSN2001 = "CLM_E_TSN2001";
        public static string CLM_FNORM = "CLM_FNORM";
        public static string CLM_GAMMA = "CLM_GAMMA";
        public static string CLM_GMAX = "CLM_GMAX";
        public static string CLM_IC = "CLM_IC";
        public static string CLM_ID = "CLM_ID";
        public static string CLM_IL = "CLM_IL";
        public static string CLM_K0 = "CLM_K0";
        public static string CLM_KE = "CLM_KE";
        public static string CLM_KF = "CLM_KF";
        public static string CLM_MV = "CLM_MV";
        public static string CLM_OCR = "CLM_OCR";
        public static string CLM_OCR_MAYNE = "CLM_OCR_MAYNE";
        public static string CLM_PD = "CLM_PD";
        public static string CLM_PHI = "CLM_PHI";
        public static string CLM_PHI_CAQUOT = "CLM_PHI_CAQUOT";
        public static string CLM_PHI_DEBEER = "CLM_PHI_DEBEER";
        public static string CLM_PHI_DURG = "CLM_PHI_DURG";
        public static string CLM_PHI_HERM = "CLM_PHI_HERM";
        public static string CLM_PHI_KOPP = "CLM_PHI_KOPP";
        public static string CLM_PHI_ROB = "CLM_PHI_ROB";
        public static string CLM_QCORR = "CLM_QCORR";
        public static string CLM_QNORM = "CLM_QNORM";
        public static string CLM_QNORM2 = "CLM_QNORM2";
        public static string CLM_RF = "CLM_RF";
        public static string CLM_SIGMAV = "CLM_SIGMAV";
        public static string CLM_SIGMAV2 = "CLM_SIGMAV2";
        public static string CLM_SOILTYPE = "CLM_SOILTYPE";
        public static string CLM_ST = "CLM_ST";
        public static string CLM_VS = "CLM_VS";
        public static string CLM_VS_BALDI = "CLM_VS_BALDI";
        public static string CLM_VS_JAM = "CLM_VS_JAM";


        /// <summary>
        /// EPRT_YES and EPRT_NO hold different strings from SET_YES and SET_NO in the SET_ group,
        /// even though their suffixes match. Code that checks one pair does not see the other.
        /// </summary>
        public static string EPRT_ELECTRIC = "EPRT_ELECTRIC";
        public static string EPRT_HEAVY = "EPRT_HEAVY";
        public static string EPRT_HYDRAULIC = "EPRT_HYDRAULIC";
        public static string EPRT_LIGHT = "EPRT_LIGHT";
        public static string EPRT_MECHANIC = "EPRT_MECHANIC";
        public static string EPRT_MEDIUM = "EPRT_MEDIUM";
        public static string EPRT_NO = "EPRT_NO";
        public static string EPRT_POINTSIDE = "EPRT_POINTSIDE";
        public static string EPRT_QCFS = "EPRT_QCFS";
        public static string EPRT_QCNBLOWS = "EPRT_QCNBLOWS";
        public static string EPRT_U1 = "EPRT_U1";
        public static string EPRT_U2 = "EPRT_U2";
        public static string EPRT_U3 = "EPRT_U3";
        public static string EPRT_YES = "EPRT_YES";

        /// <summary>
        /// Every EPRT_ value also starts with "EPR", so a StartsWith("EPR") test matches both
        /// groups, 14 EPRT_ values plus 26 EPR_ values. StartsWith("EPR_") matches only this group,
        /// because EPRT_ has T where this group has the underscore.
        /// </summary>
        public static string EPR_A = "EPR_A";
        public static string EPR_ANGLE = "EPR_ANGLE";
        public static string EPR_AREA_K = "EPR_AREA_K";
        public static string EPR_CONE_POINT_INTERNAL_AREA = "EPR_CONE_POINT_INTERNAL_AREA";
        public static string EPR_CONVERSION_CONSTANT = "EPR_CONVERSION_CONSTANT";
        public static string EPR_DISTANCE_TIP = "EPR_DISTANCE_TIP";
        public static string EPR_EQUIPMENT_WEIGHT = "EPR_EQUIPMENT_WEIGHT";
        public static string EPR_EXPANSION_RINGS = "EPR_EXPANSION_RINGS";
        public static string EPR_FREQUENCY = "EPR_FREQUENCY";
        public static string EPR_HAMMER_HEIGHT = "EPR_HAMMER_HEIGHT";
        public static string EPR_HAMMER_NUM = "EPR_HAMMER_NUM";
        public static string EPR_HAMMER_WEIGHT = "EPR_HAMMER_WEIGHT";
        public static string EPR_INTERVAL = "EPR_INTERVAL";
        public static string EPR_MEASUREMENT_SYSTEM = "EPR_MEASUREMENT_SYSTEM";
        public static string EPR_MECHANIC_CONIC_POINT_DIAMETER = "EPR_MECHANIC_CONIC_POINT_DIAMETER";
        public static string EPR_OBSERVED_POREWATER_PRESSURE = "EPR_OBSERVED_POREWATER_PRESSURE";
        public static string EPR_POINT_APERTURE_ANGLE = "EPR_POINT_APERTURE_ANGLE";
        public static string EPR_POINT_AREA = "EPR_POINT_AREA";
        public static string EPR_PROBE_INCLINATION = "EPR_PROBE_INCLINATION";
        public static string EPR_READINGS = "EPR_READINGS";
        public static string EPR_SIDE_SLEEVE_HEIGHT = "EPR_SIDE_SLEEVE_HEIGHT";
        public static string EPR_SPEED_OF_PROGRESS = "EPR_SPEED_OF_PROGRESS";
        public static string EPR_STANDARD_REFERENCE = "EPR_STANDARD_REFERENCE";
        public static string EPR_TEMPERATURE = "EPR_TEMPERATURE";
        public static string EPR_WEIGHT_OF_ANCHORAGE_SLEEVE = "EPR_WEIGHT_OF_ANCHORAGE_SLEEVE";
        public static string EPR_WEIGHT_OF_RODS = "EPR_WEIGHT_OF_RODS";

        public static string EQUIP_DATA_GB = "EQUIP_DATA_GB";
        /// <summary>
        /// INTERNAL_CONTINUOUS and SET_INTERNAL_CONTINUOUS are two fields with different values.
        /// The SET_ one carries the longer string "SET_INTERNAL_CONTINUOUS", so equality checks
        /// must pick the right field.
        /// </summary>
        public static string INTERNAL_CONTINUOUS = "INTERNAL_CONTINUOUS";
        public static string LBL_ANGLE = "LBL_ANGLE";
        public static string LBL_COMMENT = "LBL_COMMENT";
        public static string LBL_DATEINS = "LBL_DATEINS";
        public static string LBL_DATEUPD = "LBL_DATEUPD";
        public static string LBL_EQUIPMENT_NM = "LBL_EQUIPMENT_NM";
        public static string LBL_FILEFORMAT = "LBL_FILEFORMAT";
        public static string LBL_FILENAME = "LBL_FILENAME";
        public static string LBL_LANGUAGE = "LBL_LANGUAGE";
        public static string LBL_LAYER = "LBL_LAYER";
        public static string LBL_NAME = "LBL_NAME";
        public static string LBL_PROJECTS_ADRESS = "LBL_PROJECTS_ADRESS";
        public static string LBL_PROJECTS_FOREMANNAME = "LBL_PROJECTS_FOREMANNAME";
        public static string LBL_PROJECTS_LATITUDE = "LBL_PROJECTS_LATITUDE";
        public static string LBL_PROJECTS_LONGITUDE = "LBL_PROJECTS_LONGITUDE";
        public static string LBL_PROJECTS_NM = "LBL_PROJECTS_NM";
        public static string LBL_PROJECTS_ORDERNUM = "LBL_PROJECTS_ORDERNUM";
        public static string LBL_SCALE = "LBL_SCALE";
        public static string LBL_X = "LBL_X";
        public static string LBL_Y = "LBL_Y";

        /// <summary>
        /// MM_REPOPTIONS, MM_REPOPTS and MM_REPPREFERENCES are separate strings, and so are
        /// MM_PREFERENCES and MM_PRINTPREFERENCES. Similar menu names here never share a value.
        /// </summary>
        public static string MM_ABOUT = "MM_ABOUT";
        public static string MM_CALCMETHODS = "MM_CALCMETHODS";
        public static string MM_DELETE = "MM_DELETE";
        public static string MM_EDIT = "MM_EDIT";
        public static string MM_EXPORTPROJECT = "MM_EXPORTPROJECT";
        public static string MM_EXPTOEXCEL = "MM_EXPTOEXCEL";
        public static string MM_GENSOILTYPES = "MM_GENSOILTYPES";
        public static string MM_GRAPHICREPOPT = "MM_GRAPHICREPOPT";
        public static string MM_IMPORTPROJECT = "MM_IMPORTPROJECT";
        public static string MM_INPUT = "MM_INPUT";
        public static string MM_INPUTBUILDINGPLAN = "MM_INPUTBUILDINGPLAN";
        public static string MM_INPUTDT = "MM_INPUTDT";
        public static string MM_INPUTDTCORRELATIONTOUSE = "MM_INPUTDTCORRELATIONTOUSE";
        public static string MM_INPUTDTDATA = "MM_INPUTDTDATA";
        public static string MM_INPUTST = "MM_INPUTST";
        public static string MM_INPUTSTCORRELATIONTOUSE = "MM_INPUTSTCORRELATIONTOUSE";
        public static string MM_INPUTSTDATA = "MM_INPUTSTDATA";
        public static string MM_INPUTTESTPLACES = "MM_INPUTTESTPLACES";
        public static string MM_LANGUAGE = "MM_LANGUAGE";
        public static string MM_MAP = "MM_MAP";
        public static string MM_NEW = "MM_NEW";
        public static string MM_NEWPROJECT = "MM_NEWPROJECT";
        public static string MM_OPENPROJECT = "MM_OPENPROJECT";
        public static string MM_PREFERENCES = "MM_PREFERENCES";
        public static string MM_PRINTPREFERENCES = "MM_PRINTPREFERENCES";
        public static string MM_PROCESS = "MM_PROCESS";
        public static string MM_PROCESSAUTH = "MM_PROCESSAUTH";
        public static string MM_PROJECT = "MM_PROJECT";
        public static string MM_PROPERTYPROJECT = "MM_PROPERTYPROJECT";
        /// <summary>
        /// MM_PILE sits out of alphabetical order, and its value "MM_Pile" differs from its name in
        /// letter case. The == operator on strings compares ordinally and is case-sensitive, so
        /// "MM_PILE" == Define.MM_PILE is false; only the exact text "MM_Pile" matches.
        /// </summary>
        public static string MM_PILE = "MM_Pile";
        public static string MM_READINGS = "MM_READINGS";
        public static string MM_REFRESH = "MM_REFRESH";
        public static string MM_REPOPTIONS = "MM_REPOPTIONS";
        public static string MM_REPOPTS = "MM_REPOPTS";
        public static string MM_REPPREFERENCES = "MM_REPPREFERENCES";
        public static string MM_SETTLEMENTS = "MM_SETTLEMENTS";
        public static string MM_SOILTYPES = "MM_SOILTYPES";
        public static string MM_SP47 = "MM_SP47";
        public static string MM_TEST = "MM_TEST";
        public static string MM_TESTTYPES = "MM_TESTTYPES";
        public static string MM_TOOLS = "MM_TOOLS";
        public static string MM_TTSETTINGS = "MM_TTSETTINGS";
        public static string MM_VISUALIZATION = "MM_VISUALIZATION";

        /// <summary>
        /// Together with MSG_OPERATION_FAILED declared near the top, these five fields make up all
        /// six MSG_ fields of the class.
        /// </summary>
        public static string MSG_DEL = "MSG_DEL";
        public static string MSG_EXPORT_SUCCESS = "MSG_EXPORT_SUCCESS";
        public static string MSG_NEWPROJECT_CREATE = "MSG_NEWPROJECT_CREATE";
        public static string MSG_OPERATION_SUCCESS = "MSG_OPERATION_SUCCESS";
        public static string MSG_REBOOT = "MSG_REBOOT";

        /// <summary>
        /// PRM_U2 is the only U-numbered PRM_ field. The EPRT_U1 to EPRT_U3 fields above are
        /// separate strings with a different prefix, so "PRM_U2" and "EPRT_U2" never compare equal.
        /// </summary>
        public static string PRM_ANGLE1 = "PRM_ANGLE1";
        public static string PRM_ANGLE2 = "PRM_ANGLE2";
        public static string PRM_FREQUENCY = "PRM_FREQUENCY";
        public static string PRM_FS = "PRM_FS";
        public static string PRM_MOMENT = "PRM_MOMENT";
        public static string PRM_N = "PRM_N";
        public static string PRM_QC = "PRM_QC";
        public static string PRM_RANGEFINDER = "PRM_RANGEFINDER";
        public static string PRM_SPEED = "PRM_SPEED";
        public static string PRM_TEMPERATURE = "PRM_TEMPERATURE";
        public static string PRM_U2 = "PRM_U2";
        public static string PRM_VERTICAL_FORCE = "PRM_VERTICAL_FORCE";

        /// <summary>
        /// SETTINGS_DATA_GB also begins with "SET". A StartsWith("SET") test therefore matches it
        /// along with the whole SET_ group and the two map width keys at the top.
        /// StartsWith("SET_") leaves it out, because its fourth character is T.
        /// </summary>
        public static string SETTINGS_DATA_GB = "SETTINGS_DATA_GB";
        public static string SET_AUTO_SCALE = "SET_AUTO_SCALE";
        public static string SET_BACK_LINE_THICK = "SET_BACK_LINE_THICK";
        public static string SET_BGCOLOUR = "SET_BGCOLOUR";
        public static string SET_BG_GRAPHIC_COLOR = "SET_BG_GRAPHIC_COLOR";
        public static string SET_BOTMARGIN = "SET_BOTMARGIN";
        public static string SET_BOX = "SET_BOX";
        public static string SET_CD_AUTH = "SET_CD_AUTH";
        public static string SET_CD_LOGO = "SET_CD_LOGO";
        public static string SET_CD_LOGO2 = "SET_CD_LOGO2";
        public static string SET_CD_ROW1 = "SET_CD_ROW1";
        public static string SET_CD_ROW2 = "SET_CD_ROW2";
        public static string SET_CD_ROW3 = "SET_CD_ROW3";
        public static string SET_CD_ROW4 = "SET_CD_ROW4";
        public static string SET_CD_SIGN1 = "SET_CD_SIGN1";
        public static string SET_CD_SIGN2 = "SET_CD_SIGN2";
        public static string SET_CIRCLE = "SET_CIRCLE";
        public static string SET_CONTINOUS = "SET_CONTINOUS";
        public static string SET_CORNER_MARKERS_COLOR = "SET_CORNER_MARKERS_COLOR";
        public static string SET_CORNER_MARKERS_SIZE = "SET_CORNER_MARKERS_SIZE";
        public static string SET_CORNER_MARKERS_STYLE = "SET_CORNER_MARKERS_STYLE";
        public static string SET_CURSOR_TOLERANCE = "SET_CURSOR_TOLERANCE";
        public static string SET_DASH = "SET_DASH";
        public static string SET_DASH_POINT = "SET_DASH_POINT";
        public static string SET_FONT1 = "SET_FONT1";
        public static string SET_FONT2 = "SET_FONT2";
        public static string SET_FONT3 = "SET_FONT3";
        public static string SET_FONT4 = "SET_FONT4";
        public static string SET_FONT5 = "SET_FONT5";
        public static string SET_FONT6 = "SET_FONT6";
        public static string SET_FONT7 = "SET_FONT7";
        public static string SET_FONT8 = "SET_FONT8";
        public static string SET_FONT9 = "SET_FONT9";
        public static string SET_FRAMECELL = "SET_FRAMECELL";
        /// <summary>
        /// SET_GOOGLE, SET_GOOGLE_MAPSIZE and the SET_GOOGLE_MAPWIDTH key at the top share a
        /// prefix. Only an equality test tells them apart; StartsWith("SET_GOOGLE") matches all
        /// three.
        /// </summary>
        public static string SET_GOOGLE = "SET_GOOGLE";
        public static string SET_GOOGLE_MAPSIZE = "SET_GOOGLE_MAPSIZE";
        public static string SET_GRAPHICS = "SET_GRAPHICS";
        public static string SET_GRD_INTERVAL = "SET_GRD_INTERVAL";
        public static string SET_GWT_COLOR = "SET_GWT_COLOR";
        public static string SET_HEADINGCOLOUR = "SET_HEADINGCOLOUR";
        public static string SET_HYBRID = "SET_HYBRID";
        public static string SET_INSTR_SPEC_IN_FOOTING = "SET_INSTR_SPEC_IN_FOOTING";
        public static string SET_INTERNAL_CONTINUOUS = "SET_INTERNAL_CONTINUOUS";
        public static string SET_LANDSCAPE_REF_LINE = "SET_LANDSCAPE_REF_LINE";
        public static string SET_LAYER_NUMBERS = "SET_LAYER_NUMBERS";
        public static string SET_LAYER_THICKNESS = "SET_LAYER_THICKNESS";
        public static string SET_LEFTMARGIN = "SET_LEFTMARGIN";
        public static string SET_LINETHICKNESS = "SET_LINETHICKNESS";
        public static string SET_LITHOLOGY_LINECOLOR = "SET_LITHOLOGY_LINECOLOR";
        public static string SET_LITH_EVAL_GRAPHIC = "SET_LITH_EVAL_GRAPHIC";
        public static string SET_MAPPROV = "SET_MAPPROV";
        public static string SET_MAPTYPE = "SET_MAPTYPE";
        public static string SET_MAXSCALE_DEPTH = "SET_MAXSCALE_DEPTH";
        public static string SET_MAXSCALE_FS = "SET_MAXSCALE_FS";
        public static string SET_MAXSCALE_FS_VAL = "SET_MAXSCALE_FS_VAL";
        public static string SET_MAXSCALE_POREWATERPRESS = "SET_MAXSCALE_POREWATERPRESS";
        public static string SET_MAXSCALE_POREWATERPRESS_K = "SET_MAXSCALE_POREWATERPRESS_K";
        public static string SET_MAXSCALE_QC = "SET_MAXSCALE_QC";
        public static string SET_MAXSCALE_QC_VAL = "SET_MAXSCALE_QC_VAL";
        public static string SET_MAXSCALE_UO = "SET_MAXSCALE_UO";
        public static string SET_MAXSCALE_UO_VAL = "SET_MAXSCALE_UO_VAL";
        /// <summary>
        /// SET_NO is a prefix of SET_NONE, so StartsWith("SET_NO") matches both "SET_NO" and
        /// "SET_NONE". Use equality to tell them apart.
        /// </summary>
        public static string SET_NO = "SET_NO";
        public static string SET_NONE = "SET_NONE";
        public static string SET_POINT = "SET_POINT";
        public static string SET_PROG_LAYER_DEPTH = "SET_PROG_LAYER_DEPTH";
        public static string SET_QC_FS = "SET_QC_FS";
        public static string SET_QC_FS_LINECOLOR = "SET_QC_FS_LINECOLOR";
        public static string SET_QC_FS_LINETHICK = "SET_QC_FS_LINETHICK";
        public static string SET_QC_FS_LITHOLOGY = "SET_QC_FS_LITHOLOGY";
        public static string SET_QC_LITHOLOGY = "SET_QC_LITHOLOGY";
        public static string SET_REPHEADING = "SET_REPHEADING";
        public static string SET_REPTECHNOTES = "SET_REPTECHNOTES";
        public static string SET_RIGHTMARGIN = "SET_RIGHTMARGIN";
        public static string SET_SAME_SCALE_QC_FS_U = "SET_SAME_SCALE_QC_FS_U";
        public static string SET_SATELLITE = "SET_SATELLITE";
        public static string SET_SCALE_GRAPHIC = "SET_SCALE_GRAPHIC";
        public static string SET_SCHEMA = "SET_SCHEMA";
        public static string SET_STRATA_DESC_MIN_HEIGHT = "SET_STRATA_DESC_MIN_HEIGHT";
        public static string SET_STRAT_REP_AUTH = "SET_STRAT_REP_AUTH";
        public static string SET_TEX_COHESIONLESS = "SET_TEX_COHESIONLESS";
        public static string SET_TEX_COHESIVE = "SET_TEX_COHESIVE";
        public static string SET_TEX_OTHERS = "SET_TEX_OTHERS";
        public static string SET_TEX_ROCKS = "SET_TEX_ROCKS";
        public static string SET_TOPMARGIN = "SET_TOPMARGIN";
        public static string SET_TRANSPARENT = "SET_TRANSPARENT";
        public static string SET_UO_LINECOLOR = "SET_UO_LINECOLOR";
        public static string SET_UO_LINE_STYLE = "SET_UO_LINE_STYLE";
        public static string SET_U_LINECOLOR = "SET_U_LINECOLOR";
        public static string SET_U_LINE_STYLE = "SET_U_LINE_STYLE";
        public static string SET_YANDEX = "SET_YANDEX";
        public static string SET_YANDEX_MAPSIZE = "SET_YANDEX_MAPSIZE";
        public static string SET_YES = "SET_YES";

        /// <summary>
        /// SGT_ and STG_ use the same three letters in a different order. Neither prefix is a
        /// leading part of the other, so a StartsWith test on "SGT_" or "STG_" selects exactly one
        /// group.
        /// </summary>
        public static string SGT_ALLUVIAL_ANCIENT = "SGT_ALLUVIAL_ANCIENT";
        public static string SGT_ALLUVIAL_MODERN = "SGT_ALLUVIAL_MODERN";
        public static string SGT_COVERING = "SGT_COVERING";
        public static string SGT_FLUVIOGLACIAL = "SGT_FLUVIOGLACIAL";
        public static string SGT_LAKE_GLACIAL = "SGT_LAKE_GLACIAL";
        public static string SGT_LAKE_MARSH = "SGT_LAKE_MARSH";
        public static string SGT_LAKE_MARSH_MODERN = "SGT_LAKE_MARSH_MODERN";
        public static string SGT_MORAINE = "SGT_MORAINE";
        public static string SGT_MORAINE_IN = "SGT_MORAINE_IN";
        public static string SGT_NOT_SET = "SGT_NOT_SET";
        public static string SGT_QUATERNARY = "SGT_QUATERNARY";

        public static string STG_API_GOOGLE = "STG_API_GOOGLE";
        public static string STG_API_YANDEX = "STG_API_YANDEX";
        public static string STG_COMPDATA = "STG_COMPDATA";
        public static string STG_CORNER_MARKERS = "STG_CORNER_MARKERS";
        public static string STG_DISPLAY = "STG_DISPLAY";
        public static string STG_FONT = "STG_FONT";
        public static string STG_GRAPHIC = "STG_GRAPHIC";
        public static string STG_GRAPHIC_OPT = "STG_GRAPHIC_OPT";
        public static string STG_LINE_COLOR_STYLE = "STG_LINE_COLOR_STYLE";
        public static string STG_MAXSCALE = "STG_MAXSCALE";
        public static string STG_OPTIONS = "STG_OPTIONS";
        public static string STG_OUTPUT = "STG_OUTPUT";
        public static string STG_REPORT = "STG_REPORT";
        public static string STG_TEXTURE = "STG_TEXTURE";
        public static string STG_WORKSHEET = "STG_WORKSHEET";
        public static string STG_WWW = "STG_WWW";
        

        /// <summary>
        /// StartsWith("ST_") picks out this group alone, because STG_ values have G after ST.
        /// StartsWith("ST") would take both the nine ST_ values and the sixteen STG_ values.
        /// </summary>
        public static string ST_CLAY = "ST_CLAY";
        public static string ST_DENSE_TO_GRAVELLY_SAND = "ST_DENSE_TO_GRAVELLY_SAND";
        public static string ST_ORGANIC_SOIL_TO_CLAY = "ST_ORGANIC_SOIL_TO_CLAY";
        public static string ST_SAND = "ST_SAND";
        public static string ST_SAND_MIXTURE = "ST_SAND_MIXTURE";
        public static string ST_SENSITIVE_FINE_GRAINED = "ST_SENSITIVE_FINE_GRAINED";
        public static string ST_SILT_MIXTURE = "ST_SILT_MIXTURE";
        public static string ST_VERY_DENSE_STIFF_SOIL = "ST_VERY_DENSE_STIFF_SOIL";
        public static string ST_VERY_STIFF_FINE_GRAINED_SOIL = "ST_VERY_STIFF_FINE_GRAINED_SOIL";

        public static string TB_ADD_BLD = "TB_ADD_BLD";
        public static string TB_ADD_RASTERIMG = "TB_ADD_RASTERIMG";
        public static string TB_ADD_TESTPLACE = "TB_ADD_TESTPLACE";
        public static string TB_CALIBRATE_RASTERIMG = "TB_CALIBRATE_RASTERIMG";
        public static string TB_DELETE = "TB_DELETE";
        public static string TB_DISTANCE = "TB_DISTANCE";
        public static string TB_DWNLD_RASTERIMG = "TB_DWNLD_RASTERIMG";
        public static string TB_RESET_SCALE = "TB_RESET_SCALE";
        public static string TB_SELECT = "TB_SELECT";

        /// <summary>
        /// These two are plain strings, not EQTT members. Nothing in this class links them to the
        /// enum's integer values 4, 6 and 7, so any mapping between the two kinds must be made
        /// elsewhere.
        /// </summary>
        public static string TT_DYNAMIC_PROBE = "TT_DYNAMIC_PROBE";
        public static string TT_STATIC_PROBE = "TT_STATIC_PROBE";

        /// <summary>
        /// The UNT_ group closes the list, and like every other group it holds identifiers rather
        /// than display text. UNT_CM2, for example, is the seven-character string "UNT_CM2" itself.
        /// </summary>
        public static string UNT_CM = "UNT_CM";
        public static string UNT_CM2 = "UNT_CM2";
        public static string UNT_GRAD = "UNT_GRAD";
        public static string UNT_KG = "UNT_KG";
        public static string UNT_MM = "UNT_MM";
        public static string UNT_NCM = "UNT_NCM";
        #endregion 
    }
}
