using System;

namespace Delta
{
    #region Enum Data Types
    /// <summary>
    /// How a CDmvtRigidTrans was found. Both modes map a point p to R(angle)(p - c) + c + (dx, dy),
    /// c the rotate centre; DIFFERENCE_SRC tells a caller to take the ROI centre as its reference.
    /// </summary>
    [Serializable]
    public enum DMVT_REF_MODE
    {
        SAME_SRC = 0,
        DIFFERENCE_SRC,
    };

    /// <summary>
    /// The scan directions of the neighbourhood filters share the numbers of the native
    /// en_DMVT_FILTER_SCAN_DIR: a horizontal window, a vertical one, or a square one (BOTH).
    /// </summary>
    [Serializable]
    public enum DMVT_EROSION_SCAN_DIR
    {
        HORIZONTAL = 0,
        VERTICAL,
        BOTH,
    };
    [Serializable]
    public enum DMVT_DILATION_SCAN_DIR
    {
        HORIZONTAL = 0,
        VERTICAL,
        BOTH,
    };
    [Serializable]
    public enum DMVT_CLOSING_SCAN_DIR
    {
        HORIZONTAL = 0,
        VERTICAL,
        BOTH,
    };
    [Serializable]
    public enum DMVT_BOTTOM_HAT_SCAN_DIR
    {
        HORIZONTAL = 0,
        VERTICAL,
        BOTH,
    };
    [Serializable]
    public enum DMVT_MEDIAN_SCAN_DIR
    {
        HORIZONTAL = 0,
        VERTICAL,
        BOTH,
    };
    [Serializable]
    public enum DMVT_SOBEL_SCAN_DIR
    {
        HORIZONTAL = 0,
        VERTICAL,
        BOTH,
    };

