/*
 * Declares the option enumerations the Delta vision algorithms take as settings: edge, line,
 * circle and width scan directions, smoothing masks, blob and defect types, code symbologies, sort
 * orders, calibration paths and demosaic conversions. The file holds no logic, so its only rules
 * are the member values. Most enums are marked Serializable; the grid sorting, tray pick and
 * demosaic enums are not. Several enums set values explicitly rather than counting from zero, so
 * reordering or inserting members changes the integers any caller compares against.
 */
using System;
using System.Runtime;
namespace Delta
{
    #region Enum Data Types
    [Serializable]
    public enum CDMVT_CORRECT_MODE
    {
        MEAN = 0,
        MEDIAN
    };
    [Serializable]
    public enum CDMVT_EDGE_TRACE_DIR
    {
        LIGHT_TO_DARK = 0,
        DARK_TO_LIGHT,
        BOTH,
    };

    [Serializable]
    public enum CDMVT_EDGE_SCAN_DIR
    {
        LEFT_TO_RIGHT = 0,
        RIGHT_TO_LEFT,
        UP_TO_DOWN,
        DOWN_TO_UP,
        /// <summary>
        /// These two members skip 4 to 7 and take 8 and 9, the same values CDMVT_CIRCLE_SCAN_DIR
        /// and CDMVT_EWT_SCAN_DIR give their members of the same names.
        /// </summary>
        CENTER_TO_OUT = 8,
        OUT_TO_CENTER = 9,
    };

    [Serializable]
    public enum CDMVT_LINE_SCAN_DIR
    {
        LEFT_TO_RIGHT = 0,
        RIGHT_TO_LEFT,
        UP_TO_DOWN,
        DOWN_TO_UP,
    };

    [Serializable]
    public enum CDMVT_LINE_EQUATION
    {
        X_EQUAL_AY_ADD_B = 0,
        Y_EQUAL_AX_ADD_B,
        FAILURE,
    };

    [Serializable]
    public enum CDMVT_CIRCLE_SCAN_DIR
    {
        /// <summary>
        /// With no member at 0, default(CDMVT_CIRCLE_SCAN_DIR) is an unnamed value.
        /// </summary>
        CENTER_TO_OUT = 8,
        OUT_TO_CENTER = 9,
    };

    [Serializable]
    public enum CDMVT_EWT_TRACE_DIR
    {
        LIGHT_TO_DARK = 0,
        DARK_TO_LIGHT,
        BOTH,
    };
    [Serializable]
    public enum CDMVT_EWT_SCAN_DIR
    {
        /// <summary>
        /// Numbering starts at 6, so TRD_WD_HORIZ is 7, just below the shared values 8 and 9.
        /// </summary>
        TRD_WD_VERTICAL = 6,
        TRD_WD_HORIZ,
        CENTER_TO_OUT = 8,
        OUT_TO_CENTER = 9,
    };

    [Serializable]
    public enum CDMVT_EWT_SEARCH_STRATEGY
    {
        INWARD = 0,
        OUTWARD,
        TRD_WD_INNER_DIAMETER,
        TRD_WD_OUTER_DIAMETER,
    };

    [Serializable]
    public enum CDMVT_PEAK_DETECTION_SMOOTH_SIZE
    {
        /// <summary>
        /// Each mask member's value equals its window width, so MASK_1x7 is 7. None is 0.
        /// </summary>
        None = 0,
        MASK_1x3 = 3,
        MASK_1x5 = 5,
        MASK_1x7 = 7,
        MASK_1x9 = 9,
        MASK_1x11 = 11,
        MASK_1x13 = 13,
        MASK_1x15 = 15,
    };

    [Serializable]
    public enum CDMVT_ALGO_BLOB_MATCH_DEFECT_TYPE
    {
        BLACK = 1,
        WHITE = 2,
        /// <summary>
        /// BOTH is 3, the bitwise OR of BLACK (1) and WHITE (2). EXCLUDE (4) and INCLUDE (5) carry
        /// on numerically but are not single bits.
        /// </summary>
        BOTH = 3,
        EXCLUDE = 4,
        INCLUDE = 5
    };

    [Serializable]
    public enum CDMVT_ALGO_BLOB_MATCH_FEATURE_IMG_TYPE
    {
        /// <summary>
        /// NONE is 0, so a field of this type left at its default reads as NONE.
        /// </summary>
        NONE = 0,
        BLOB = 1,
        DEFECT = 2,
    };

