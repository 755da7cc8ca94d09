/*
 * Implements circle fitting by delegating to one CDmvtEdgePosTracing instance held in mParam,
 * which does the edge tracing, stores the results and keeps most settings, while the base class
 * keeps its own list of search ROIs. Adding or clearing ROIs updates both lists, and the private
 * helpers copy ROIs from one side to the other when they drift apart. Property getters and result
 * methods read from mParam and fall back to fixed defaults or null once it has been released.
 * Execute runs the tracer and then refreshes the profile properties, and Dispose releases mParam
 * before the base resources.
 */
namespace Delta
{
    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;

    [Serializable]
    public partial class CDmvtCircleFitting : CDmvtAlgoBase
    {
        /// <summary>
        /// Left out of default serialization; GetObjectData writes the tracer's state into the same
        /// SerializationInfo by hand, after rebuilding its ROIs from the base list.
        /// </summary>
        [NonSerialized]
		private CDmvtEdgePosTracing mParam;

		#region Methord

		/// <summary>
		/// Copies the tracer's ROIs into both lists. The clone is taken first because the
		/// overridden ClearSearchROI below also empties the tracer's list. Re-adding goes through
		/// AddSearchROI, so its type filter can drop some ROIs. Returns false when there is no
		/// tracer or its clone is null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool DeSerializeROI()
		{
            CDmvtEdgePosTracing param = this.mParam;
            if (param != null)
            {
                List<CDmvtRoi> clonedRoi = param.CloneSearchROI();
                if (clonedRoi != null)
                {
                    ClearSearchROI();
                    for (int index = 0; index < clonedRoi.Count; ++index)
                    {
                        AddSearchROI(clonedRoi[index]);
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Works the other way round: it replaces the tracer's ROIs with a clone of the base list.
        /// It calls the tracer directly, so neither the arc or ring filter nor the base list is
        /// touched.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool AddROI()
        {
            if(this.mParam != null)
            {
                List<CDmvtRoi> clonedRoi = CloneSearchROI();
                if (clonedRoi != null)
                {
                    this.mParam.ClearSearchROI();
                    for (int index = 0; index < clonedRoi.Count; ++index)
                    {
                        this.mParam.AddSearchROI(clonedRoi[index]);
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The initial scan direction is set through the ScanDir property, so it is written into
        /// the new tracer. If anything throws, the finally block disposes the base resources before
        /// the exception leaves the constructor.
        /// </summary>
        public CDmvtCircleFitting()
        {
            bool retState = false;
            try
            {
                this.mParam = new CDmvtEdgePosTracing();
                this.ScanDir = CDMVT_CIRCLE_SCAN_DIR.CENTER_TO_OUT;
                retState = true;
            }
            finally
            {
                if (!retState) base.Dispose(true);
            }
        }
        /// <summary>
        /// Clears the tracer's list first and then the base list, keeping the two empty together.
        /// </summary>
        public virtual void ClearSearchROI()
        {
            CDmvtEdgePosTracing param = this.mParam;
            param?.ClearSearchROI();
            base.ClearSearchROI();
        }
        /// <summary>
        /// Adds to both lists and returns the base list's result. The tracer's own return value is
        /// ignored. When the tracer is not ready to execute, only CDmvtArcRoi and CDmvtRingRoi are
        /// accepted. A null ROI, a missing tracer, or another ROI type while the tracer is not
        /// ready all return false, and nothing is added.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddSearchROI(CDmvtRoi roi)
        {
            if (roi != null)
            {
                CDmvtEdgePosTracing param = this.mParam;
                if(param != null)
                {
                    if (param.IsReadyExecute)
                    {
                        this.mParam.AddSearchROI(roi);
                        return base.AddSearchROI(roi);
                    }
                    else
                    {
                        if (roi is CDmvtArcRoi)
                        {
                            this.mParam.AddSearchROI(roi);
                            return base.AddSearchROI(roi);
                        }
                        else if (roi is CDmvtRingRoi)
                        {
                            this.mParam.AddSearchROI(roi);
                            return base.AddSearchROI(roi);
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null when the tracer has been released.
        /// </summary>
        public virtual List<CDmvtRoi> CloneRunTimeROI()
        {
            CDmvtEdgePosTracing param = this.mParam;
            return param?.CloneRunTimeROI();
        }
        /// <summary>
        /// Writes "Exist" so a reader can tell whether tracer data follows. When it is true, the
        /// tracer's ROIs are rebuilt from the base list. It is then prepared with the mask image
        /// size, or 0 by 0 when there is no mask, before it writes its own fields. Nothing is
        /// written when info is null.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            CDmvtImage image = null;
            if (info != null)
            {
                if (this.mParam != null)
                {
                    info.AddValue("Exist", true);

                    image = CloneRegImageMask();
                    int imageWidth, imageHeight;
                    if (image != null)
                    {
                        imageWidth = image.Width;
                        imageHeight = image.Height;
                    }
                    else
                    {
                        imageWidth = 0;
                        imageHeight = 0;
                    }
                    // AddROI clears the tracer's list again itself, so this call only ensures the
                    // list is empty even if AddROI returns early because the base clone is null.
                    this.mParam.ClearSearchROI();
                    AddROI();
                    this.mParam.PrepareExecute(imageWidth, imageHeight);
                    this.mParam.GetObjectData(info, context);
                }
                else
                {
                    info.AddValue("Exist", false);
                }
            }
            // The cloned mask is only needed for its size and is disposed after serialization; it
            // stays null on the paths that skip cloning.
            image?.Dispose();
        }

        #endregion

        #region Property
        /// <summary>
        /// Only the radius is exposed; the centre and fit error from GetRadius are discarded. It is
        /// -1 when there is no tracer or GetRadius reports failure.
        /// </summary>
        public float Radius
        {
            get
            {
                float radius = -1.0f, centerX = -1.0f, centerY = -1.0f, outError = -1.0f;
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null && param.GetRadius(out radius, out centerX, out centerY, out outError))
                    return radius;
                return -1.0f;
            }
        }
        /// <summary>
        /// This and the settings that follow use the same pattern. Without a tracer, the getter
        /// returns a fixed default (here 4), and the setter drops the value and raises no
        /// PropertyChanged.
        /// </summary>
        public float BlockWidth
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.BlockWidth;
                return 4.0f;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.BlockWidth = value;
                    OnPropertyChanged("BlockWidth");
                }
            }
        }
        public float BlockShift
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.BlockShift;
                return 1.0f;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.BlockShift = value;
                    OnPropertyChanged("BlockShift");
                }
            }
        }
        public int NoiseLevel
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.NoiseLevel;
                return 5;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.NoiseLevel = value;
                    OnPropertyChanged("NoiseLevel");
                }
            }
        }
        public int SmoothLevel
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.SmoothLevel;
                return 3;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.SmoothLevel = value;
                    OnPropertyChanged("SmoothLevel");
                }
            }
        }
        public int EdgeStrength
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.EdgeStrength;
                return 50;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.EdgeStrength = value;
                    OnPropertyChanged("EdgeStrength");
                }
            }
        }
        public bool FindThinLine
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.FindThinLine;
                return false;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.FindThinLine = value;
                    OnPropertyChanged("FindThinLine");
                }
            }
        }
        public CDMVT_EDGE_TRACE_DIR EdgeType
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.EdgeType;
                return CDMVT_EDGE_TRACE_DIR.LIGHT_TO_DARK;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.EdgeType = value;
                    OnPropertyChanged("EdgeType");
                }
            }
        }
        /// <summary>
        /// Converts between CDMVT_CIRCLE_SCAN_DIR and the tracer's CDMVT_EDGE_SCAN_DIR by numeric
        /// value, so matching members of the two enums must share the same underlying numbers.
        /// </summary>
        public CDMVT_CIRCLE_SCAN_DIR ScanDir
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if(param != null)
                    return (CDMVT_CIRCLE_SCAN_DIR)param.ScanDir;
                return CDMVT_CIRCLE_SCAN_DIR.CENTER_TO_OUT;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if(param != null)
                {
                    param.ScanDir = (CDMVT_EDGE_SCAN_DIR)value;
                    OnPropertyChanged("ScanDir");
                }
            }
        }
        /// <summary>
        /// Read-only results of the last run; they are 0 when there is no tracer.
        /// </summary>
        public float Roundness
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.Roundness;
                return 0.0f;
            }
        }
        public int ValidNumber
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.ValidNumber;
                return 0;
            }
        }
        /// <summary>
        /// Execute assigns the tracer's ProfileID back to it through this setter; the value does
        /// not change, but PropertyChanged is raised.
        /// </summary>
        public int ProfileID
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.ProfileID;
                return 0;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.ProfileID = value;
                    OnPropertyChanged("ProfileID");
                }
            }
        }
        /// <summary>
        /// The internal setter ignores its value and only raises PropertyChanged. The getter always
        /// reads the tracer, so Execute's assignment just notifies listeners of the new count.
        /// </summary>
        public int ProfileNumber
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.ProfileNumber;
                return 0;
            }
            internal set
            {
                OnPropertyChanged("ProfileNumber");
            }
        }
        public float StartAngle
        {
            get
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                    return param.StartAngle;
                return 0.0f;
            }
            set
            {
                CDmvtEdgePosTracing param = this.mParam;
                if (param != null)
                {
                    param.StartAngle = value;
                    OnPropertyChanged("StartAngle");
                }
            }
        }

		#endregion

		#region Result

		/// <summary>
		/// These result clones come from the tracer and are null when it has been released.
		/// </summary>
		public PointF[] CloneValidPoint()
        {
            CDmvtEdgePosTracing param = this.mParam;
            if (param != null)
                return param.CloneValidPoint();
            return null;
        }
        public byte[] CloneValidPointProfile()
        {
            CDmvtEdgePosTracing param = this.mParam;
            if (param != null)
                return param.CloneValidPointProfile();
            return null;
        }
        public float[] CloneValidPointToRefPointDistance()
        {
            CDmvtEdgePosTracing param = this.mParam;
            if (param != null)
                return param.CloneValidPointToRefPointDistance();
            return null;
        }
        /// <summary>
        /// Both outputs are 0 whenever the method returns false: no tracer, or the tracer reports
        /// no circle.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetCircleXY(out float x, out float y)
        {
            x = 0.0f;
            y = 0.0f;
            float tx = 0.0f, ty = 0.0f;
            CDmvtEdgePosTracing param = this.mParam;
            if(param != null && param.GetCircleXY(out tx, out ty))
            {
                x = tx;
                y = ty;
                return true;
            }
            return false;
        }

        #endregion

        #region Algo
        /// <summary>
        /// InspectFlag is set on the tracer before each run. The five rigid transforms go to the
        /// tracer unchanged, and after the run ProfileNumber and ProfileID raise change
        /// notifications. Returns false without running when there is no tracer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray,
            CDmvtRigidTrans cx, CDmvtRigidTrans cy,
            CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
        {
            bool retState = false;
            CDmvtEdgePosTracing param = this.mParam;
            if (param != null)
            {
                param.InspectFlag = true;
                retState = this.mParam.Execute(gray, cx, cy, dx, dy, dtheta);
                ProfileNumber = this.mParam.ProfileNumber;
                ProfileID = this.mParam.ProfileID;
            }
            return retState;
        }
        /// <summary>
        /// Same flow as the overload above, passing a single rigid transform instead of five.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
        {
            bool retState = false;
            CDmvtEdgePosTracing param = this.mParam;
            if (param != null)
            {
                param.InspectFlag = true;
                retState = this.mParam.Execute(gray, in_trans);
                ProfileNumber = this.mParam.ProfileNumber;
                ProfileID = this.mParam.ProfileID;
            }
            return retState;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Setting the field to null makes every later property and result call take its no-tracer
        /// branch instead of touching a disposed object.
        /// </summary>
        private void ReleaseParam()
        {
            CDmvtEdgePosTracing param = this.mParam;
            param?.Dispose();
            this.mParam = null;
        }
        /// <summary>
        /// On explicit disposal the tracer is released first. The finally block still disposes the
        /// base when releasing the tracer throws. When called from a finalizer, only the base is
        /// told to clean up and the managed tracer is left alone.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseParam();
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
        #endregion
    }
}
