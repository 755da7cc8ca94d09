/*
 * A line-fitting tool that keeps an edge-tracing object in mParam and forwards runs, settings and
 * results to it. Search regions are kept in two lists, the base class's list and the tracer's
 * list, and the ROI methods keep them in step. Adds and clears go to both lists, AddROI copies the
 * base list into the tracer, and DeSerializeROI copies the tracer's list back. Execute runs the
 * tracer, and afterwards GetLineFittingOutput, the clone methods and the profile values read its
 * results. After Dispose the tracer-backed members return defaults, null or false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;


namespace Delta
{
    [Serializable()]
    public partial class CDmvtLineFitting : CDmvtAlgoBase
    {
        /// <summary>
        /// The tracer is excluded from default serialization and is written through GetObjectData
        /// instead. It is null after Dispose, and every member here checks for that before use.
        /// </summary>
        [NonSerialized()]
        private CDmvtEdgePosTracing mParam;

        /// <summary>
        /// If creating the tracer or setting ScanDir throws, constructed stays false and the
        /// finally block disposes the base part before the exception propagates. base.Dispose is
        /// called directly, so the override below is skipped.
        /// </summary>
        public CDmvtLineFitting()
        {
			bool constructed = false;
			try
			{
				
				mParam = new CDmvtEdgePosTracing();
				this.ScanDir = CDMVT_LINE_SCAN_DIR.LEFT_TO_RIGHT;
				constructed = true;
			}
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }

            }
        }

        /// <summary>
        /// Replaces the tracer's ROI list with clones of the base list, adding them directly and
        /// skipping the type filter in AddSearchROI. Returns false when there is no tracer or
        /// CloneSearchROI returns null.
        /// </summary>
        private bool AddROI()
        {
            if (mParam != null)
            {
                List<CDmvtRoi> rois;
                int i;

                rois = CloneSearchROI();
                if (rois != null)
                {
                    mParam.ClearSearchROI();
                    for (i = 0; i < rois.Count; i++)
                    {
                        mParam.AddSearchROI(rois[i]);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does the reverse of AddROI. The tracer's list is cloned first because
        /// this.ClearSearchROI also empties the tracer. Each ROI then goes back into both lists
        /// through AddSearchROI and is subject to its type and ready checks.
        /// </summary>
        private bool DeSerializeROI()
        {
            CDmvtEdgePosTracing tracer;
            int i;
            List<CDmvtRoi> rois;

            tracer = mParam;
            if (tracer != null)
            {
                rois = tracer.CloneSearchROI();
                if (rois != null)
                {
                    this.ClearSearchROI();
                    for (i = 0; i < rois.Count; i++)
                    {
                        this.AddSearchROI(rois[i]);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the tracer's list together with the base list so that the two stay identical.
        /// </summary>
        public override void ClearSearchROI()
        {
            CDmvtEdgePosTracing tracer;

            tracer = mParam;
            if (tracer != null)
            {
                tracer.ClearSearchROI();
            }
            base.ClearSearchROI();
        }

        /// <summary>
        /// Adds roi to the tracer and to the base list, and returns the base's result. While the
        /// tracer is not ready to execute, only CDmvtRectRoi and CDmvtRotRectRoi are accepted. Any
        /// other shape, a null roi or a missing tracer returns false without touching either list.
        /// </summary>
        public override bool AddSearchROI(CDmvtRoi roi)
        {            
            CDmvtEdgePosTracing tracer;

            if (roi != null)
            {
                tracer = mParam;
                if (tracer != null)
                {
                    if (tracer.IsReadyExecute)
                    {
                        mParam.AddSearchROI(roi);
                        return base.AddSearchROI(roi);
                    }
                    else if ((roi as CDmvtRectRoi) != null)
                    {
                        mParam.AddSearchROI(roi);
                        return base.AddSearchROI(roi);
                    }
                    else if ((roi as CDmvtRotRectRoi) != null)
                    {
                        mParam.AddSearchROI(roi);
                        return base.AddSearchROI(roi);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the tracer's run-time ROIs, or null when there is no tracer.
        /// </summary>
        public virtual List<CDmvtRoi> CloneRunTimeROI()
        {            
            CDmvtEdgePosTracing tracer;

            tracer = mParam;
            if (tracer != null)
            {
                return tracer.CloneRunTimeROI();
            }
            return null;
        }

        /// <summary>
        /// Writes an Exist flag. When a tracer exists, it also writes the tracer's own data into
        /// the same SerializationInfo.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            CDmvtImage mask = null;
            int width, height;

            if (info != null)
            {
                if (mParam != null)
                {
                    info.AddValue("Exist", true);
                    // The mask clone is used here only for its size, which is passed to
                    // PrepareExecute. With no mask the tracer is prepared at 0 × 0.
                    mask = CloneRegImageMask();
                    if (mask != null)
                    {
                        width = mask.Width;
                        height = mask.Height;
                    }
                    else
                    {
                        width = 0;
                        height = 0;
                    }
                    // The tracer's ROIs are rebuilt from the base list and the tracer is prepared
                    // before it serializes itself, so the stored data reflects the current regions
                    // and mask size.
                    mParam.ClearSearchROI();
                    AddROI();

                    mParam.PrepareExecute(width, height);
                    mParam.GetObjectData(info, context);
                }
                else
                {
                    info.AddValue("Exist", false);
                }
            }
            // The cloned mask is released after serialization. mask is still null if info was null
            // or there was no tracer.
            if (mask != null)
            {
                mask.Dispose();
            }
        }

        /// <summary>
        /// Each setting reads and writes the tracer directly and raises OnPropertyChanged only when
        /// a tracer exists. Without a tracer the getter returns a fixed default (4 here, then 1, 5,
        /// 3, 50, false, LIGHT_TO_DARK and LEFT_TO_RIGHT below) and the setter does nothing.
        /// </summary>
        public float BlockWidth
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.BlockWidth;
                }
                return 4;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.BlockWidth = value;
                    OnPropertyChanged("BlockWidth");
                }
            }
        }        
        public float BlockShift
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.BlockShift;
                }
                return 1;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.BlockShift = value;
                    OnPropertyChanged("BlockShift");
                }
            }
        }
        public int NoiseLevel
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.NoiseLevel;
                }
                return 5;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.NoiseLevel = value;
                    OnPropertyChanged("NoiseLevel");
                }
            }
        }
        public int SmoothLevel
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.SmoothLevel;
                }
                return 3;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.SmoothLevel = value;
                    OnPropertyChanged("SmoothLevel");
                }
            }
        }
        public int EdgeStrength
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.EdgeStrength;
                }
                return 50;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.EdgeStrength = value;
                    OnPropertyChanged("EdgeStrength");
                }
            }
        }
        public bool FindThinLine
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.FindThinLine;
                }
                return false;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.FindThinLine = value;
                    OnPropertyChanged("FindThinLine");
                }
            }
        }
        public CDMVT_EDGE_TRACE_DIR EdgeType
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.EdgeType;
                }
                return CDMVT_EDGE_TRACE_DIR.LIGHT_TO_DARK;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.EdgeType = value;
                    OnPropertyChanged("EdgeType");
                }
            }
        }
        /// <summary>
        /// The value crosses between CDMVT_LINE_SCAN_DIR and the tracer's CDMVT_EDGE_SCAN_DIR by a
        /// plain cast, so the mapping depends on the two enums' numeric values.
        /// </summary>
        public CDMVT_LINE_SCAN_DIR ScanDir
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return (CDMVT_LINE_SCAN_DIR)(tracer.ScanDir);
                }
                return CDMVT_LINE_SCAN_DIR.LEFT_TO_RIGHT;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.ScanDir = (CDMVT_EDGE_SCAN_DIR)value;
                    OnPropertyChanged("ScanDir");
                }
            }
        }
        public int ValidNumber
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.ValidNumber;
                }
                return 0;
            }
        }
        /// <summary>
        /// Execute assigns this property from the tracer, which writes the same value back to the
        /// tracer and raises a change notification.
        /// </summary>
        public int ProfileID
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.ProfileID;
                }
                return 0;
            }
            set
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    tracer.ProfileID = value;
                    OnPropertyChanged("ProfileID");
                }
            }
        }
        public int ProfileNumber
        {
            get
            {
                CDmvtEdgePosTracing tracer;

                tracer = mParam;
                if (tracer != null)
                {
                    return tracer.ProfileNumber;
                }
                return 0;
            }
            // The setter stores nothing because the getter always reads from the tracer. Assigning
            // it only raises a notification, and unlike the other setters it does so even when
            // there is no tracer.
            internal set
            {
                OnPropertyChanged("ProfileNumber");
            }
        }

        /// <summary>
        /// This and the next two clone methods return the tracer's copies, or null when there is no
        /// tracer.
        /// </summary>
        public PointF[] CloneValidPoint()
        {
            CDmvtEdgePosTracing tracer;

            tracer = mParam;
            if (tracer != null)
            {
                return tracer.CloneValidPoint();
            }
            return null;
        }

        public byte[] CloneValidPointProfile()
        {
            CDmvtEdgePosTracing tracer;

            tracer = mParam;
            if (tracer != null)
            {
                return tracer.CloneValidPointProfile();
            }
            return null;
        }

        public float[] CloneValidPointToRefPointDistance()
        {
            CDmvtEdgePosTracing tracer;

            tracer = mParam;
            if (tracer != null)
            {
                return tracer.CloneValidPointToRefPointDistance();
            }
            return null;
        }
        
        /// <summary>
        /// Sets InspectFlag and runs the tracer on gray with a separate rigid transform for cx, cy,
        /// dx, dy and dtheta. Returns false when there is no tracer, and the tracer's result
        /// otherwise.
        /// </summary>
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            CDmvtEdgePosTracing tracer;
            bool ret = false;

            tracer = mParam;
            if (tracer != null)
            {
                mParam.InspectFlag = true;
                ret = mParam.Execute(gray, cx, cy, dx, dy, dtheta);

                // These assignments exist to notify listeners of the tracer's profile values after
                // the run; ProfileNumber stores nothing.
                this.ProfileNumber = mParam.ProfileNumber;
                this.ProfileID = mParam.ProfileID;
            }
            return ret;
        }

        /// <summary>
        /// Same as the overload above, but with a single transform.
        /// </summary>
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            CDmvtEdgePosTracing tracer;
            bool ret = false;

            tracer = mParam;
            if (tracer != null)
            {
                mParam.InspectFlag = true;
                ret = mParam.Execute(gray, in_trans);

                this.ProfileNumber = mParam.ProfileNumber;
                this.ProfileID = mParam.ProfileID;
            }
            return ret;
        }

        /// <summary>
        /// Without a tracer this reports LINE_FITTING_IS_FAILURE with zero coefficients and angle.
        /// The geometry helpers treat that as a failed fit.
        /// </summary>
        public void GetLineFittingOutput(out CDMVT_LINE_EQUATION_TYPE type, out float coeff_a, out float coeff_b, out float angle)
        {
            CDmvtEdgePosTracing tracer;
            CDMVT_LINE_EQUATION_TYPE lineType = CDMVT_LINE_EQUATION_TYPE.LINE_FITTING_IS_FAILURE;
            float a = 0.00000f, b = 0.00000f, ang = 0.00000f;

            tracer = mParam;
            if (tracer != null)
            {
                mParam.GetLineFittingOutput(out lineType, out a, out b, out ang);
            }
            type = lineType;
            angle = ang;
            coeff_a = a;
            coeff_b = b;
        }

        /// <summary>
        /// Disposes the tracer and sets mParam to null, so later calls take their no-tracer paths.
        /// The finally block disposes the base even if the tracer's Dispose throws. When disposing
        /// is false the tracer is left alone and only the base cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (mParam != null)
                    {
                        mParam.Dispose();
                    }
                    mParam = null;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