    [Serializable]
    public enum CDMVT_ALGO_BLOB_MATCH_BLOB_TYPE
    {
        BLACK = 0,
        WHITE = 1,
    };

    /// <summary>
    /// Internal, so it can only be used inside this assembly, unlike the public enums around it.
    /// </summary>
    [Serializable]
    internal enum CDMVT_ALGO_RSF_SORT_TASK_TYPE
    {
        ADD = 0,
        DELETE = 1
    };

    [Serializable]
    public enum CDMVT_SPRING_PEAK_DIR
    {
        Horizontal = 0,
        Vertical = 1,
    };

    [Serializable]
    public enum CDMVT_SPRING_IGNORE_POS
    {
        Start = 0,
        End = 1,
    };

    [Serializable]
    internal enum CDMVT_ALGO_EDGE_VERTEX_SERACH_MODE
    {
        SEARCH_TOP = 0,
        SEARCH_BOTTOM
    };

    [Serializable]
    public enum CDMVT_FLAW_COLOR
    {
        DARK = 0,
        BRIGHT = 1,
        BOTH = 2,
    };

    [Serializable]
    public enum DMVT_ALGO_APPLICATION_TYPE
    {
        PositionCompensationSingleCamera = 0,
        PositionCompensationMultipleCamera = 1,
        RobotPositionSingleCamera = 2,
        RobotPositionMultipleCamera = 3,
        RobotPositionSingleCameraWithCRC = 4,
    };

    [Serializable]
    public enum CDMVT_ALGO_2D_CODE_TYPE
    {
        /// <summary>
        /// Starts at 1, making DATAMATRIX 2 and AUTO_DETECT 3. The default value 0 names no member.
        /// </summary>
        QRCODE = 1,
        DATAMATRIX,
        AUTO_DETECT
    }

    [Serializable]
    public enum CDMVT_ALGO_BARCODE_TYPE
    {
        /// <summary>
        /// Counts up from 1, so AUTO_DETECT is 12 and the default value 0 names no member.
        /// </summary>
        CODE39 = 1,
        CODE93,
        CODE128,
        I25,
        EAN8,
        UPCE,
        ISBN10,
        UPCA,
        EAN13,
        ISBN13,
        DAH_CODE,
        AUTO_DETECT,
    };

    [Serializable]
    public enum DMVT_ALGO_AREA_FIND_OBJECT_TYPE
    {
        BLACK = 0,
        WHITE,
    };

    [Serializable]
    public enum CDMVT_SUBTRACTION_METHOD
    {
        BRIGHT_AND_DARK = 0,
        BRIGHT,
        DARK,
    };

    [Serializable]
    public enum CDMVT_SUBTLE_DIFF_SORT_CRITERIA
    {
        AREA_ASCENDING = 0,
        AREA_DECENDING,
        CENX_ASCENDING,
        CENX_DECENDING,
        CENY_ASCENDING,
        CENY_DECENDING,
        BBOX_X_ASCENDING,
        BBOX_X_DECENDING,
        BBOX_Y_ASCENDING,
        BBOX_Y_DECENDING,
        BBOX_W_ASCENDING,
        BBOX_W_DECENDING,
        BBOX_H_ASCENDING,
        BBOX_H_DECENDING,
    };
    [Serializable]
    public enum CDMVT_SUBTLE_DIFF_DEFECT_TYPE
    {
        BOTH = 0,
        BLACK,
        WHITE,
    };
    [Serializable]
    public enum CDMVT_SHAPE_SORTING_CRITERIA
    {
        SCORE = 0,
        HORIZ_ASCENDING,
        HORIZ_DESCENDING,
        VERT_ASCENDING,
        VERT_DESCENDING,
        LT_TO_RB,
        RB_TO_LT,
        RT_TO_LB,
        LB_TO_RT,
        DIST_ASCENDING,
        DIST_DESCENDING,
        MODEL_ID_ASCENDING,
        MODEL_ID_DESCENDING,
    };
    /// <summary>
    /// Not marked Serializable, like CDMVT_TRAY_PICK_CRITERIA and CDMVT_DEMOSAIC_TYPE.
    /// </summary>
    public enum CDMVT_GRID_SORTING_MODE
    {
        X_ASCENDING = 0,
        X_DECENDING,
        Y_ASCENDING,
        Y_DECENDING
    }
    public enum CDMVT_TRAY_PICK_CRITERIA
    {
        /// <summary>
        /// Members form four blocks of four. Values 0 to 3 scan horizontally first, and 4 to 7 scan
        /// vertically first.
        /// </summary>
        LEFT_RIGHT_AND_TOP_BOTTOM = 0,
        LEFT_RIGHT_AND_BOTTOM_TOP = 1,
        RIGHT_LEFT_AND_TOP_BOTTOM = 2,
        RIGHT_LEFT_AND_BOTTOM_TOP = 3,

