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

		private float PosX
		{
			get
			{
				float result = 0f;
				float num = 0f;
				this.GetXY(ref result, ref num);
				return result;
			}
			set
			{
				float x = 0f;
				float num = 0f;
				this.GetXY(ref num, ref x);
				if (this.SetXY(value, x))
				{
					base.OnPropertyChanged("PosX");
				}
			}
		}

		private float PosY
		{
			get
			{
				float x = 0f;
				float num = 0f;
				this.GetXY(ref num, ref x);
				return x;
			}
			set
			{
				float result = 0f;
				float num = 0f;
				this.GetXY(ref result, ref num);
				if (this.SetXY(result, value))
				{
					base.OnPropertyChanged("PosY");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetFilterCnt(int cnt)
		{
			return Module1.dmvtSubtractionParamSetOpeningCnt(this.mParam, cnt) == 1u;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetXY(float x, float y)
		{
			return Module1.dmvtSubtractionParamSetXY(this.mParam, x, y) == 1u;
		}

		private float OffsetX
		{
			get
			{
				float result = 0f;
				float x = 0f;
				float num = 0f;
				this.GetOffset(ref result, ref num, ref x);
				return result;
			}
			set
			{
				float y = 0f;
				float num = 0f;
				float x = 0f;
				this.GetOffset(ref y, ref num, ref x);
				if (this.SetOffset(value, num, x))
				{
					base.OnPropertyChanged("OffsetX");
				}
			}
		}

		private float OffsetY
		{
			get
			{
				float y = 0f;
				float x = 0f;
				float num = 0f;
				this.GetOffset(ref y, ref x, ref num);
				return x;
			}
			set
			{
				float num = 0f;
				float y = 0f;
				float x = 0f;
				this.GetOffset(ref num, ref y, ref x);
				if (this.SetOffset(num, value, x))
				{
					base.OnPropertyChanged("OffsetY");
				}
			}
		}

		private float OffsetTheta
		{
			get
			{
				float result = 0f;
				float num = 0f;
				float x = 0f;
				this.GetOffset(ref result, ref num, ref x);
				return x;
			}
			set
			{
				float y = 0f;
				float x = 0f;
				float result = 0f;
				this.GetOffset(ref y, ref x, ref result);
				if (this.SetOffset(y, x, value))
				{
					base.OnPropertyChanged("OffsetTheta");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetOffset(float x, float y, float theta)
		{
			return Module1.dmvtSubtractionParamSetOffset(this.mParam, x, y, theta) == 1u;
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
			return Module1.dmvtSubtractionParamSetMethod(this.mParam, (en_DMVT_SUBTRACTION_METHOD)method) == 1u;
		}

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

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute(CDmvtImage img)
		{
			return this.Execute(img, this.mRegisterImage);
		}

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
				this.mOutputImageMask.Fill(255);
				this.SetBBox(0, 0, (short)src2.Width, (short)src2.Height);
				if (Module1.dmvtRunSubtraction(src1.GetHandle(), src2.GetHandle(), this.mOutputImageMask.GetHandle(), this.mBbox, this.mParam, this.mOutputImage.GetHandle()) == 1u)
				{
					return true;
				}
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool ParamSerializing(byte[] output)
		{
			IntPtr intPtr = IntPtr.Zero;
			int paramSerializingLen = this.GetParamSerializingLen();
			bool result = false;
			if (output != null && paramSerializingLen > 0)
			{
				intPtr = Module1.AllocateBuffer((uint)paramSerializingLen);
				if (intPtr != IntPtr.Zero)
				{
					sbyte* ptr2;
					if ((ptr2 = (sbyte*)intPtr.ToPointer()) != null && Module1.dmvtSubtractionParamSerializing(this.mParam, ptr2) == 1u)
					{
						result = true;
						IntPtr source = new IntPtr((void*)ptr2);
						Marshal.Copy(source, output, 0, paramSerializingLen);
					}
				}
			}
			if (intPtr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(intPtr);
			}
			return result;
		}

		private void SerializeRegisterImage(SerializationInfo info, StreamingContext context)
		{
			int num = 0;
			int value = 0;
			byte[] value2 = null;
			if (info != null)
			{
				if (this.mRegisterImage != null && this.mRegisterImage.Pitch > 0)
				{
					num = this.mRegisterImage.Width;
					value = this.mRegisterImage.Height;
					value2 = this.ObjectToByteArray(this.mRegisterImage);
					if (value2 == null)
					{
						num = 0;
						value = 0;
					}
				}
				info.AddValue("ImageWidth", num);
				info.AddValue("ImageHeight", value);
				if (num > 0 && value > 0)
				{
					info.AddValue("Image", value2, value2.GetType());
				}
			}
		}

		private void DeSerializeRegisterImage(SerializationInfo info, StreamingContext context)
		{
			int num = 0;
			int num2 = 0;
			byte[] array = new byte[0];
			byte[] data = null;
			List<string> list = base.CloneSerializeInfo(info);
			if (array != null && list != null)
			{
				if (list.IndexOf("ImageWidth") > -1)
				{
					int num3 = 0;
					num = (int)info.GetValue("ImageWidth", num3.GetType());
				}
				if (list.IndexOf("ImageHeight") > -1)
				{
					int num3 = 0;
					num2 = (int)info.GetValue("ImageHeight", num3.GetType());
				}
				if (num > 0 && num2 > 0)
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
			bool flag = false;
			try
			{
				this.Initialize();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		protected CDmvtSubtraction(SerializationInfo info, StreamingContext context)
		{
			bool flag = false;
			try
			{
				byte[] array = new byte[0];
				List<string> list = base.CloneSerializeInfo(info);
				this.Initialize();
				if (array != null)
				{
					if (list == null)
					{
						flag = true;
						return;
					}
					this.DeSerializeRegisterImage(info, context);
					int num = 0;
					int num2 = (int)info.GetValue("ParameterLen", num.GetType());
					if (num2 > 0)
					{
						byte[] array2 = info.GetValue("Parameters", array.GetType()) as byte[];
						if (array2 != null)
						{
							this.ParamDeSerializing(num2, array2);
						}
					}
				}
				if (list == null)
				{
					flag = true;
				}
				else
				{
					IDisposable disposable = list as IDisposable;
					if (disposable == null)
					{
						flag = true;
					}
					else
					{
						disposable.Dispose();
						flag = true;
					}
				}
			}
			finally
			{
				if (!flag)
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

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				this.SerializeRegisterImage(info, context);
				int paramSerializingLen = this.GetParamSerializingLen();
				if (paramSerializingLen > 0)
				{
					info.AddValue("ParameterLen", paramSerializingLen);
					byte[] array = new byte[paramSerializingLen];
					if (array != null)
					{
						if (!this.ParamSerializing(array))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameters", array, array.GetType());
					}
				}
				else
				{
					info.AddValue("ParameterLen", 0);
				}
			}
		}

		public CDmvtImage RegisterImage
		{
			get
			{
				CDmvtImage cDmvtImage = this.mRegisterImage;
				if (cDmvtImage != null)
				{
					return cDmvtImage.Clone();
				}
				return null;
			}
			set
			{
				CDmvtImage cDmvtImage = this.mRegisterImage;
				if (cDmvtImage != null)
				{
					cDmvtImage.Dispose();
				}
				this.mRegisterImage = null;
				if (value != null)
				{
					this.mRegisterImage = value.Clone();
					base.OnPropertyChanged("RegisterImage");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CloneOutput(CDmvtImage img)
		{
			if (img != null)
			{
				CDmvtImage cDmvtImage = this.mOutputImage;
				if (cDmvtImage != null)
				{
					return img.CopyFrom(cDmvtImage.GetHandle());
				}
			}
			return false;
		}

		public CDmvtImage CloneOutput()
		{
			return this.mOutputImage?.Clone();
		}

		private unsafe void ReleaseResources()
		{
			void* bbox = this.mBbox;
			if (bbox != null)
			{
				Module1.dmvtBBoxFree(bbox);
				this.mBbox = null;
			}
			void* param = this.mParam;
			if (param != null)
			{
				Module1.dmvtSubtractionParamFree(param);
				this.mParam = null;
			}
			CDmvtImage outputImage = this.mOutputImage;
			if (outputImage != null)
			{
				outputImage.Dispose();
				this.mOutputImage = null;
			}
			CDmvtImage registerImage = this.mRegisterImage;
			if (registerImage != null)
			{
				registerImage.Dispose();
				this.mRegisterImage = null;
			}
			CDmvtImage outputImageMask = this.mOutputImageMask;
			if (outputImageMask != null)
			{
				outputImageMask.Dispose();
				this.mOutputImageMask = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (!A_0)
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
