/*
 * Wraps a native intensity adjustment filter whose slope and pixel offset live in a native
 * parameter block at mParam. The property setters write through to that block and raise a change
 * notification only when the native setter reports success. Execute passes the block, together
 * with the image and the locate source, to FilterProcess. The block is serialized as a length plus
 * a byte array, restored by the deserializing constructor and freed by Dispose(true).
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
	public partial class CDmvtIntensityAdjustment : CDmvtFilterRoi
	{
		/// <summary>
		/// Native parameter block owned by this instance; it is not serialized directly and travels
		/// through GetObjectData instead.
		/// </summary>
		[NonSerialized]
		unsafe void* mParam;

		/// <summary>
		/// Native setters report success with 1, and any other value counts as failure.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool SetSlope(float slope)
		{
			return (Module1.dmvtIntensityAdjustmentParamSetSlope(mParam, slope) == 1);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe bool SetPixelOffset(short offset)
		{
			return (Module1.dmvtIntensityAdjustmentParamSetPixelOffset(mParam, offset) == 1);
		}

		/// <summary>
		/// Output needs at least GetParamSerializingLen bytes and is written only when the native
		/// serializer returns 1; the temporary unmanaged buffer is freed afterwards.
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
						(Module1.dmvtIntensityAdjustmentParamSerializing(mParam, buf) == 1))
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



		public CDmvtIntensityAdjustment() : base()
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
		/// The parameter block is restored only when ParameterLen is positive and Parameters
		/// exists, and base-class data is restored after it.
		/// </summary>
		protected CDmvtIntensityAdjustment(SerializationInfo info,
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
		/// When the native setter rejects a value, no PixelOffset change notification is raised.
		/// </summary>
		public short PixelOffset
		{
			get
			{
				return GetPixelOffset();
			}
			set
			{
				if (SetPixelOffset(value))
				{
					OnPropertyChanged("PixelOffset");
				}
			}
		}

		public float Slope
		{
			get
			{
				return GetSlope();
			}
			set
			{
				if (SetSlope(value)) { OnPropertyChanged("Slope"); }
			}
		}



		/// <summary>
		/// Writes ParameterLen 0 and no Parameters entry when the native block reports no
		/// serialized length.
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
		/// mParam is nulled even when it was already null, so a repeated call does nothing further.
		/// </summary>
		unsafe void FreeNativeResources()
		{
			void* mem;
			mem = mParam;
			if (mem != null)
			{
				Module1.dmvtIntensityAdjustmentParamFree(mem);
			}
			mParam = null;
		}

		/// <summary>
		/// The base Dispose runs in finally, so it still runs if freeing the native block throws.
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
