/*
 * Holds shading-removal settings in plain managed fields on a region-of-interest filter, with no
 * native handle behind them. Property setters store the value and raise a change notification, and
 * only Gain alters its input by clamping it to 0..10. Serialization writes the four settings as
 * named entries plus the base data. The deserializing constructor calls Initialize first and then
 * overrides only the entries it finds, so a stream missing a key falls back to the default for
 * that setting.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Delta
{
    [Serializable]
    public partial class CDmvtShadingRemoval : CDmvtFilterRoi
    {
        private int mGain;
        private int mMode;
        private int mFlawType;
        private byte mNoise;

        /// <summary>
        /// Defaults are gain 1, mode and flaw type as enum value 0, and noise 0. The deserializing
        /// constructor relies on these for any key absent from the stream.
        /// </summary>
        private void Initialize()
        {
            this.mGain = 1;
            this.mMode = 0;
            this.mNoise = 0;
            this.mFlawType = 0;
        }

        public CDmvtShadingRemoval()
        {
            bool success = false;
            try
            {
                this.Initialize();
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Each key is read only if CloneSerializeInfo listed it. A null list returns before any
        /// key or the base data is read.
        /// </summary>
        protected CDmvtShadingRemoval(SerializationInfo info, StreamingContext context)
        {
            bool success = false;
            try
            {
                List<string> serializedItems = CloneSerializeInfo(info);
                Initialize();
                if (info != null)
                {
                    if (serializedItems == null)
                    {
                        success = true;
                        return;
                    }
                    if (serializedItems.IndexOf("Mode") > -1)
                    {
                        // Stored values go into the fields directly, bypassing the Gain setter's
                        // clamp, so a stored gain of 15 comes back as 15.
                        this.mMode = (int)info.GetValue("Mode", typeof(int));
                    }
                    if (serializedItems.IndexOf("Gain") > -1)
                    {
                        this.mGain = (int)info.GetValue("Gain", typeof(int));
                    }
                    if (serializedItems.IndexOf("FlawType") > -1)
                    {
                        this.mFlawType = (int)info.GetValue("FlawType", typeof(int));
                    }
                    if (serializedItems.IndexOf("Noise") > -1)
                    {
                        // GetObjectData writes Noise as a byte, so it is read back with
                        // typeof(byte) to match.
                        this.mNoise = (byte)info.GetValue("Noise", typeof(byte));
                    }
                    DeSerializeAlgoBaseData(info, context);
                }
                if (serializedItems == null)
                {
                    success = true;
                    return;
                }
                IDisposable disposable = serializedItems as IDisposable;
                if (disposable == null)
                {
                    success = true;
                    return;
                }
                disposable.Dispose();
                success = true;
            }
            finally
            {
                // Disposes the object only when the constructor body exited by an exception.
                if (!success)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// Writes every setting unconditionally, so all four keys are present in any stream this
        /// method produces.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info != null)
            {
                info.AddValue("Mode", this.mMode);
                info.AddValue("Gain", this.mGain);
                info.AddValue("Noise", this.mNoise);
                info.AddValue("FlawType", this.mFlawType);
                SerializeAlgoBaseData(info, context);
            }
        }

        public int Gain
        {
            get
            {
                return this.mGain;
            }
            set
            {
                // For example, 12 is stored as 10 and -3 as 0. The notification fires even when
                // the value was clamped or did not change.
                if (value < 0)
                {
                    this.mGain = 0;
                }
                else if (value > 10)
                {
                    this.mGain = 10;
                }
                else
                {
                    this.mGain = value;
                }
                base.OnPropertyChanged("Gain");
            }
        }

        public byte Noise
        {
            get
            {
                return this.mNoise;
            }
            set
            {
                this.mNoise = value;
                base.OnPropertyChanged("Noise");
            }
        }

        public CDMVT_FLAW_COLOR FlawType
        {
            get
            {
                // The stored int is cast with no range check, so any integer read from a stream is
                // returned as it is.
                return (CDMVT_FLAW_COLOR) this.mFlawType;
            }
            set
            {
                this.mFlawType = (int) value;
                base.OnPropertyChanged("FlawType");
            }
        }

        public CDMVT_CORRECT_MODE Mode
        {
            get
            {
                return (CDMVT_CORRECT_MODE) this.mMode;
            }
            set
            {
                this.mMode = (int) value;
                base.OnPropertyChanged("Mode");
            }
        }

        /// <summary>
        /// Has an empty body, so disposal in either branch comes down to the base Dispose.
        /// </summary>
        private void FreeParameter()
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    FreeParameter();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }
    }
}
