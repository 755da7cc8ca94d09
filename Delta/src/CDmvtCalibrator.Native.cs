/*
 * The native side of CDmvtCalibrator, which keeps two handles. mCalibratorParam holds the settings
 * and the image, robot and angle position lists, and mCalibratorModel holds the trained result.
 * Train builds a new model from the param block. The serialization constructor refills the param
 * block through the Add and Set methods and then restores the model bytes. The pair getters write
 * through out arguments and return true only when the native call returns 1.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
namespace Delta
{
    public partial class CDmvtCalibrator
    {
        /// <summary>
        /// True while a trained (or deserialized) model exists; only such a model goes into a
        /// coordinator's list.
        /// </summary>
        public unsafe bool ModelIsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return mCalibratorModel != null;
            }
        }

        /// <summary>
        /// Reads back what GetObjectData wrote: the settings and point lists when ParamIsReady is 1,
        /// then the model.
        /// </summary>
        protected unsafe CDmvtCalibrator(SerializationInfo info, StreamingContext context) : this()
        {
            int i;
            // The image size is restored whether or not the remaining settings were written.
            SetImageSize(info.GetInt32("Width"), info.GetInt32("Height"));
            if (info.GetInt32("ParamIsReady") == 1)
            {
                // Each list is read by index from 0 to its count minus 1. For example,
                // RobotPositionNum 3 reads RobotPosX_0/RobotPosY_0 through RobotPosX_2/RobotPosY_2
                // and appends them in that order.
                for (i = 0; i < info.GetInt32("RobotPositionNum"); ++i)
                {
                    AddRobotPosition(info.GetSingle("RobotPosX_" + Convert.ToString(i)), info.GetSingle("RobotPosY_" + Convert.ToString(i)));
                }
                for (i = 0; i < info.GetInt32("ImagePosNum"); ++i)
                {
                    AddImagePosition(info.GetSingle("ImagePosX_" + Convert.ToString(i)), info.GetSingle("ImagePosY_" + Convert.ToString(i)));
                }
                // The angle keys have the form ImgAngle_X_n and ImgAngle_Y_n, and they must match
                // the names GetObjectData writes.
                for (i = 0; i < info.GetInt32("ImgAnglePosNum"); ++i)
                {
                    AddImageAnglePosition(info.GetSingle("ImgAngle_X_" + Convert.ToString(i)), info.GetSingle("ImgAngle_Y_" + Convert.ToString(i)));
                }
                for (i = 0; i < info.GetInt32("RobotRotateAngleNum"); ++i)
                {
                    AddRobotRotateAngle(info.GetSingle("RobotRotateAngle_" + Convert.ToString(i)));
                }
                SetRefMotionAngle(info.GetSingle("MotionAngle"));
                // The enum settings are stored as UInt32 and cast back to their enum types here.
                SetCamMountType((DMVT_ALGO_CC_CAMERA_MOUNT_TYPE)info.GetUInt32("CamMountType"));
                SetLearningMode((DMVT_ALGO_CC_LEARNING_MODE)info.GetUInt32("LearningMode"));
                SetEstimationMethod((DMVT_ALGO_CC_RC_ESTIMATION_METHOD)info.GetUInt32("EstimationMethod"));
            }
            // This runs in both cases; the lambda assigns whatever the native deserializer returns
            // to mCalibratorModel, and ModelIsValid follows from that.
            NativeBlock.Get(info, "ModelSize", "Model", (len, p) => mCalibratorModel = Module1.dmvtCoorCaliModelDeSerializing(len, p));
        }

        /// <summary>
        /// Learns the model from the positions: the least-squares affine map from the image to the
        /// robot positions (at least three pairs) and, in ROTATION learning mode, the rotation
        /// centre from the image angle positions. A failed training leaves no model.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Train()
        {
            // The previous model is released before training, so it is gone even when the new
            // training fails.
            ReleaseCalibratorModel();
            mCalibratorModel = Module1.dmvtCoorCaliTrain(mCalibratorParam);
            return mCalibratorModel != null;
        }

        private unsafe void CreateCalibratorParam()
        {
            // Makes the param block that the Add, Set and Get methods work on.
            mCalibratorParam = Module1.dmvtCoorCaliParamCreate();
        }

        /// <summary>
        /// Writes "ModelSize", and the model's bytes as "Model" when there is a model.
        /// </summary>
        private unsafe void SerializeCoorCalibrationModel(SerializationInfo info, StreamingContext context)
        {
            // Both the length and the serializer come from mCalibratorModel; the serializer writes
            // into the pointer that NativeBlock.Add supplies.
            NativeBlock.Add(info, "ModelSize", "Model", Module1.dmvtCoorCaliModelGetSerializingLen(mCalibratorModel), p => Module1.dmvtCoorCaliModelSerializing(mCalibratorModel, p));
        }

        private unsafe int GetImagePositionNum()
        {
            return Module1.dmvtCoorCaliImagePosGetNum(mCalibratorParam);
        }

        private unsafe bool GetImagePosition(int idx, out float x, out float y)
        {
            // Both coordinates are written through the out arguments, and the result is true only
            // when the native call returns 1.
            return Module1.dmvtCoorCaliImagePosGet(mCalibratorParam, idx, out x, out y) == 1;
        }

        private unsafe int GetRobotPositionNum()
        {
            return Module1.dmvtCoorCaliRobotPosGetNum(mCalibratorParam);
        }

        private unsafe bool GetRobotPosition(int idx, out float x, out float y)
        {
            return Module1.dmvtCoorCaliRobotPosGet(mCalibratorParam, idx, out x, out y) == 1;
        }

        private unsafe int GetImageAnglePositionNum()
        {
            return Module1.dmvtCoorCaliImageAnglePosGetNum(mCalibratorParam);
        }

        private unsafe bool GetImageAnglePosition(int idx, out float x, out float y)
        {
            return Module1.dmvtCoorCaliImageAnglePosGet(mCalibratorParam, idx, out x, out y) == 1;
        }

        private unsafe int GetRobotRotateAngleNum()
        {
            return Module1.dmvtCoorCaliRobotRotateAngleGetNum(mCalibratorParam);
        }

        private unsafe float GetRobotRotateAngle(int idx)
        {
            // Unlike the pair getters, this returns the angle directly, with no success flag.
            return Module1.dmvtCoorCaliRobotRotateAngleGet(mCalibratorParam, idx);
        }

        private unsafe bool GetImageSize(out int w, out int h)
        {
            return Module1.dmvtCoorCaliImageSizeGet(mCalibratorParam, out w, out h) == 1;
        }

        private unsafe float GetRefMotionAngle()
        {
            return Module1.dmvtCoorCaliRefMotionAngleGet(mCalibratorParam);
        }

        private unsafe DMVT_ALGO_CC_CAMERA_MOUNT_TYPE GetCamMountType()
        {
            // The mount type is stored as a native integer and cast to the enum; the learning mode
            // and estimation method below work the same way.
            return (DMVT_ALGO_CC_CAMERA_MOUNT_TYPE)Module1.dmvtCoorCaliCamMountTypeGet(mCalibratorParam);
        }

        private unsafe DMVT_ALGO_CC_LEARNING_MODE GetLearningMode()
        {
            return (DMVT_ALGO_CC_LEARNING_MODE)Module1.dmvtCoorCaliLearningModeGet(mCalibratorParam);
        }

        private unsafe DMVT_ALGO_CC_RC_ESTIMATION_METHOD GetEstimationMethod()
        {
            return (DMVT_ALGO_CC_RC_ESTIMATION_METHOD)Module1.dmvtCoorCaliEstimationMethodGet(mCalibratorParam);
        }
    }
}