    /// <summary>
    /// The mask sizes share the numbers of the native en_DMVT_FILTER_MASK_TYPE, and each value is
    /// the window length in pixels, as in CDMVT_PEAK_DETECTION_SMOOTH_SIZE.
    /// </summary>
    [Serializable]
    public enum DMVT_EROSION_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };
    [Serializable]
    public enum DMVT_DILATION_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };
    [Serializable]
    public enum DMVT_CLOSING_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };
    [Serializable]
    public enum DMVT_BOTTOM_HAT_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };
    [Serializable]
    public enum DMVT_MEDIAN_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };
    [Serializable]
    public enum DMVT_GAUSSIAN_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };
    [Serializable]
    public enum DMVT_LAPLACIAN_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };
    [Serializable]
    public enum DMVT_SOBEL_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };
    [Serializable]
    public enum DMVT_SHADE_MASK_SIZE
    {
        MASK_3x3 = 3,
        MASK_5x5 = 5,
        MASK_7x7 = 7,
    };

    [Serializable]
    public enum DMVT_BOTTOM_HAT_MASK_SHAPE
    {
        RECTANGLE = 0,
        ELLIPSE,
    };

    /// <summary>
    /// FIXED keeps GrayLower and GrayUpper as set; AUTO lets the run choose the threshold.
    /// </summary>
    [Serializable]
    public enum DMVT_THRESHOLD_TYPE
    {
        FIXED = 0,
        AUTO,
    };

    /// <summary>
    /// Same numbers as CDMVT_COLORCUT_OBJECT_TYPE, which is cast to the same native enum.
    /// </summary>
    [Serializable]
    public enum DMVT_FILTER_FIND_OBJECT_TYPE
    {
        WHITE = 0,
        BLACK = 1,
    };

    /// <summary>
    /// The colour channels come in the byte order of a BGR pixel; GRAY is the luminance.
    /// </summary>
    [Serializable]
    public enum DMVT_EXTRACT_CHANNEL_TYPE
    {
        BLUE = 0,
        GREEN,
        RED,
        GRAY,
    };

    [Serializable]
    public enum DMVT_ALGO_BLOB_OBJECT_TYPE
    {
        BLACK = 0,
        WHITE,
    };

    /// <summary>
    /// The sort criteria of the blob, blob match and stain results come in pairs, ascending then
    /// descending, as in CDMVT_SUBTLE_DIFF_SORT_CRITERIA.
    /// </summary>
    [Serializable]
    public enum DMVT_ALGO_BLOB_SORT_TYPE
    {
        AREA_ASCENDING = 0,
        AREA_DECENDING,
        CENX_ASCENDING,
        CENX_DECENDING,
        CENY_ASCENDING,
        CENY_DECENDING,
    };
    [Serializable]
    public enum DMVT_ALGO_BLOB_MATCH_SORT_TYPE
    {
        AREA_ASCENDING = 0,
        AREA_DECENDING,
        CENX_ASCENDING,
        CENX_DECENDING,
        CENY_ASCENDING,
        CENY_DECENDING,
    };
    [Serializable]
    public enum DMVT_ALGO_STAIN_SORTING_CRITERIA
    {
        AREA_ASCENDING = 0,
        AREA_DECENDING,
        CENX_ASCENDING,
        CENX_DECENDING,
        CENY_ASCENDING,
        CENY_DECENDING,
    };

    /// <summary>
    /// The polarity a stain has against its surroundings, numbered as CDMVT_FLAW_COLOR.
    /// </summary>
    [Serializable]
    public enum DMVT_ALGO_STAIN_SCAN_TYPE
    {
        DARK = 0,
        BRIGHT = 1,
        BOTH = 2,
    };

    /// <summary>
    /// NONE skips the surface inspection; BLOCK compares the block means inside each matched blob
    /// with BlockSize, Gain and Noise.
    /// </summary>
    [Serializable]
    public enum DMVT_BLOB_MATCH_SURFACE_DEFECT_METHOD
    {
        NONE = 0,
        BLOCK,
    };

    [Serializable]
    public enum DMVT_ALGO_CALIPER_TOOL_OBJECT_TYPE
    {
        BLACK = 0,
        WHITE,
    };

    [Serializable]
    public enum DMVT_ALGO_CALIPER_TOOL_SEARCH_DIR
    {
        INWARD = 0,
        OUTWARD,
    };

    [Serializable]
    public enum DMVT_ALGO_CC_CAMERA_MOUNT_TYPE
    {
        EYE_TO_HAND = 0,
        EYE_IN_HAND,
    };

    /// <summary>
    /// TRANSLATION learns the image-to-robot map only; ROTATION learns the rotation centre too.
    /// </summary>
    [Serializable]
    public enum DMVT_ALGO_CC_LEARNING_MODE
    {
        TRANSLATION = 0,
        ROTATION,
    };

    /// <summary>
    /// How the rotation centre is estimated from the image positions taken at the rotate angles:
    /// a circle fitted through them, or the centre that the known angles between them give.
    /// </summary>
    [Serializable]
    public enum DMVT_ALGO_CC_RC_ESTIMATION_METHOD
    {
        CIRCLE_FITTING = 0,
        ROTATE_ANGLE,
    };

    [Serializable]
    public enum DMVT_ALGO_OFFSET_FLAG_STATUS
    {
        DISABLE = 0,
        ENABLE,
    };

    [Serializable]
    public enum DMVT_ROBOT_ALIGN_MODE
    {
        XY = 0,
        XY_THETA,
    };

    /// <summary>
    /// Numbered as CDMVT_CALI_PATH_DIRECTION.
    /// </summary>
    [Serializable]
    public enum DMVT_ROBOT_OPT_DIRECTION
    {
        POSITIVE = 0,
        NEGATIVE = 1,
    };

    [Serializable]
    public enum DMVT_SHAPE_CONTRAST_SENSITIVE
    {
        SENSITIVE = 0,
        INSENSITIVE,
    };

    /// <summary>
    /// CAM maps to a pixel-sized grid; WORLD maps to a grid of BlockSize.
    /// </summary>
    [Serializable]
    public enum DMVT_CAM_CALI_TYPE
    {
        CAM = 0,
        WORLD,
    };

    /// <summary>
    /// CDmvtCurveResult casts the raw codes 1 to 3 to this enum, so they keep those numbers.
    /// </summary>
    [Serializable]
    public enum DMVT_BLOCK_INSPECTION_STATUS
    {
        NoDefect = 0,
        Broken = 1,
        Narrow = 2,
        Wide = 3,
    };

    [Serializable]
    public struct DMVT_MODEL_RECT
    {
        public int mLeftTopX;
        public int mLeftTopY;
        public int mWidth;
        public int mHeight;
    };
    #endregion
}
