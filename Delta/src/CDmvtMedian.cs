/*
 * Wraps a native median filter whose scan direction and mask size live in a native parameter block
 * at mParam. ScanDir and MaskSize write through native setters and raise change notifications only
 * on success. Execute passes the block, with the image and the locate source, to FilterProcess.
 * The block is serialized as ParameterLen plus Parameters bytes, read back by the deserializing
 * constructor and freed by Dispose(true).
 */
namespace Delta
{
	using System;
	using System.Data;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Runtime.ExceptionServices;
	using System.Security.Permissions;
	using System.Runtime.InteropServices;

	using Microsoft.VisualC.StlClr;


	[Serializable]
	public partial class CDmvtMedian : CDmvtFilterRoi
	{
		/// <summary>
		/// Native parameter block owned by this instance and excluded from default serialization.
		/// </summary>
		[NonSerialized]
		unsafe void* mParam;

		/// <summary>
		/// The public enums are cast straight to the native enums, so their numeric values must
		/// line up; the native call reports success as 1.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool SetScanDir(DMVT_MEDIAN_SCAN_DIR dir)
		{
			return (Module1.dmvtMedianParamSetScanDir(mParam, (en_DMVT_FILTER_SCAN_DIR)dir) == 1);
		}


		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool SetMaskSize(DMVT_MEDIAN_MASK_SIZE type)
		{
			return (Module1.dmvtMedianParamSetMaskType(mParam, (en_DMVT_FILTER_MASK_TYPE)type) == 1);
		}

		/// <summary>
		/// Output must hold at least GetParamSerializingLen bytes. It is written only when the
		/// native serializer returns 1, and the temporary unmanaged buffer is freed afterwards.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool ParamSerializing(byte[] output)
		{
			bool ret = false;
			IntPtr ptr = IntPtr.Zero;
			int buf_len = GetParamSerializingLen();

			if ((output != null) &&
				(buf_len > 0))
			{
				sbyte* buf;

				ptr = Marshal.AllocHGlobal(buf_len);
				if (ptr != IntPtr.Zero)
				{
					buf = (sbyte*)ptr.ToPointer();
					if ((buf != null) &&
						(Module1.dmvtMedianParamSerializing(mParam, buf) == 1))
					{
						ret = true;
						IntPtr ptr_tmp = new IntPtr(buf);
						Marshal.Copy(ptr_tmp, output, 0, buf_len);
					}
				}
			}
			if (ptr != IntPtr.Zero) { Marshal.FreeHGlobal(ptr); }
			return ret;
		}


		/// <summary>
		/// A throwing Initialize releases the base resources before the exception leaves.
		/// </summary>
		public CDmvtMedian() : base()
		{
			bool success = false;
			try
			{
				Initialize();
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
		/// A positive ParameterLen with a Parameters entry restores the native block before base
		/// data; if a key is absent, the values set by Initialize stay in place.
		/// </summary>
		protected CDmvtMedian(SerializationInfo info,
			StreamingContext context) : base()
		{
			bool success = false;
			try
			{
				List<string> entryset;
				byte[] ref_bytes = new byte[0];
				byte[] param_data = null;

				entryset = CloneSerializeInfo(info);

				Initialize();
				if (ref_bytes != null)
				{
					if (entryset == null)
					{
						success = true;
						return;
					}
					if (entryset.IndexOf("ParameterLen") > -1)
					{
						int len_value = 0;
						int param_len = (int)info.GetValue("ParameterLen", len_value.GetType());
						if (param_len > 0)
						{
							if (entryset.IndexOf("Parameters") > -1)
							{
								param_data = info.GetValue("Parameters", ref_bytes.GetType()) as byte[];
							}
							if (param_data != null)
							{
								ParamDeSerializing(param_len, param_data);
							}
						}
					}
					DeSerializeAlgoBaseData(info, context);
				}
				if (entryset == null)
				{
					success = true;
					return;
				}
				IDisposable entryset_handle = entryset as IDisposable;
				if (entryset_handle == null)
				{
					success = true;
					return;
				}
				entryset_handle.Dispose();
				success = true;
			}
			finally
			{
				if (!success)
				{
					Dispose(true);
				}
			}
		}


		/// <summary>
		/// The getter casts the stored direction to the public enum, and the setter notifies only
		/// when the native call returns 1.
		/// </summary>
		public DMVT_MEDIAN_SCAN_DIR ScanDir
		{
			get
			{
				return (DMVT_MEDIAN_SCAN_DIR)GetScanDir();
			}

			set
			{
				if (SetScanDir(value)) { OnPropertyChanged("ScanDir"); }
			}
		}

		public DMVT_MEDIAN_MASK_SIZE MaskSize
		{
			get
			{
				return (DMVT_MEDIAN_MASK_SIZE)GetMaskSize();
			}

			set
			{
				if (SetMaskSize(value)) { OnPropertyChanged("MaskSize"); }
			}
		}


		/// <summary>
		/// The key names and their meaning match what the deserializing constructor reads.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				byte[] param_data;
				int param_len = GetParamSerializingLen();
				if (param_len > 0)
				{
					info.AddValue("ParameterLen", param_len);
					param_data = new byte[param_len];
					if (param_data != null)
					{
						if (!ParamSerializing(param_data))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameters", param_data, param_data.GetType());
					}
				}
				else
				{
					info.AddValue("ParameterLen", 0);
				}
				SerializeAlgoBaseData(info, context);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Execute(CDmvtImage img)
		{
			return FilterProcess(img, GetLocateSource(), mParam);
		}

		/// <summary>
		/// Nulls mParam after freeing, so a repeated call does nothing further.
		/// </summary>
		unsafe void FreeNativeResources()
		{
			void* mem;
			mem = mParam;
			if (mem != null)
			{
				Module1.dmvtMedianParamFree(mem);
			}
			mParam = null;
		}

		/// <summary>
		/// The base Dispose runs in finally, even if the native free throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.FreeNativeResources();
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
