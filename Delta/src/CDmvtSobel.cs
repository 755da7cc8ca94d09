using System;
using System.Collections.Generic;



using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
	[Serializable]
	public partial class CDmvtSobel : CDmvtFilterRoi
	{
		[NonSerialized]
		unsafe private void*  mParam;

		
		unsafe private bool SetScanDir(DMVT_SOBEL_SCAN_DIR dir)
		{
			return (Module1.dmvtSobelParamSetScanDir(mParam, (en_DMVT_FILTER_SCAN_DIR)dir) == 1 ? true : false);
		}

		
		unsafe private bool SetMaskSize(DMVT_SOBEL_MASK_SIZE type)
		{
			return (Module1.dmvtSobelParamSetMaskType(mParam, (en_DMVT_FILTER_MASK_TYPE)type) == 1 ? true : false);
		}

		unsafe private bool ParamSerializing(Byte[] output)
		{
			sbyte* pDest;
			System.IntPtr buf;
			int size = GetParamSerializingLen();

			IntPtr pDataString;
			bool ret = false;
			buf = System.IntPtr.Zero;

			if ((output != null) && (size > 0))
			{ 
				pDataString = (IntPtr)Module1.wi((uint)size);
				buf = (System.IntPtr)pDataString;
							
				if (pDataString != System.IntPtr.Zero)
				{ 
					pDest = (sbyte*)buf.ToPointer();

					if (pDest != null)
					{											
						if (Module1.dmvtSobelParamSerializing(mParam, pDest) == 1)
						{ 
							ret = true;
							System.IntPtr Source = new IntPtr(pDest);
								Marshal.Copy(Source, output, 0, size);
						}
					}
				}
			}

			if (buf != System.IntPtr.Zero)
			{ 
				Marshal.FreeHGlobal(buf);
			}

			return ret;
		}

		// CONSTRUCTORS / DESTRUCTORS
		public CDmvtSobel()
		{
			bool bThrow = false;

			try
			{ 
				this.Initialize();
				bThrow = true;
			}
			finally
			{
				if (!bThrow)
				{ 
					base.Dispose(true);
				}
			}
		}

		// DESERIALIZE A CDmvtSobel FROM .NET
		protected CDmvtSobel(SerializationInfo info, StreamingContext context)
		{
			bool bThrow = false;

			try
			{ 
				List<string>  SerializeMemberList;
				Byte[] result;
				System.IDisposable obj;
				int paraMeterSize;
				Byte[] d = new Byte[0];
				result = null;

				SerializeMemberList = CloneSerializeInfo(info);

				this.Initialize();

				if (d != null)
				{
					if (SerializeMemberList != null)
					{
						if (SerializeMemberList.IndexOf("ParameterLen") > -1)
						{
							paraMeterSize = (int)info.GetValue("ParameterLen", 0.GetType());

							if (paraMeterSize > 0)
							{
								if (SerializeMemberList.IndexOf("Parameters") > -1)
								{
									result = info.GetValue("Parameters", d.GetType()) as Byte[];
								}

								if (result != null)
								{
									ParamDeSerializing(paraMeterSize, result);
								}
							}
						}

						DeSerializeAlgoBaseData(info, context);
					}
				}

				if (SerializeMemberList != null)
				{ 
					obj = SerializeMemberList as System.IDisposable;

					if (obj != null)
					{ 
						obj.Dispose();
					}
				}

				bThrow = true;
			}
			finally
			{ 
				if (!bThrow)
				{ 
					Dispose(true);
				}
			}
		}

		public DMVT_SOBEL_SCAN_DIR ScanDir
		{
			get { return (Delta.DMVT_SOBEL_SCAN_DIR)GetScanDir(); }
			set
			{
				if (SetScanDir(value) == true)
				{
					OnPropertyChanged("ScanDir");
				}
			}
		}

		public DMVT_SOBEL_MASK_SIZE MaskSize
		{
			get { return (Delta.DMVT_SOBEL_MASK_SIZE)GetMaskSize(); }
			set
			{
				if (SetMaskSize(value) == true)
				{
					OnPropertyChanged("MaskSize");
				}
			}
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{ 
				int len;
				Byte[] output;

				len = GetParamSerializingLen();

				if (len > 0)
				{ 
					info.AddValue("ParameterLen", len);
					output = new Byte[len];

					if (output != null)
					{ 
						if (!ParamSerializing(output))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameters", output, output.GetType());
					}
				}
				else
				{
					info.AddValue("ParameterLen", 0);
				}

				SerializeAlgoBaseData(info, context);
			}
		}

		
		unsafe
		public bool Execute(CDmvtImage img)
		{
			return FilterProcess(img, GetLocateSource(), mParam);
		}

		unsafe private void FinalRelease()
		{
			void* data;
			data = mParam;

			if (data != null)
			{ 
				Module1.dmvtSobelParamFree(data);
			}

			mParam = null;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				try
				{
					FinalRelease();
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
	};
}