        TOP_BOTTOM_AND_LEFT_RIGHT = 4,
        TOP_BOTTOM_AND_RIGHT_LEFT = 5,
        BOTTOM_TOP_AND_LEFT_RIGHT = 6,
        BOTTOM_TOP_AND_RIGHT_LEFT = 7,

        /// <summary>
        /// Each S_PATH member is its plain counterpart plus 8. For example,
        /// RIGHT_LEFT_AND_BOTTOM_TOP is 3 and its S_PATH form is 11.
        /// </summary>
        LEFT_RIGHT_AND_TOP_BOTTOM_S_PATH = 8,
        LEFT_RIGHT_AND_BOTTOM_TOP_S_PATH = 9,
        RIGHT_LEFT_AND_TOP_BOTTOM_S_PATH = 10,
        RIGHT_LEFT_AND_BOTTOM_TOP_S_PATH = 11,

        TOP_BOTTOM_AND_LEFT_RIGHT_S_PATH = 12,
        TOP_BOTTOM_AND_RIGHT_LEFT_S_PATH = 13,
        BOTTOM_TOP_AND_LEFT_RIGHT_S_PATH = 14,
        BOTTOM_TOP_AND_RIGHT_LEFT_S_PATH = 15,
    }

    
    [Serializable]
    public enum CDMVT_TA3AMC_TABLE_TYPE
    {
        XYT = 0,
        XXY,
        XYY,
        ONLY_T,
    }
    [Serializable]
    public enum CDMVT_COLORCUT_COLOR_SPACE
    {
        RGB = 0,
        HSV = 1
    }
    [Serializable]
    public enum CDMVT_COLORCUT_OBJECT_TYPE
    {
        WHITE = 0,
        BLACK = 1
    };
    [Serializable]
    public enum CDMVT_CALI_PATH_DIRECTION
    {
        Positive = 0,
        Negative = 1
    };
    [Serializable]
    public enum CDMVT_CALI_PATH_START
    {
        X = 0,
        Y = 1
    };
    [Serializable]
    public enum CDMVT_CALI_PATH_NUMBER
    {
        /// <summary>
        /// Each value is the point count of a square grid: 3×3 = 9, 4×4 = 16 and 5×5 = 25.
        /// </summary>
        Nine = 3 * 3,
        Sixteen = 4 * 4,
        TwentyFive = 5 * 5
    };
    [Serializable]
    public enum CDMVT_LINE_EQUATION_TYPE
    {
        /// <summary>
        /// The first two members match CDMVT_LINE_EQUATION in name and value (0 and 1). Both
        /// failure members are 2.
        /// </summary>
        X_EQUAL_AY_ADD_B = 0,
        Y_EQUAL_AX_ADD_B,
        LINE_FITTING_IS_FAILURE,
    };
    [Serializable]
    public enum CDMVT_RSF_SORT_ACCURACY
    {
        /// <summary>
        /// Values rise with fineness, from VERY_COARSE at 0 to VERY_FINE at 4, so a larger value
        /// means a finer setting.
        /// </summary>
        VERY_FINE = 4,
        FINE = 3,
        NORMAL = 2,
        COARSE = 1,
        VERY_COARSE = 0,
    };

    public enum CDMVT_DEMOSAIC_TYPE
    {
        /// <summary>
        /// Bayer patterns repeat in the order BG, GB, RG, GR. The gray targets are 0 to 3 and the
        /// BGR targets are 4 to 7.
        /// </summary>
        BG2GRAY = 0,
        GB2GRAY,
        RG2GRAY,
        GR2GRAY,
        BG2BGR,
        GB2BGR,
        RG2BGR,
        GR2BGR,
        /// <summary>
        /// The _EA members are their plain BGR counterparts plus 4. For example, BG2BGR is 4 and
        /// BG2BGR_EA is 8.
        /// </summary>
        BG2BGR_EA,
        GB2BGR_EA,
        RG2BGR_EA,
        GR2BGR_EA,
    };
    #endregion
 }
