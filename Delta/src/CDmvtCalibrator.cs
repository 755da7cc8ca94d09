/*
 * Wraps two native calibration handles, a parameter block and a model, held as raw pointers and
 * driven through Module1 calls. Setters and Add methods pass the parameter handle to the native
 * side and report success only when the call returns 1. Delete methods check the index against the
 * current count before making the native call. GetObjectData writes the image size, the recorded
 * position and angle lists and the mode settings into SerializationInfo under indexed keys, then
 * serializes the model. Dispose() frees both handles and clears the fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
namespace Delta
{
    [Serializable]
    public partial class CDmvtCalibrator : System.Exception, ISerializable, INotifyPropertyChanged, IDisposable
    {
        #region Member variables
        /// <summary>
        /// Parameter handle that every setter, Add and Delete call works on; the constructor sets
        /// it through CreateCalibratorParam and ReleaseCalibratorParam frees it. It is
        /// NonSerialized because a raw pointer cannot be carried across serialization, so
        /// GetObjectData writes its contents value by value instead.
        /// </summary>
        [NonSerialized] unsafe void* mCalibratorParam;
        /// <summary>
        /// Model handle; the constructor leaves it null, GetCoorCalibrationModelHandle returns it
        /// as is, and ReleaseCalibratorModel frees it.
        /// </summary>
        [NonSerialized] unsafe void* mCalibratorModel;

        #endregion
        #region Public Methods
        #region Destructor-Related Functions
        //---------------------------------------------------------------
        private unsafe void ReleaseCalibratorParam()
        {
            // Copied to a local so the null test and the free act on the same value.
            var  handle=mCalibratorParam;
            if (handle != null)
            {
                Module1.dmvtCoorCaliParamFree(handle);
            }
            // Cleared even when it was already null, so a later call, such as a second Dispose,
            // skips the free instead of freeing the same pointer again.
            mCalibratorParam = null;
        }
        //---------------------------------------------------------------
        private unsafe void ReleaseCalibratorModel()
        {
            var handle = mCalibratorModel;
            if (handle != null)
            {
                Module1.dmvtCoorCaliModelFree(handle);
            }
            // Same rule as the parameter handle: after one free the field is null and later calls
            // do nothing.
            mCalibratorModel = null;
        }
        //---------------------------------------------------------------
        #endregion
        #region Local methods
        private void SerializeImagePos(SerializationInfo info, StreamingContext context)
        {
            int i, count;
            string keyX, keyY;
            float x = 0, y = 0;
            if (info != null)
            {
                // The stored count is also the loop bound, so a reader can rebuild the keys from
                // it; with 3 positions the keys run from ImagePosX_0/ImagePosY_0 to
                // ImagePosX_2/ImagePosY_2.
                count = GetImagePositionNum();
                // A negative count is stored as 0, and the loop below then runs zero times, so the
                // stored count always matches the number of pairs written.
                if (count <= 0)
                {
                    info.AddValue("ImagePosNum", 0);
                }
                else
                {
                    info.AddValue("ImagePosNum", count);
                }
                for (i = 0; i < count; ++i)
                {
                    GetImagePosition(i, out x, out y);
                    keyX = "ImagePosX_" + Convert.ToString(i);
                    info.AddValue(keyX, x);
                    keyY = "ImagePosY_" + Convert.ToString(i);
                    info.AddValue(keyY, y);
                }
            }
        }
        /// <summary>
        /// Same layout as SerializeImagePos, using the key RobotPositionNum and the keys
        /// RobotPosX_i and RobotPosY_i.
        /// </summary>
        private void SerializeRobotPos(SerializationInfo info, StreamingContext context)
        {
            int i, count;
            string keyX, keyY;
            float x = 0, y = 0;
            if (info != null)
            {
                count = GetRobotPositionNum();
                if (count <= 0)
                {
                    info.AddValue("RobotPositionNum", 0);
                }
                else
                {
                    info.AddValue("RobotPositionNum", count);
                }
                for (i = 0; i < count; ++i)
                {
                    GetRobotPosition(i, out x, out y);
                    keyX = "RobotPosX_" + Convert.ToString(i);
                    info.AddValue(keyX, x);
                    keyY = "RobotPosY_" + Convert.ToString(i);
                    info.AddValue(keyY, y);
                }
            }
        }
        /// <summary>
        /// Same layout again, using ImgAnglePosNum and ImgAngle_X_i / ImgAngle_Y_i.
        /// </summary>
        private void SerializeImageAnglePos(SerializationInfo info, StreamingContext context)
        {
            int i, count;
            string keyX, keyY;
            float x = 0, y = 0;
            if (info != null)
            {
                count = GetImageAnglePositionNum();
                if (count <= 0)
                {
                    info.AddValue("ImgAnglePosNum", 0);
                }
                else
                {
                    info.AddValue("ImgAnglePosNum", count);
                }
                for (i = 0; i < count; ++i)
                {
                    GetImageAnglePosition(i, out x, out y);
                    keyX = "ImgAngle_X_" + Convert.ToString(i);
                    info.AddValue(keyX, x);
                    keyY = "ImgAngle_Y_" + Convert.ToString(i);
                    info.AddValue(keyY, y);
                }
            }
        }
        /// <summary>
        /// Writes one value per index under RobotRotateAngle_i, with RobotRotateAngleNum as the
        /// count.
        /// </summary>
        private void SerializeRobotRotateAngle(SerializationInfo info, StreamingContext context)
        {
            int i, count;
            string key;
            if (info != null)
            {
                count = GetRobotRotateAngleNum();
                if (count <= 0)
                {
                    info.AddValue("RobotRotateAngleNum", 0);
                }
                else
                {
                    info.AddValue("RobotRotateAngleNum", count);
                }
                for (i = 0; i < count; ++i)
                {
                    var angle = GetRobotRotateAngle(i);
                    key = "RobotRotateAngle_" + Convert.ToString(i);
                    info.AddValue(key, angle);
                }
            }
        }
        #endregion
#pragma warning disable
        #region Propeties

        #region ISerializable 成員
        /// <summary>
        /// Both handles start null. Only the parameter block is created here, so every setter and
        /// Add call works right after construction, while the model handle stays null.
        /// </summary>
        public unsafe CDmvtCalibrator()
        {
            mCalibratorParam = null;
            mCalibratorModel = null;
            CreateCalibratorParam();
        }
        /// <summary>
        /// Writes keys in a fixed order: Width and Height, then ParamIsReady, then the lists and
        /// modes when the parameter handle exists, and finally the model.
        /// </summary>
        public override unsafe void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            int w, h;
            w = 0;
            h = 0;
            if (info != null)
            {
                // The size is written before the handle check, so Width and Height are present
                // whenever info is non-null. They stay 0 only if GetImageSize leaves them unset.
                GetImageSize(out w, out h);
                info.AddValue("Width", w);
                info.AddValue("Height", h);
                // ParamIsReady tells a reader whether the list and mode keys follow. When it is 0,
                // none of them are written.
                if(mCalibratorParam!= null)
                {
                    info.AddValue("ParamIsReady", 1);
                    SerializeRobotPos(info, context);
                    SerializeImagePos(info, context);
                    SerializeImageAnglePos(info, context);
                    SerializeRobotRotateAngle(info, context);
                    info.AddValue("MotionAngle", GetRefMotionAngle());
                    // The enum values are stored as uint, so a reader must cast them back to the
                    // enum types.
                    info.AddValue("CamMountType", (uint)GetCamMountType());
                    info.AddValue("LearningMode", (uint)GetLearningMode());
                    info.AddValue("EstimationMethod", (uint)GetEstimationMethod());
                }
               else
                {
                    info.AddValue("ParamIsReady", 0);
                }
                // Runs in both branches, so model data is written whether or not the parameter
                // handle exists.
                SerializeCoorCalibrationModel(info, context);
            }
        }
        public unsafe bool SetNumPlace(int num)
        {
            // Any native return code other than 1 becomes false. The other Set and Add methods
            // follow the same rule.
            return Module1.dmvtCoorCaliNumPlaceSet(mCalibratorParam, num) == 1;
        }
        public unsafe bool SetImageSize(int w, int h)
        {
            return Module1.dmvtCoorCaliImageSizeSet(mCalibratorParam, w, h) == 1;
        }
        public unsafe bool DeleteRobotPosition(int idx)
        {
            var count = GetRobotPositionNum();
            // The bounds check happens before the native call. With 4 positions, idx 0 to 3 are
            // passed on, while -1 or 4 return false without a native call. The count > 0 test is
            // already implied by the first two tests.
            if (idx >= 0 && idx < count && count > 0)
            {
                if (Module1.dmvtCoorCaliRobotPosDelete(mCalibratorParam, idx) == 1)
                {
                    return true;
                }
            }
            return false;
        }
        public unsafe bool DeleteImagePosition(int idx)
        {
            var count = GetImagePositionNum();
            if (idx >= 0 && idx < count && count > 0)
            {
                if (Module1.dmvtCoorCaliImagePosDelete(mCalibratorParam, idx) == 1)
                {
                    return true;
                }
            }
            return false;
        }
        public unsafe bool SetRefMotionAngle(float angle)
        {
            return Module1.dmvtCoorCaliRefMotionAngleSet(mCalibratorParam, angle) == 1;
        }
        public unsafe bool DeleteRobotRotateAngle(int idx)
        {
            var count = GetRobotRotateAngleNum();
            if (idx >= 0 && idx < count && count > 0)
            {
                if (Module1.dmvtCoorCaliRobotRotateAngleDelete(mCalibratorParam, idx) == 1)
                {
                    return true;
                }
            }
            return false;
        }
        public unsafe bool AddRobotRotateAngle(float angle)
        {
            return Module1.dmvtCoorCaliRobotRotateAngleAdd(mCalibratorParam, angle) == 1;
        }
        public unsafe bool DeleteImageAnglePosition(int idx)
        {
            var count = GetImageAnglePositionNum();
            if (idx >= 0 && idx < count && count > 0)
            {
                if (Module1.dmvtCoorCaliImageAnglePosDelete(mCalibratorParam, idx) == 1)
                {
                    return true;
                }
            }
            return false;
        }
        public unsafe bool AddRobotPosition(float x, float y)
        {
            return Module1.dmvtCoorCaliRobotPosAdd(mCalibratorParam, x, y) == 1;
        }
        public unsafe bool AddImagePosition(float x, float y)
        {
            return Module1.dmvtCoorCaliImagePosAdd(mCalibratorParam, x, y) == 1;
        }
        /// <summary>
        /// Returns the raw pointer while this object keeps ownership. The pointer becomes invalid
        /// once Dispose frees the model.
        /// </summary>
        public unsafe void* GetCoorCalibrationModelHandle()
        {
            return mCalibratorModel;
        }
        public unsafe bool AddImageAnglePosition(float x, float y)
        {
            return Module1.dmvtCoorCaliImageAnglePosAdd(mCalibratorParam, x, y) == 1;
        }
        #region INotifyPropertyChanged Members
        public virtual event PropertyChangedEventHandler PropertyChanged;
        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Takes a snapshot of the delegate so that an unsubscribe between the null test and
            // the call cannot leave a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler.Invoke(sender, e);
        }
               
        #endregion
        #endregion

        #region Methods
        public unsafe bool SetLearningMode(DMVT_ALGO_CC_LEARNING_MODE type)
        {
            // The managed enum is cast to the native enum by its underlying value, so both enums
            // must keep matching numeric members. The same holds for the two setters below.
            return Module1.dmvtCoorCaliLearningModeSet(mCalibratorParam, (en_DMVT_CC_LEARNING_MODE)type) == 1;
        }
        public unsafe bool SetCamMountType(DMVT_ALGO_CC_CAMERA_MOUNT_TYPE type)
        {
            return Module1.dmvtCoorCaliCamMountTypeSet(mCalibratorParam, (en_DMVT_CC_CAMERA_MOUNT_TYPE)type) == 1;
        }
        public unsafe bool SetEstimationMethod(DMVT_ALGO_CC_RC_ESTIMATION_METHOD type)
        {
            return Module1.dmvtCoorCaliEstimationMethodSet(mCalibratorParam, (en_DMVT_CC_RC_ESTIMATION_METHOD)type) == 1;
        }
        #endregion
        #region IDisposable 成員

        /// <summary>
        /// Frees the parameter block first, then the model. Each release clears its own field.
        /// </summary>
        private void ReleaseResources()
        {
            ReleaseCalibratorParam();
            ReleaseCalibratorModel();
        }
        #region INotifyPropertyChanged Members
        protected virtual void OnPropertyChanged(string propertyName)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        /// <summary>
        /// Handles are freed only when disposing is true. A call with false releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Disposal already freed the native handles, so finalization for this object is
            // suppressed.
            System.GC.SuppressFinalize(this);
        }
        #endregion
        #endregion
        #endregion
#pragma warning restore
    }
}
