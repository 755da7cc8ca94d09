/*
 * Holds two settings for a region-filling filter: whether to fill the outer area, and the gray
 * value to write. They default to true and 128. Both go through serialization under the keys
 * FillOuter and NewGrayValue, along with the base algorithm data. Deserialization applies the
 * defaults first, then overrides only the keys that are present, so data missing a key still
 * loads. Both setters raise property-change notifications.
 */
namespace Delta {
    using System;
    using System.Runtime.Serialization;

    [Serializable]public partial class CDmvtRegionFilling : CDmvtFilterRoi
    {
        private bool mFillOuter;

        private byte mNewGrayValue;

        /// <summary>
        /// Shared by both constructors; it runs before any deserialized value so that absent keys
        /// keep these defaults.
        /// </summary>
        private void Initialize()
        {
            this.mFillOuter = true;
            this.mNewGrayValue = 128;
        }

        public CDmvtRegionFilling()
        {
            bool bIsSuccessful = false;

            try
            {
                this.Initialize();

                bIsSuccessful = true;
            }
            finally
            {
                if (!bIsSuccessful)
                {
                    base.Dispose(true);
                }
            }
        }

        protected CDmvtRegionFilling(SerializationInfo info, StreamingContext context)
        {
            bool bIsSuccessful = false;

            try
            {
                var serialize_info_list = CloneSerializeInfo(info);

                Initialize();

                // When no key list is available, the defaults are kept and the base algorithm data
                // is not read either, because this returns before DeSerializeAlgoBaseData.
                if (serialize_info_list == null)
                {
                    bIsSuccessful = true;
                    return;
                }

                if (serialize_info_list.IndexOf("FillOuter") > -1)
                {
                    // Assigned through the property, so OnPropertyChanged fires during
                    // deserialization too.
                    FillOuter = (System.Boolean)info.GetValue("FillOuter", this.mFillOuter.GetType());
                }

                if (serialize_info_list.IndexOf("NewGrayValue") > -1)
                    NewGrayValue = (System.Byte)info.GetValue("NewGrayValue", this.mNewGrayValue.GetType());

                DeSerializeAlgoBaseData(info, context);

                // The key list is disposed only if its type implements IDisposable; either way
                // construction counts as successful.
                var disposeObject = serialize_info_list as IDisposable;
                if (disposeObject == null)
                {
                    bIsSuccessful = true;
                    return;
                }

                disposeObject.Dispose();

                bIsSuccessful = true;
            }
            finally
            {
                if (!bIsSuccessful)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// A null info writes nothing, not even the base data.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                info.AddValue("FillOuter", FillOuter);
                info.AddValue("NewGrayValue", NewGrayValue);

                SerializeAlgoBaseData(info, context);
            }
        }

        public bool FillOuter
        {
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get
            {
                return this.mFillOuter;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                this.mFillOuter = value;
                OnPropertyChanged("FillOuter");
            }
        }

        /// <summary>
        /// Any byte value 0..255 is accepted, with no range check.
        /// </summary>
        public byte NewGrayValue { get => mNewGrayValue; set { mNewGrayValue = value; OnPropertyChanged("NewGrayValue"); } }

        private void RELEASE_OBJECTS()
        {
        }

        #region Standard IDisposable Pattern

        /// <summary>
        /// RELEASE_OBJECTS is empty, so an explicit Dispose only reaches base.Dispose(true).
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        override protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.RELEASE_OBJECTS();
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

        #endregion Standard IDisposable Pattern
    }
}
