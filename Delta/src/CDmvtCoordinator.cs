/*
 * Wraps a native coordinate-calibration parameter handle and a native model-list handle. The
 * public Set methods forward their arguments to a Module1 call on mCoordinatorParam and report
 * success only when that call returns 1. The constructor creates both handles and zeroes the
 * cached output. AddToCoordinatorModelList feeds calibrator models into the list, and AlgoIsValid
 * reads true once the parameter handle exists and the list is non-empty. GetObjectData stores the
 * state as named values: three header entries, then, when there is at least one camera, robot
 * rotation, reference positions, current positions and the model list, in that order.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;


namespace Delta
{
    [Serializable()]
    public partial class CDmvtCoordinator : Exception, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Holds the last AlgoIsValid result, which is recomputed on every read, so nothing should
        /// rely on this field between reads.
        /// </summary>
        [NonSerialized()]
        bool mAlgoIsValid;


        /// <summary>
        /// This is the native handle passed to Module1 by the Set methods and
        /// UseCustomRotateCenter; IntPtr.Zero means it was never created or has been released.
        /// </summary>
        [NonSerialized()]
        IntPtr mCoordinatorParam;

        /// <summary>
        /// Holds the X, Y and angle last stored by SetCoordinatorOutput; GetCoordinatorOutput reads
        /// it back without a native call.
        /// </summary>
        CoordinateCalibrationOutput mCoordinatorOutput;

        /// <summary>
        /// This is the native list filled by AddToCoordinatorModelList; its size decides
        /// AlgoIsValid.
        /// </summary>
        [NonSerialized()]
        IntPtr mCoordinatorModelList;

        /// <summary>
        /// Frees the handle only when it is non-zero and then zeroes the field, so a second call,
        /// such as a repeated Dispose, does not free the same handle again.
        /// </summary>
        private void ReleaseCoordinatorParam()
        {
            IntPtr ptr = this.mCoordinatorParam;
            if (ptr != IntPtr.Zero)
            {
                Module1.dmvtCoorCaliParamFree(ptr);
            }
            this.mCoordinatorParam = IntPtr.Zero;
        }
        /// <summary>
        /// Follows the same pattern as ReleaseCoordinatorParam for the model list: it frees the
        /// list if set, then resets the field to IntPtr.Zero so a repeat call does nothing.
        /// </summary>
        private void ReleaseCoordinatorModelList()
        {
            IntPtr ptr = this.mCoordinatorModelList;
            if (ptr != IntPtr.Zero)
            {
                Module1.dmvtCoorCaliModelListFree(ptr);
            }
            this.mCoordinatorModelList = IntPtr.Zero;
        }

        /// <summary>
        /// Writes the struct field in place; it is used to zero the output at construction and at
        /// release.
        /// </summary>
        private void SetCoordinatorOutput(float x, float y, float angle)
        {
            this.mCoordinatorOutput.X = x;
            this.mCoordinatorOutput.Y = y;
            this.mCoordinatorOutput.Angle = angle;

        }



        /// <summary>
        /// Builds each key by appending the index. With a count of 2 it writes CurrentPosX0,
        /// CurrentPosY0, RefCapturePosX0 through CurCapturePosY1, then CurrentAngle, then
        /// RefCaptureAngle0, CurCaptureAngle0, RefCaptureAngle1 and CurCaptureAngle1.
        /// </summary>
        private void SerializeCurrentPos(SerializationInfo info, StreamingContext context)
        {
            int camNum;
            int idx;
            string curKey;
            string refKey;
            float pRefX = 0.0f;
            float pRefY = 0.0f;
            if (info != null)
            {
                // The count comes from GetCurrentPosNum rather than GetCamNum, and it bounds both
                // loops below.
                camNum = this.GetCurrentPosNum();
                info.AddValue("CurrentPosNum", camNum);
                idx = 0;
                // The guard plus the do-while acts as a for loop: a count of zero or less writes
                // no indexed keys, but CurrentAngle is still written.
                if (0 < camNum)
                {
                    do
                    {
                        // pRefX and pRefY are reused by all three getters, and each pair is stored
                        // before the next getter overwrites it.
                        this.GetCurrentPos(idx, out pRefX, out pRefY);
                        info.AddValue(("CurrentPosX" + Convert.ToString(idx)), pRefX);
                        info.AddValue(("CurrentPosY" + Convert.ToString(idx)), pRefY);
                        this.GetRefCapturePos(idx, out pRefX, out pRefY);
                        info.AddValue(("RefCapturePosX" + Convert.ToString(idx)), pRefX);
                        info.AddValue(("RefCapturePosY" + Convert.ToString(idx)), pRefY);
                        this.GetCurCapturePos(idx, out pRefX, out pRefY);
                        info.AddValue(("CurCapturePosX" + Convert.ToString(idx)), pRefX);
                        info.AddValue(("CurCapturePosY" + Convert.ToString(idx)), pRefY);
                        idx = (idx + 1);
                    }
                    while (idx < camNum);
                }
                info.AddValue("CurrentAngle", this.GetCurrentAngle());
                idx = 0;
                if (0 < camNum)
                {
                    do
                    {
                        refKey = ("RefCaptureAngle" + Convert.ToString(idx));
                        info.AddValue(refKey, this.GetRefCaptureAngle(idx));
                        curKey = ("CurCaptureAngle" + Convert.ToString(idx));
                        info.AddValue(curKey, this.GetCurCaptureAngle(idx));
                        idx = (idx + 1);
                    }
                    while (idx < camNum);
                }
            }
        }

        /// <summary>
        /// Writes RefPosNum, then RefPosX and RefPosY for each index from 0 to count-1, then
        /// RefAngle; with a count of 0 only RefPosNum and RefAngle are stored.
        /// </summary>
        private void SerializeReferencePos(SerializationInfo info, StreamingContext context)
        {
            int idx;
            int count;
            string keyY;
            string keyX;
            float pRefX = 0.0f;
            float pRefY = 0.0f;
            if (info != null)
            {
                count = this.GetRefPosNum();
                info.AddValue("RefPosNum", count);
                idx = 0;
                if (0 < count)
                {
                    do
                    {
                        this.GetRefPos(idx, out pRefX, out pRefY);
                        keyX = ("RefPosX" + Convert.ToString(idx));
                        info.AddValue(keyX, pRefX);
                        keyY = ("RefPosY" + Convert.ToString(idx));
                        info.AddValue(keyY, pRefY);
                        idx = (idx + 1);
                    }
                    while (idx < count);
                }
                info.AddValue("RefAngle", this.GetRefAngle());
            }
        }

        /// <summary>
        /// Reads the robot rotation centre before checking info, then stores RobotRotateX,
        /// RobotRotateY and RobotRotateAngle.
        /// </summary>
        private void SerializeRobotRotateParam(SerializationInfo info, StreamingContext context)
        {
            float pRefX = 0.0f;
            float pRefY = 0.0f;
            this.GetRobotRotateXY(out pRefX, out pRefY);
            if (info != null)
            {
                info.AddValue("RobotRotateX", pRefX);
                info.AddValue("RobotRotateY", pRefY);
                info.AddValue("RobotRotateAngle", this.GetRobotAngle());
            }
        }

        /// <summary>
        /// The handles are zeroed first so that the zero checks in the release methods hold even
        /// for a handle the Create calls do not assign.
        /// </summary>
        public CDmvtCoordinator()
        {
            this.mCoordinatorParam = IntPtr.Zero;
            this.mCoordinatorModelList = IntPtr.Zero;
            this.CreateCoordinatorParam();
            this.CreateCoordinatorModelList();
            this.SetCoordinatorOutput(0f,0f,0f);

        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int camNum;
            int applicationType;
            if (info != null)
            {
                // OffsetFlag and ApplicationType are stored as their int values.
                camNum = this.GetCamNum();
                DMVT_ALGO_OFFSET_FLAG_STATUS offsetFlag = this.GetOffsetFlag();
                applicationType = (int)this.GetApplicationType();
                info.AddValue("OffsetFlag", (int)offsetFlag);
                info.AddValue("CameraNumber", camNum);
                info.AddValue("ApplicationType", applicationType);
                // When GetCamNum returns zero or less, only the three header values are written
                // and the four sections below are skipped.
                if (camNum > 0)
                {
                    this.SerializeRobotRotateParam(info, context);
                    this.SerializeReferencePos(info, context);
                    this.SerializeCurrentPos(info, context);
                    this.SerializeCoordinatorModelList(info, context);
                }
            }
        }

        /// <summary>
        /// Evaluated on every read, it is true only when the parameter handle is non-zero and
        /// GetCoordinatorModelListSize is above zero; a list of size 0 gives false even with a
        /// valid parameter handle.
        /// </summary>
        public bool AlgoIsValid
        {
            get
            {
                if (this.mCoordinatorParam != IntPtr.Zero && this.GetCoordinatorModelListSize() > 0)
                {
                    this.mAlgoIsValid = true;
                }
                else
                {
                    this.mAlgoIsValid = false;
                }
                return this.mAlgoIsValid;
            }
        }

        /// <summary>
        /// The property is write-only: false maps to 0 and true to 1. PropertyChanged fires only
        /// when the native call returns 1, and a failed call is not reported to the caller.
        /// </summary>
        public bool UseCustomRotateCenter
        {
            set
            {
                int flagValue;
                if (!value)
                {
                    flagValue = 0;
                }
                else
                {
                    flagValue = 1;
                }
                if (Module1.dmvtCoorCaliRobotSetCustomRotateCenterFlag(this.mCoordinatorParam, flagValue) == 1)
                {
                    OnPropertyChanged("UseCustomRotateCenter");
                }
            }
        }

        /// <summary>
        /// Like the other setters here, it returns true only when the native call returns exactly
        /// 1; any other code becomes false.
        /// </summary>
        public bool SetCamNum(int num)
        {
            return (Module1.dmvtCoorCaliCamNumSet(this.mCoordinatorParam, num) == 1);
        }

        public bool SetRefAngle(float angle)
        {
            return (Module1.dmvtCoorCaliRefAngleSet(this.mCoordinatorParam, angle) == 1);
        }

        public bool SetRobotAngle(float angle)
        {
            return (Module1.dmvtCoorCaliRobotAngleSet(this.mCoordinatorParam, angle) == 1);
        }

        public bool SetCurrentAngle(float angle)
        {
            return (Module1.dmvtCoorCaliCurrentAngleSet(this.mCoordinatorParam, angle) == 1);
        }

        /// <summary>
        /// Delegates entirely to CreateCoordinatorModelList and returns its result.
        /// </summary>
        public bool ClearCoordinatorModelList()
        {
            return this.CreateCoordinatorModelList();
        }

        public bool SetRobotRotateXY(float x, float y)
        {
            return (Module1.dmvtCoorCaliRobotRotateXYSet(this.mCoordinatorParam, x, y) == 1);
        }

        /// <summary>
        /// idx goes to the native call without a range check in this method, as in the other
        /// indexed setters.
        /// </summary>
        public bool SetRefPos(int idx, float x, float y)
        {
            return (Module1.dmvtCoorCaliRefPosSet(this.mCoordinatorParam, idx, x, y) == 1);
        }

        public bool SetRefCaptureAngle(int idx, float angle)
        {
            return (Module1.dmvtCoorCaliRefCaptureAngleSet(this.mCoordinatorParam, idx, angle) == 1);
        }

        public bool SetCurrentPos(int idx, float x, float y)
        {
            return (Module1.dmvtCoorCaliCurrentPosSet(this.mCoordinatorParam, idx, x, y) == 1);
        }


        public bool SetCurCaptureAngle(int idx, float angle)
        {
            return (Module1.dmvtCoorCaliCurCaptureAngleSet(this.mCoordinatorParam, idx, angle) == 1);
        }

        public bool SetRefCapturePos(int idx, float x, float y)
        {
            return (Module1.dmvtCoorCaliRefCapturePosSet(this.mCoordinatorParam, idx, x, y) == 1);
        }

        public bool SetCurCapturePos(int idx, float x, float y)
        {
            return (Module1.dmvtCoorCaliCurCapturePosSet(this.mCoordinatorParam, idx, x, y) == 1);
        }

        // Parameter:
        // DMVT_ALGO_OFFSET_FLAG_STATUS	flag
        // 1. call dmvtCoorCaliOffsetFlagSet

        public bool SetOffsetFlag(DMVT_ALGO_OFFSET_FLAG_STATUS flag)
        {
            return (Module1.dmvtCoorCaliOffsetFlagSet(this.mCoordinatorParam, (int)flag) == 1);
        }

        /// <summary>
        /// The conditions are checked left to right and stop at the first failure. The native add
        /// therefore runs only for a non-null calibrator with ModelIsValid true and a non-zero list
        /// handle, and true means that add returned 1.
        /// </summary>
        public unsafe bool AddToCoordinatorModelList(CDmvtCalibrator param)
        {
            if (param != null && this.mCoordinatorModelList != IntPtr.Zero && param.ModelIsValid && Module1.dmvtCoorCaliModelAdd(this.mCoordinatorModelList, param.GetCoorCalibrationModelHandle()) == 1)
            {
                return true;
            }
            return false;
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The enum is cast by its numeric value to en_DMVT_ROBOT_APPLICATION_TYPE, so the values
        /// of the two enums must correspond.
        /// </summary>
        public bool SetApplicationType(DMVT_ALGO_APPLICATION_TYPE type)
        {
            return Module1.dmvtCoorCaliRobotApplicationTypeSet(this.mCoordinatorParam, (en_DMVT_ROBOT_APPLICATION_TYPE)type) == 1;
        }

        /// <summary>
        /// Returns the cached values only; after construction or release they are 0, 0 and 0.
        /// </summary>
        public void GetCoordinatorOutput(out float x, out float y, out float angle)
        {
            x = this.mCoordinatorOutput.X;
            y = this.mCoordinatorOutput.Y;
            angle = this.mCoordinatorOutput.Angle;
        }

        /// <summary>
        /// Frees both native handles and zeroes the output. Repeating it is harmless because each
        /// release method skips a zero handle.
        /// </summary>
        private void ReleaseResources()
        {
            this.ReleaseCoordinatorParam();
            this.ReleaseCoordinatorModelList();
            this.SetCoordinatorOutput(0f, 0f, 0f);
        }

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Native handles are released only on the disposing path; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        /// <summary>
        /// Runs the disposing path and then calls GC.SuppressFinalize so the runtime skips
        /// finalization for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


    }

}
