/*
 * Ties the coordinator to the native calibration library. All its values live in two native
 * objects: the param block in mCoordinatorParam and the model list in mCoordinatorModelList. The
 * private getters only read them back through Module1. The deserializing constructor replays the
 * stored entries through the setters in a fixed order: the camera count, then robot rotation,
 * per-camera positions and angles, and last the model list bytes. Execute hands both objects to
 * the native run and keeps its result only on success.
 */
using System;
using System.Runtime.Serialization;


namespace Delta
{
    public partial class CDmvtCoordinator
    {
        /// <summary>
        /// Reads back what GetObjectData wrote. The calibrations come back as the model list, so
        /// the coordinator runs again without its calibrators.
        /// </summary>
        protected CDmvtCoordinator(SerializationInfo info, StreamingContext context) : this()
        {
            // The camera count is read once, and it both sizes and gates the per-camera work. With
            // zero or fewer cameras, only the offset flag, count and application type are
            // restored, and the model list stays as this() left it.
            int camNum = info.GetInt32("CameraNumber");
            this.SetOffsetFlag((DMVT_ALGO_OFFSET_FLAG_STATUS)info.GetInt32("OffsetFlag"));
            this.SetCamNum(camNum);
            this.SetApplicationType((DMVT_ALGO_APPLICATION_TYPE)info.GetInt32("ApplicationType"));
            if (camNum > 0)
            {
                this.SetRobotRotateXY(info.GetSingle("RobotRotateX"), info.GetSingle("RobotRotateY"));
                this.SetRobotAngle(info.GetSingle("RobotRotateAngle"));
                // Keys carry the index as a decimal suffix, so idx 2 reads RefPosX2 and RefPosY2.
                // The bound is the stored RefPosNum entry, read again on each pass.
                for (int idx = 0; idx < info.GetInt32("RefPosNum"); idx++)
                {
                    this.SetRefPos(idx, info.GetSingle("RefPosX" + Convert.ToString(idx)), info.GetSingle("RefPosY" + Convert.ToString(idx)));
                }
                this.SetRefAngle(info.GetSingle("RefAngle"));
                // Each camera index holds five values under one suffix: the current mark, both
                // capture positions and both capture angles. A missing key throws, so the whole
                // constructor fails then.
                for (int idx = 0; idx < info.GetInt32("CurrentPosNum"); idx++)
                {
                    string suffix = Convert.ToString(idx);
                    this.SetCurrentPos(idx, info.GetSingle("CurrentPosX" + suffix), info.GetSingle("CurrentPosY" + suffix));
                    this.SetRefCapturePos(idx, info.GetSingle("RefCapturePosX" + suffix), info.GetSingle("RefCapturePosY" + suffix));
                    this.SetCurCapturePos(idx, info.GetSingle("CurCapturePosX" + suffix), info.GetSingle("CurCapturePosY" + suffix));
                    this.SetRefCaptureAngle(idx, info.GetSingle("RefCaptureAngle" + suffix));
                    this.SetCurCaptureAngle(idx, info.GetSingle("CurCaptureAngle" + suffix));
                }
                this.SetCurrentAngle(info.GetSingle("CurrentAngle"));
                unsafe
                {
                    // Stored bytes are read into the list object that already exists, from the
                    // same entry pair that SerializeCoordinatorModelList writes.
                    NativeBlock.Get(info, "ModelListSize", "ModelList", (len, p) => Module1.dmvtCoorCaliModelListDeSerializing(this.mCoordinatorModelList, len, p));
                }
            }
        }

        /// <summary>
        /// Computes the correction from the marks set for each camera through the calibrators'
        /// models, by the application type and the offset flag (see GetCoordinatorOutput). False
        /// when there are too few cameras or models for the type; the output then stays as it was.
        /// </summary>
        public bool Execute()
        {
            float x, y, angle;
            // The native run answers 1 on success. Any other answer drops x, y and angle and
            // leaves the earlier output untouched.
            if (Module1.dmvtCoorCaliRun(this.mCoordinatorParam, this.mCoordinatorModelList, out x, out y, out angle) == 1)
            {
                this.SetCoordinatorOutput(x, y, angle);
                return true;
            }
            return false;
        }

