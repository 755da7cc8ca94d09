/*
 * Wraps a native skeleton-path filter. CDmvtSkeletonPath holds native parameter and output handles
 * and exposes DistanceThreshold and LinkThreshold as write-only setters on the parameter block.
 * The parameter block is persisted as bytes under ParameterLen and Parameters. The deserializing
 * constructor runs Initialize before it restores those bytes and the base-class data, and Dispose
 * frees both handles before the base cleanup.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;



namespace Delta
{
	[Serializable]
	public partial class CDmvtSkeletonPath : CDmvtFilterRoi
	{
		[NonSerialized]
		unsafe private void*  mParam; 

		[NonSerialized]
		unsafe private void*  mOutput;

		/// <summary>
		/// Copies the native parameter block into output, which must hold GetParamSerializingLen
		/// bytes. The Module1.wi buffer is released with FreeHGlobal whenever it was obtained.
		/// Returns false on null output, zero size or a native failure.
		/// </summary>
		unsafe private bool ParamSerializing(Byte[] output)
		{
			sbyte* pDest;
			System.IntPtr buf;
			int size = GetParamSerializingLen();

			bool ret = false;
			buf = System.IntPtr.Zero;

			if ((output != null) && (size > 0))
			{ 
				buf = Module1.wi((uint)size);

				if (buf != System.IntPtr.Zero)
				{ 
					pDest = (sbyte*)buf.ToPointer();

					if (pDest != null)
					{
						if (Module1.dmvtSkeletonPathParamSerializing(mParam, pDest) == 1)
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
		public CDmvtSkeletonPath()
		{
			// Becomes true only after Initialize returns; otherwise base.Dispose(true) runs as the
			// exception leaves the constructor.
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

		// DESERIALIZE A CDmvtSkeletonPath FROM .NET
		protected CDmvtSkeletonPath(SerializationInfo info, StreamingContext context)
		{
			bool bThrow = false;

			try
			{ 
				List<string>  SerializeMemberList;
				Byte[] result;
				System.IDisposable disposable;
				int parameterSize;
				Byte[] d = new Byte[0];
				result = null;

				// Names are collected first, so ParameterLen and Parameters are read only when
				// present. A missing or zero length leaves the parameters as Initialize set them.
				SerializeMemberList = CloneSerializeInfo(info);

				this.Initialize();

				if (d != null)
				{
					if (SerializeMemberList != null)
					{
						if (SerializeMemberList.IndexOf("ParameterLen") > -1)
						{
							parameterSize = (int)info.GetValue("ParameterLen", 0.GetType());

							if (parameterSize > 0)
							{
								if (SerializeMemberList.IndexOf("Parameters") > -1)
								{
									result = info.GetValue("Parameters", d.GetType()) as Byte[];
								}

								if (result != null)
								{ 
									ParamDeSerializing(parameterSize, result);
								}
							}
						}

						DeSerializeAlgoBaseData( info, context );
					}
				}

				if (SerializeMemberList != null)
				{ 
					disposable = SerializeMemberList as System.IDisposable;

					if (disposable != null)
					{ 
						disposable.Dispose();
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

		/// <summary>
		/// Writes ParameterLen as 0 when the block is empty, so the reader skips Parameters; a
		/// native serializing failure throws SerializationException.
		/// </summary>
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

		/// <summary>
		/// Write-only. PropertyChanged fires only when the native setter returns 1, and
		/// LinkThreshold below works the same way.
		/// </summary>
		unsafe public float DistanceThreshold
		{
			set
			{
				if (Module1.dmvtSkeletonPathParamSetDistThresh(mParam, value) == 1)
				{
					OnPropertyChanged("DistanceThreshold");
				}
			}
		}

		unsafe public int LinkThreshold
		{
			set
			{
				if (Module1.dmvtSkeletonPathParamSetLinkThresh(mParam, value) == 1)
				{
					OnPropertyChanged("LinkThreshold");
				}
			}
		}

		/// <summary>
		/// Frees and nulls both handles; null handles are skipped, so a repeated call does nothing.
		/// </summary>
		unsafe private void ReleaseAllResource()
		{
			if (mParam != null)
			{ 
				Module1.dmvtSkeletonPathParamFree(mParam);
			}

			mParam = null;

			if (mOutput != null)
			{ 
				Module1.dmvtSkeletonPathOutputFree(mOutput);
			}

			mOutput = null;
		}

		/// <summary>
		/// Native handles are freed only on the disposing path, before base.Dispose(true) runs in
		/// the finally block.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseAllResource();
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
