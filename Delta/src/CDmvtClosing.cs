using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.ExceptionServices;

namespace Delta
{
	[Serializable]
	public partial class CDmvtClosing : CDmvtFilterRoi
	{		
		/// <summary>
		/// Setup the scan direction
		/// </summary>
		/// <param name="dir"> The scan direction. </param>
		/// <returns> True if successful. </returns>
		private unsafe bool SetScanDir(DMVT_CLOSING_SCAN_DIR dir)
		{
			// The managed enum is cast straight to the native enum, so the two must keep the same
			// numeric values.
			return Module1.dmvtClosingParamSetScanDir(mParam, (en_DMVT_FILTER_SCAN_DIR)dir) == 1;
		}
		
		/// <summary>
		/// Setup the mask size
		/// </summary>
		/// <param name="type"> The mask size. </param>
		/// <returns> True if successful. </returns>
		private unsafe bool SetMaskSize(DMVT_CLOSING_MASK_SIZE type)
		{
			// Cast by value as well; DMVT_CLOSING_MASK_SIZE values must match
			// en_DMVT_FILTER_MASK_TYPE.
			return Module1.dmvtClosingParamSetMaskType(mParam, (en_DMVT_FILTER_MASK_TYPE)type) == 1;
		}

		/// <summary>
		/// Serializing the parameters as byte, and write to the binary output.
		/// </summary>
		/// <param name="output">The binary destination.</param>
		/// <returns> True if successful. </returns>
		private unsafe bool ParamSerializing(byte[] output)
		{
			bool result = false;
			sbyte* ptr;
			IntPtr pOutputMem = IntPtr.Zero;
			int serializeLen;
			
			serializeLen = GetParamSerializingLen();
			
			// A null array or a non-positive length returns false without allocating; otherwise
			// the array must be at least serializeLen long.
			if (output != null && serializeLen > 0)
			{
				pOutputMem = Module1.wi(((uint)serializeLen));
				if (pOutputMem != IntPtr.Zero)
				{
					ptr = (sbyte*)pOutputMem.ToPointer();
					
					if (ptr != null && Module1.dmvtClosingParamSerializing(mParam, ptr) == 1)
					{
						result = true;
						
						// Copy buffers from native memory to binary.
						System.Runtime.InteropServices.Marshal.Copy(new IntPtr(ptr), output, 0, serializeLen);
					}
				}
			}
			
			// Frees the temporary buffer on both the success and the failure path.
			if (pOutputMem != IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pOutputMem);
			
			return result;
		}

		/// <summary>
		/// Native parameter handle; it is not serialized, so deserialization rebuilds it from the
		/// Parameters bytes.
		/// </summary>
		[NonSerialized]
		private unsafe void* mParam;
		
		/// <summary>
		/// Constructor without deserialized data
		/// </summary>
		public CDmvtClosing()
		{
			// If Initialize throws, the finally block disposes the base before the exception
			// leaves the constructor.
			bool bInitialize = false;
			try {
				Initialize();
				bInitialize = true;
			} finally {
				if (!bInitialize) {
					base.Dispose(true);
				}
			}
		}
		
		/// <summary>
		/// Constructor with deserialized data.
		/// </summary>
		protected CDmvtClosing(SerializationInfo info, StreamingContext context)
		{
			
			bool bInitialize = false;
			// An empty array used only for its type in GetValue; it is never null, so the outer
			// condition depends only on the name list.
			byte[] baData = new byte[0];
			byte[] baByteData = null;
			try {				
				List<string> hSerializeNames = CloneSerializeInfo(info);
				
				// Initialize must run before ParamDeSerializing, so that the native handle exists
				// to receive the stored bytes.
				Initialize();

				if (baData != null && hSerializeNames != null) {

					// Streams without ParameterLen keep the defaults that Initialize set up.
					if (hSerializeNames.IndexOf("ParameterLen") > -1) {
						
						int paramLen = 0;
						paramLen = (int)info.GetValue("ParameterLen", paramLen.GetType());
						
						// A stored length of 0 means nothing was written (see GetObjectData), so
						// Parameters is not read.
						if (paramLen > 0) {

							if (hSerializeNames.IndexOf("Parameters") > -1)
								baByteData = info.GetValue("Parameters", baData.GetType()) as byte[];
							
							if (baByteData != null)
								ParamDeSerializing(paramLen, baByteData);
							
						}
					}
					// Base data is restored only when the name list was obtained; otherwise the
					// base keeps its defaults.
					DeSerializeAlgoBaseData(info, context);
				}
				
				// The name list is disposed only if its runtime type implements IDisposable.
				IDisposable dispose = hSerializeNames as IDisposable;
				if (dispose != null)
					dispose.Dispose();
				
				// This is reached only if every step above succeeded; any exception leaves it
				// false and triggers disposal, which frees the handle Initialize created.
				bInitialize = true;
				
			} finally {
				if (!bInitialize) {
					Dispose(true);
				}
			}
		}
		
		/// <summary>
		/// Setup the scan direction
		/// </summary>
		public DMVT_CLOSING_SCAN_DIR ScanDir {
			get {
				// The native value is cast to the enum without range checking.
				return (DMVT_CLOSING_SCAN_DIR)GetScanDir();}
			set {
				// The change event is raised only when the native side accepts the value.
				if (SetScanDir(value))
					OnPropertyChanged("ScanDir");
			}
		}
		
		/// <summary>
		/// Setup the mask size
		/// </summary>
		public DMVT_CLOSING_MASK_SIZE MaskSize {
			get {
				return (DMVT_CLOSING_MASK_SIZE)GetMaskSize();}
			set {
				if (SetMaskSize(value))
					OnPropertyChanged("MaskSize");
			}
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			
			if (info != null)
			{
				int len;
				byte[] bytes;
				
				
				len = GetParamSerializingLen();
				if (len > 0) {
					// The key names ParameterLen and Parameters must match the deserializing
					// constructor exactly.
					info.AddValue("ParameterLen", len);
					bytes = new byte[len];
					// A block that cannot be serialized fails the write rather than storing zeros.
					if (bytes != null) {
						if (!ParamSerializing(bytes))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameters", bytes, bytes.GetType());
					}
				}
				else {
					info.AddValue("ParameterLen", 0);
				}
				
				SerializeAlgoBaseData(info, context);
			}
			
		}
		
		/// <summary>
		/// Apply closing filter to an image.
		/// </summary>
		/// <param name="img"> The assigned image. </param>
		/// <returns> True if successful. </returns>
		public unsafe bool Execute(CDmvtImage img)
		{
			// Filters using the locate source from the base and this instance's parameter handle;
			// it returns the success flag of FilterProcess.
			return FilterProcess(img, GetLocateSource(), mParam);
		}
		
		/// <summary>
		/// Cleanup if error
		/// </summary>
		private unsafe void InternalDispose()
		{
			// The handle is nulled even when it was already null, so repeated calls are harmless.
			if (mParam != null)
				Module1.dmvtClosingParamFree(mParam);
			mParam = null;
		}
		
		/// <summary>
		/// Dispose the allocated memory resource for C.
		/// </summary>
		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			// Native memory is freed only when disposing is true; the finalizer path only calls
			// the base.
			if (disposing)
			{
				try {						
					InternalDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