        private void CreateCoordinatorParam()
        {
            this.mCoordinatorParam = Module1.dmvtCoorCaliCoordinatorParamCreate();
        }

        /// <summary>
        /// Any earlier list is released first, so a second call does not leave the old native list
        /// behind. Returns false when the native create gives IntPtr.Zero.
        /// </summary>
        private bool CreateCoordinatorModelList()
        {
            this.ReleaseCoordinatorModelList();
            this.mCoordinatorModelList = Module1.dmvtCoorCaliModelListCreate();
            return this.mCoordinatorModelList != IntPtr.Zero;
        }

        private int GetCoordinatorModelListSize()
        {
            return Module1.dmvtCoorCaliModelListGetSize(this.mCoordinatorModelList);
        }

        private unsafe void SerializeCoordinatorModelList(SerializationInfo info, StreamingContext context)
        {
            // The length comes from the native list and goes under ModelListSize, beside the bytes
            // under ModelList; the constructor above reads back that pair.
            NativeBlock.Add(info, "ModelListSize", "ModelList", Module1.dmvtCoorCaliModelListGetSerializingLen(this.mCoordinatorModelList), p => Module1.dmvtCoorCaliModelListSerializing(this.mCoordinatorModelList, p));
        }

        private int GetCamNum()
        {
            return Module1.dmvtCoorCaliCamNumGet(this.mCoordinatorParam);
        }

        private DMVT_ALGO_OFFSET_FLAG_STATUS GetOffsetFlag()
        {
            return (DMVT_ALGO_OFFSET_FLAG_STATUS)Module1.dmvtCoorCaliOffsetFlagGet(this.mCoordinatorParam);
        }

        private DMVT_ALGO_APPLICATION_TYPE GetApplicationType()
        {
            return (DMVT_ALGO_APPLICATION_TYPE)Module1.dmvtCoorCaliRobotApplicationTypeGet(this.mCoordinatorParam);
        }

        private int GetRefPosNum()
        {
            // Both counts are the camera count, so the reference and current lists always have one
            // entry per camera.
            return this.GetCamNum();
        }

        private int GetCurrentPosNum()
        {
            return this.GetCamNum();
        }

        private bool GetRefPos(int idx, out float x, out float y)
        {
            // Native 1 maps to true; the out values are whatever the native call wrote.
            return (Module1.dmvtCoorCaliRefPosGet(this.mCoordinatorParam, idx, out x, out y) == 1);
        }

        private bool GetCurrentPos(int idx, out float x, out float y)
        {
            return (Module1.dmvtCoorCaliCurrentPosGet(this.mCoordinatorParam, idx, out x, out y) == 1);
        }

        private bool GetRefCapturePos(int idx, out float x, out float y)
        {
            return (Module1.dmvtCoorCaliRefCapturePosGet(this.mCoordinatorParam, idx, out x, out y) == 1);
        }

        private bool GetCurCapturePos(int idx, out float x, out float y)
        {
            return (Module1.dmvtCoorCaliCurCapturePosGet(this.mCoordinatorParam, idx, out x, out y) == 1);
        }

        private float GetRefCaptureAngle(int idx)
        {
            return Module1.dmvtCoorCaliRefCaptureAngleGet(this.mCoordinatorParam, idx);
        }

        private float GetCurCaptureAngle(int idx)
        {
            return Module1.dmvtCoorCaliCurCaptureAngleGet(this.mCoordinatorParam, idx);
        }

        private float GetRefAngle()
        {
            return Module1.dmvtCoorCaliRefAngleGet(this.mCoordinatorParam);
        }

        private float GetCurrentAngle()
        {
            return Module1.dmvtCoorCaliCurrentAngleGet(this.mCoordinatorParam);
        }

        private bool GetRobotRotateXY(out float x, out float y)
        {
            return (Module1.dmvtCoorCaliRobotRotateXYGet(this.mCoordinatorParam, out x, out y) == 1);
        }

        private float GetRobotAngle()
        {
            return Module1.dmvtCoorCaliRobotAngleGet(this.mCoordinatorParam);
        }
    }
}
