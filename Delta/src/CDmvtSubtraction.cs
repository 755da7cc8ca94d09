/*
 * Wraps a native image-subtraction filter that compares an input image against a stored registered
 * image. The method, opening count, position and offset live in a native parameter block. The
 * position and offset setters read the current values, change one component and write them all
 * back, and every setter notifies only on success. Execute(img) pairs the input with the
 * registered image, resizes the cached output and mask images to match, fills the mask with 255
 * and calls the native subtraction over the whole image. Serialization stores the registered image
 * through BinaryFormatter and the parameter blob with its length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Delta
{
	[Serializable]
	public partial class CDmvtSubtraction : CDmvtFilterBase
	{
		[NonSerialized]
		private unsafe void* mBbox;

		[NonSerialized]
		private CDmvtImage mOutputImage;

		[NonSerialized]
		private CDmvtImage mRegisterImage;

		[NonSerialized]
		private CDmvtImage mOutputImageMask;

		[NonSerialized]
		private unsafe void* mParam;

		/// <summary>
		/// Read-modify-write of the native XY pair: the current Y is fetched so that only X
		/// changes.
		/// </summary>
		private float PosX
		{
			get
			{
				float x = 0f;
				float y = 0f;
				this.GetXY(ref x, ref y);
				return x;
			}
			set
			{
				float y = 0f;
				float x = 0f;
				this.GetXY(ref x, ref y);
				if (this.SetXY(value, y))
				{
					base.OnPropertyChanged("PosX");
				}
			}
		}

		private float PosY
		{
			get
			{
				float y = 0f;
				float x = 0f;
				this.GetXY(ref x, ref y);
				return y;
			}
			set
			{
				float x = 0f;
				float y = 0f;
				this.GetXY(ref x, ref y);
				if (this.SetXY(x, value))
				{
					base.OnPropertyChanged("PosY");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetFilterCnt(int cnt)
		{
			return Module1.dmvtSubtractionParamSetOpeningCnt(this.mParam, cnt) == 1;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetXY(float x, float y)
		{
			return Module1.dmvtSubtractionParamSetXY(this.mParam, x, y) == 1;
		}

		/// <summary>
		/// Fetches the current offset triple so that setting X keeps Y and theta unchanged.
		/// </summary>
		private float OffsetX
		{
			get
			{
				float x = 0f;
				float theta = 0f;
				float y = 0f;
				this.GetOffset(ref x, ref y, ref theta);
				return x;
			}
			set
			{
				float x = 0f;
				float y = 0f;
				float theta = 0f;
				this.GetOffset(ref x, ref y, ref theta);
				if (this.SetOffset(value, y, theta))
				{
					base.OnPropertyChanged("OffsetX");
				}
			}
		}

		private float OffsetY
		{
			get
			{
				float x = 0f;
				float y = 0f;
				float theta = 0f;
				this.GetOffset(ref x, ref y, ref theta);
				return y;
			}
			set
			{
				float x = 0f;
				float y = 0f;
				float theta = 0f;
				this.GetOffset(ref x, ref y, ref theta);
				if (this.SetOffset(x, value, theta))
				{
					base.OnPropertyChanged("OffsetY");
				}
			}
		}

		private float OffsetTheta
		{
			get
			{
				float x = 0f;
				float y = 0f;
				float theta = 0f;
				this.GetOffset(ref x, ref y, ref theta);
				return theta;
			}
			set
			{
				float x = 0f;
				float y = 0f;
				float theta = 0f;
				this.GetOffset(ref x, ref y, ref theta);
				if (this.SetOffset(x, y, value))
				{
					base.OnPropertyChanged("OffsetTheta");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetOffset(float x, float y, float theta)
		{
			return Module1.dmvtSubtractionParamSetOffset(this.mParam, x, y, theta) == 1;
		}

		public CDMVT_SUBTRACTION_METHOD Method
		{
			get
			{
				return (CDMVT_SUBTRACTION_METHOD)this.GetMethod();
			}
			set
			{
				if (this.SetMethod(value))
				{
					base.OnPropertyChanged("Method");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetMethod(CDMVT_SUBTRACTION_METHOD method)
		{
			return Module1.dmvtSubtractionParamSetMethod(this.mParam, (en_DMVT_SUBTRACTION_METHOD)method) == 1;
		}

		/// <summary>
		/// Serializes the object with BinaryFormatter into a byte array. Returns null for null
		/// input, and BinaryFormatter throws if the object is not serializable.
		/// </summary>
		private byte[] ObjectToByteArray(object _Object)
		{
			if (_Object != null)
			{
				MemoryStream memoryStream = new MemoryStream();
				new BinaryFormatter().Serialize(memoryStream, _Object);
				return memoryStream.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Subtracts against the registered image; with none registered, the private overload
		/// returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute(CDmvtImage img)
		{
			return this.Execute(img, this.mRegisterImage);
		}

		/// <summary>
		/// Both sources must share pitch and height. The cached output and mask are regenerated
		/// only when their pitch or height differs from src2, so repeated runs at one size reuse
		/// them. The box always covers the whole of src2, narrowed to short. Returns true only when
		/// the native call reports 1.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool Execute(CDmvtImage src1, CDmvtImage src2)
		{
			if (src1 != null && src2 != null && this.mOutputImage != null && this.mOutputImageMask != null)
			{
				if (src1.Pitch != src2.Pitch || src1.Height != src2.Height)
				{
					return false;
				}
				if (src2.Pitch != this.mOutputImage.Pitch || src2.Height != this.mOutputImage.Height)
				{
					this.mOutputImage.GenerateImage(src2.Width, src2.Height, CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_GRAY);
				}
				if (src2.Pitch != this.mOutputImageMask.Pitch || src2.Height != this.mOutputImageMask.Height)
				{
					this.mOutputImageMask.GenerateImage(src2.Width, src2.Height, CDmvtPixel.PIXEL_FORMAT.PIXEL_FORMAT_GRAY);
				}
				// The mask is reused across calls, so it is refilled with 255 each time to include
				// every pixel.
				this.mOutputImageMask.Fill(255);
				this.SetBBox(0, 0, (short)src2.Width, (short)src2.Height);
				if (Module1.dmvtRunSubtraction(src1.GetHandle(), src2.GetHandle(), this.mOutputImageMask.GetHandle(), this.mBbox, this.mParam, this.mOutputImage.GetHandle()) == 1)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same buffer handling as in the matcher: a temporary unmanaged buffer of
		/// GetParamSerializingLen bytes is filled natively, copied into output and freed. Returns
		/// false on a null output, zero length or native failure.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool ParamSerializing(byte[] output)
		{
			IntPtr buffer = IntPtr.Zero;
			int paramSerializingLen = this.GetParamSerializingLen();
			bool result = false;
			if (output != null && paramSerializingLen > 0)
			{
				buffer = Module1.AllocateBuffer((uint)paramSerializingLen);
				if (buffer != IntPtr.Zero)
				{
					sbyte* bufferAddr;
					if ((bufferAddr = (sbyte*)buffer.ToPointer()) != null && Module1.dmvtSubtractionParamSerializing(this.mParam, bufferAddr) == 1)
					{
						result = true;
						IntPtr source = new IntPtr(bufferAddr);
						Marshal.Copy(source, output, 0, paramSerializingLen);
					}
				}
			}
			if (buffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(buffer);
			}
			return result;
		}

		/// <summary>
		/// ImageWidth and ImageHeight are always written, and Image only when both are positive. If
		/// there is no registered image, its pitch is 0, or serialization yields null, both sizes
		/// are written as 0 so the reader skips the image.
		/// </summary>
		private void SerializeRegisterImage(SerializationInfo info, StreamingContext context)
		{
			int width = 0;
			int height = 0;
			byte[] data = null;
			if (info != null)
			{
				if (this.mRegisterImage != null && this.mRegisterImage.Pitch > 0)
				{
					width = this.mRegisterImage.Width;
					height = this.mRegisterImage.Height;
					data = this.ObjectToByteArray(this.mRegisterImage);
					if (data == null)
					{
						width = 0;
						height = 0;
					}
				}
				info.AddValue("ImageWidth", width);
				info.AddValue("ImageHeight", height);
				if (width > 0 && height > 0)
				{
					info.AddValue("Image", data, data.GetType());
				}
			}
		}

		/// <summary>
		/// Each entry is read only if its name is in the list from CloneSerializeInfo, so missing
		/// entries leave mRegisterImage unchanged instead of throwing. The image is rebuilt with
		/// BinaryFormatter only when both stored sizes are positive.
		/// </summary>
		private void DeSerializeRegisterImage(SerializationInfo info, StreamingContext context)
		{
			int width = 0;
			int height = 0;
			// Used only for its type, byte[], in the GetValue calls.
			byte[] array = new byte[0];
			byte[] data = null;
			List<string> list = base.CloneSerializeInfo(info);
			if (array != null && list != null)
			{
				if (list.IndexOf("ImageWidth") > -1)
				{
					width = (int)info.GetValue("ImageWidth", typeof(int));
				}
				if (list.IndexOf("ImageHeight") > -1)
				{
					height = (int)info.GetValue("ImageHeight", typeof(int));
				}
				if (width > 0 && height > 0)
				{
					if (list.IndexOf("Image") > -1)
					{
						data = (info.GetValue("Image", array.GetType()) as byte[]);
					}
					if (data != null)
					{
						MemoryStream serializationStream = new MemoryStream(data);
						BinaryFormatter binaryFormatter = new BinaryFormatter();
						serializationStream.Position = 0L;
						this.mRegisterImage = (CDmvtImage)binaryFormatter.Deserialize(serializationStream);
					}
				}
			}
			if (list is IDisposable)
			{
				((IDisposable)list).Dispose();
			}
		}

		public CDmvtSubtraction()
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
		/// Initialize runs first so the native parameter block exists before ParamDeSerializing
		/// writes into it. ParameterLen is read without checking the name list, so if it is absent
		/// GetValue throws and the finally disposes this object.
		/// </summary>
		protected CDmvtSubtraction(SerializationInfo info, StreamingContext context)
		{
			bool success = false;
			try
			{
				byte[] array = new byte[0];
				List<string> list = base.CloneSerializeInfo(info);
				this.Initialize();
				if (array != null)
				{
					// When CloneSerializeInfo returns null, nothing is restored and the object
					// keeps its initialized state.
					if (list == null)
					{
						success = true;
						return;
					}
					this.DeSerializeRegisterImage(info, context);
					int paramLen = (int)info.GetValue("ParameterLen", typeof(int));
					if (paramLen > 0)
					{
						byte[] paramBytes = info.GetValue("Parameters", array.GetType()) as byte[];
						if (paramBytes != null)
						{
							this.ParamDeSerializing(paramLen, paramBytes);
						}
					}
				}
				if (list == null)
				{
					success = true;
				}
				else
				{
					IDisposable disposable = list as IDisposable;
					if (disposable == null)
					{
						success = true;
					}
					else
					{
						disposable.Dispose();
						success = true;
					}
				}
			}
			finally
			{
				if (!success)
				{
					Dispose(true);
				}
			}
		}

		public int OpeningCount
		{
			get
			{
				return this.GetFilterCnt();
			}
			set
			{
				if (this.SetFilterCnt(value))
				{
					base.OnPropertyChanged("OpeningCount");
				}
			}
		}

		/// <summary>
		/// Writes the registered-image entries, then ParameterLen and Parameters, the same names
		/// the deserializing constructor reads back.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				this.SerializeRegisterImage(info, context);
				int paramSerializingLen = this.GetParamSerializingLen();
				if (paramSerializingLen > 0)
				{
					info.AddValue("ParameterLen", paramSerializingLen);
					byte[] paramBytes = new byte[paramSerializingLen];
					if (paramBytes != null)
					{
						if (!this.ParamSerializing(paramBytes))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameters", paramBytes, paramBytes.GetType());
					}
				}
				else
				{
					info.AddValue("ParameterLen", 0);
				}
			}
		}

		/// <summary>
		/// The getter returns a clone, so callers cannot change the stored image. The setter
		/// disposes the old image and stores a clone of value; setting null clears it without a
		/// notification.
		/// </summary>
		public CDmvtImage RegisterImage
		{
			get
			{
				if (this.mRegisterImage != null)
				{
					return this.mRegisterImage.Clone();
				}
				return null;
			}
			set
			{
				if (this.mRegisterImage != null)
				{
					this.mRegisterImage.Dispose();
				}
				this.mRegisterImage = null;
				if (value != null)
				{
					this.mRegisterImage = value.Clone();
					base.OnPropertyChanged("RegisterImage");
				}
			}
		}

		/// <summary>
		/// Copies the last output into img. Returns false when img is null or no output image
		/// exists.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CloneOutput(CDmvtImage img)
		{
			if (img != null)
			{
				if (this.mOutputImage != null)
				{
					return img.CopyFrom(this.mOutputImage.GetHandle());
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a new clone owned by the caller, or null when there is no output image.
		/// </summary>
		public CDmvtImage CloneOutput()
		{
			return this.mOutputImage?.Clone();
		}

		/// <summary>
		/// Frees the native box and parameter block and disposes the three cached images, setting
		/// each field to null so repeated calls do nothing.
		/// </summary>
		private unsafe void ReleaseResources()
		{
			if (this.mBbox != null)
			{
				Module1.dmvtBBoxFree(this.mBbox);
				this.mBbox = null;
			}
			if (this.mParam != null)
			{
				Module1.dmvtSubtractionParamFree(this.mParam);
				this.mParam = null;
			}
			if (this.mOutputImage != null)
			{
				this.mOutputImage.Dispose();
				this.mOutputImage = null;
			}
			if (this.mRegisterImage != null)
			{
				this.mRegisterImage.Dispose();
				this.mRegisterImage = null;
			}
			if (this.mOutputImageMask != null)
			{
				this.mOutputImageMask.Dispose();
				this.mOutputImageMask = null;
			}
		}

		/// <summary>
		/// Managed and native resources are released only when disposing is true, and the finally
		/// still runs the base disposal if releasing throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (!disposing)
			{
				base.Dispose(false);
				return;
			}
			try
			{
				this.ReleaseResources();
			}
			finally
			{
				base.Dispose(true);
			}
		}
	}
}
