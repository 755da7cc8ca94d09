// Stand-in for the native vision library beneath Delta: its enums (en_*, st_*). Each carries the
// numbers of the managed enum that Delta casts to it.
namespace Delta
{
    public enum en_DMVT_FILTER_SCAN_DIR { HORIZONTAL = 0, VERTICAL, BOTH }
    // Each value is the window length in pixels.
    public enum en_DMVT_FILTER_MASK_TYPE { MASK_3x3 = 3, MASK_5x5 = 5, MASK_7x7 = 7 }
    public enum en_DMVT_FILTER_MASK_SHAPE { RECTANGLE = 0, ELLIPSE }
    public enum en_DMV_THRESHOLD_TYPE { FIXED = 0, AUTO }
    public enum en_DMVT_FILTER_FIND_OBJECT_TYPE { WHITE = 0, BLACK = 1 }
    public enum en_DMVT_EXTRACT_CHANNEL_TYPE { BLUE = 0, GREEN, RED, GRAY }
    public enum en_DMVT_SHADING_CORRECT_MODE { MEAN = 0, MEDIAN }
    public enum en_DMVT_FLAW_COLOR { DARK = 0, BRIGHT = 1, BOTH = 2 }
    public enum en_DMVT_SUBTRACTION_METHOD { BRIGHT_AND_DARK = 0, BRIGHT, DARK }

    public enum en_DMVT_BLOB_FIND_OBJECT_TYPE { BLACK = 0, WHITE }
    public enum en_DMVT_BLOB_SORT_TYPE { AREA_ASCENDING = 0, AREA_DECENDING, CENX_ASCENDING, CENX_DECENDING, CENY_ASCENDING, CENY_DECENDING }
    public enum en_DMVT_BLOB_MATCH_SORT_TYPE { AREA_ASCENDING = 0, AREA_DECENDING, CENX_ASCENDING, CENX_DECENDING, CENY_ASCENDING, CENY_DECENDING }
    public enum en_DMVT_BLOB_MATCH_DEFECT_TYPE { BLACK = 1, WHITE = 2, BOTH = 3, EXCLUDE = 4, INCLUDE = 5 }
    public enum en_DMVT_BLOB_MATCH_FEATURE_IMG_OPTION { NONE = 0, BLOB = 1, DEFECT = 2 }
    public enum en_DMVT_ALGO_STAIN_SCAN_TYPE { DARK = 0, BRIGHT = 1, BOTH = 2 }
    public enum en_DMVT_ALGO_STAIN_SORTING_CRITERIA { AREA_ASCENDING = 0, AREA_DECENDING, CENX_ASCENDING, CENX_DECENDING, CENY_ASCENDING, CENY_DECENDING }
    public enum en_DMVT_SUBTLE_DIFF_SORT_CRITERIA
    {
        AREA_ASCENDING = 0, AREA_DECENDING, CENX_ASCENDING, CENX_DECENDING, CENY_ASCENDING, CENY_DECENDING,
        BBOX_X_ASCENDING, BBOX_X_DECENDING, BBOX_Y_ASCENDING, BBOX_Y_DECENDING,
        BBOX_W_ASCENDING, BBOX_W_DECENDING, BBOX_H_ASCENDING, BBOX_H_DECENDING
    }
    public enum en_DMVT_SUBTLE_DIFF_DEFECT_TYPE { BOTH = 0, BLACK, WHITE }

    public enum en_DMVT_SPRING_PEAK_DIR { Horizontal = 0, Vertical = 1 }
    public enum en_DMVT_SPRING_PEAK_IGNORE_DIR { Start = 0, End = 1 }

    public enum en_DMVT_RSF_SORTING_CRITERIA
    {
        SCORE = 0, HORIZ_ASCENDING, HORIZ_DESCENDING, VERT_ASCENDING, VERT_DESCENDING,
        LT_TO_RB, RB_TO_LT, RT_TO_LB, LB_TO_RT, DIST_ASCENDING, DIST_DESCENDING,
        MODEL_ID_ASCENDING, MODEL_ID_DESCENDING
    }
    public enum st_DMVT_RSF_CONTRAST_SENSITIVE { SENSITIVE = 0, INSENSITIVE }

    public enum en_DMVT_CC_CAMERA_MOUNT_TYPE { EYE_TO_HAND = 0, EYE_IN_HAND }
    public enum en_DMVT_CC_LEARNING_MODE { TRANSLATION = 0, ROTATION }
    public enum en_DMVT_CC_RC_ESTIMATION_METHOD { CIRCLE_FITTING = 0, ROTATE_ANGLE }
    public enum en_DMVT_ROBOT_APPLICATION_TYPE
    {
        PositionCompensationSingleCamera = 0, PositionCompensationMultipleCamera = 1, RobotPositionSingleCamera = 2,
        RobotPositionMultipleCamera = 3, RobotPositionSingleCameraWithCRC = 4
    }
    public enum en_DMVT_TA3AMC_TABLE_TYPE { XYT = 0, XXY, XYY, ONLY_T }
    public enum st_ROBOT_ALIGN_MODE { XY = 0, XY_THETA }
    public enum en_DMVT_CALI_TYPE { CAM = 0, WORLD }
}
