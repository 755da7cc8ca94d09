using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.ExceptionServices;

namespace Delta
{
	[Serializable]
	public partial class CDmvtCirclePaperCupInspection : CDmvtAlgoBase
	{		
		
		/// <summary>
		/// Rigid transformation parameters
		/// </summary>
		[NonSerialized]
		private CDmvtRigidTrans mTrans;
		
		/// <summary>
		/// Opaque handle to the native parameter block; every property setter and ParamSerializing
		/// pass it to native calls, and InternalDispose frees it.
		/// </summary>
		[NonSerialized]
		private unsafe void* mParam;
		
		/// <summary>
		/// Opaque handle to the native model block; ModelSerializing reads it, and InternalDispose
		/// frees it.
		/// </summary>
		[NonSerialized]
		private unsafe void* mModel;
		
		/// <summary>
		/// Opaque handle to the native output block; it is not serialized and is freed only in
		/// InternalDispose.
		/// </summary>
		[NonSerialized]
		private unsafe void* mOutput;
		

		/// <summary>
		/// Set the threshold of line level BG/FG
		/// </summary>
		public unsafe byte LineLevel {
			// The change event fires only when the native setter returns 1, so a bound view is not
			// told about a rejected value.
			set {
				if (Module1.dmvtCirclePaperCupParamSetLineLevel(mParam, value) == 1)
					OnPropertyChanged("LineLevel");
			}
		}
		
		
		/// <summary>
		/// Set the range of stain masking region in pixels.
		/// </summary>
		public unsafe int StainMaskRegionRange {
			set {
				if (Module1.dmvtCirclePaperCupParamSetStainMaskRange(mParam, value) == 1)
					OnPropertyChanged("StainMaskRegionRange");
			}
		}
		
		
		/// <summary>
		/// Set the number of positions to be detected.
		/// </summary>
		public unsafe int TargetCnt {
			set {
				if (Module1.dmvtCirclePaperCupParamSetTargetCnt(mParam, value) == 1)
					OnPropertyChanged("TargetCnt");
			}
		}
		
		
		/// <summary>
		/// Set the block shift value, for step1 alignment.
		/// </summary>
		public unsafe int BlockShift {
			set {
				if (Module1.dmvtCirclePaperCupParamSetBlockShift(mParam, value) == 1)
					OnPropertyChanged("BlockShift");
			}
		}
		
		
		/// <summary>
		/// Set the binarize threshold value for stain segmentation.
		/// </summary>
		public unsafe byte Threshold {
			set {
				if (Module1.dmvtCirclePaperCupParamSetThreshold(mParam, value) == 1)
					OnPropertyChanged("Threshold");
			}
		}
		
		
		/// <summary>
		/// Set the radial width of stain segment.
		/// </summary>
		public unsafe int StainRegionWidth {
			set {
				if (Module1.dmvtCirclePaperCupParamSetStainRegionWidth(mParam, value) == 1)
					OnPropertyChanged("StainRegionWidth");
			}
		}
		
		
		/// <summary>
		/// Set the minimum area of stain.
		/// </summary>
		public unsafe int MinStainArea {
			set {
				if (Module1.dmvtCirclePaperCupParamSetMinStainArea(mParam, value) == 1)
					OnPropertyChanged("MinStainArea");
			}
		}
		
		
		/// <summary>
		/// This property has no getter and stores nothing; assigning it only raises the change
		/// notification for ModelIsValid.
		/// </summary>
		private bool ModelIsValid {
			set {
				OnPropertyChanged("ModelIsValid");
			}
		}
		
		
		/// <summary>
		/// Serializing the parameters as byte, and write to the binary output.
		/// </summary>
		/// <param name="output"> The binary destination.</param>
		/// <returns>True if successful.</returns>
		private unsafe bool ParamSerializing(byte[] output)
		{
			// Stays false unless the native serializer succeeds, so the caller's array may be left
			// untouched.
			bool result = false;
			sbyte* ptr;
			IntPtr pOutputMem = IntPtr.Zero;
			int serializeLen;
			
			// The length comes from the native side and must match what the native serializer
			// writes, because exactly this many bytes are copied out.
			serializeLen = GetParamSerializingLen();
			
			// A null array or a non-positive length skips allocation and returns false; the array
			// must hold at least serializeLen bytes or Marshal.Copy throws.
			if (output != null && serializeLen > 0)
			{
				// The length is cast to uint, which is safe here because only positive lengths
				// reach this line.
				pOutputMem = Module1.wi(((uint)serializeLen));
				if (pOutputMem != IntPtr.Zero)
				{
					ptr = (sbyte*)pOutputMem.ToPointer();
					
					if (ptr != null && Module1.dmvtGetCirclePaperCupParamSerializing(mParam, ptr) == 1)
					{
						result = true;
						
						// Copy buffers from native memory to binary.
						System.Runtime.InteropServices.Marshal.Copy(new IntPtr(ptr), output, 0, serializeLen);
					}
				}
			}
			
			// The temporary native buffer is released on every path after allocation, whether or
			// not serializing succeeded.
			if (pOutputMem != IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pOutputMem);
			
			return result;
		}
		
		/// <summary>
		/// Serializing the model as byte, and write to the binary output.
		/// </summary>
		/// <param name="output"> The binary destination.</param>
		/// <returns>True if successful.</returns>
		private unsafe bool ModelSerializing(byte[] output)
		{
			// This method follows the same pattern as ParamSerializing, but it works on the model
			// handle and the model length.
			bool result = false;
			sbyte* ptr;
			IntPtr pOutputMem = IntPtr.Zero;
			int serializeLen;
			
			// The model length is queried separately from the parameter length, because the two
			// blocks are sized independently.
			serializeLen = GetModelSerializingLen();
			
			if (output != null && serializeLen > 0)
			{
				pOutputMem = Module1.wi(((uint)serializeLen));
				if (pOutputMem != IntPtr.Zero)
				{
					ptr = (sbyte*)pOutputMem.ToPointer();
					
					if (ptr != null && Module1.dmvtCirclePaperCupModelSerializing(mModel, ptr) == 1)
					{
						result = true;
						
						// Copy buffers from native memory to binary.
						System.Runtime.InteropServices.Marshal.Copy(new IntPtr(ptr), output, 0, serializeLen);
					}
				}
			}
			
			if (pOutputMem != IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pOutputMem);
			
			return result;
		}
		
		/// <summary>
		/// Constructor without deserialized data
		/// </summary>
		public CDmvtCirclePaperCupInspection()
		{
			// Stays false if Initialize throws, so the finally block releases base resources
			// before the exception propagates.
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
		/// Writes ParameterSize and ModelSize, always, and writes Parameter and Model only when the
		/// matching size is positive. A reader has to check the size before it asks for the bytes.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			
			if (info != null)
			{
				int len;
				byte[] bytes;
				
				
				len = GetParamSerializingLen();
				if (len > 0) {
					info.AddValue("ParameterSize", len);
					bytes = new byte[len];
					// A block that cannot be serialized fails the write rather than storing zeros.
					if (bytes != null) {
						if (!ParamSerializing(bytes))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameter", bytes, bytes.GetType());
					}
				}
				else {
					info.AddValue("ParameterSize", 0);
				}

				len = GetModelSerializingLen();
				if (len > 0) {
					info.AddValue("ModelSize", len);
					bytes = new byte[len];
					if (bytes != null) {
						if (!ModelSerializing(bytes))
							throw new SerializationException("the model cannot be serialized");
						info.AddValue("Model", bytes, bytes.GetType());
					}
				}
				else {
					info.AddValue("ModelSize", 0);
				}


				// Base-class data is appended after this class's own entries.
				SerializeAlgoBaseData(info, context);
			}
			
		}
		
		/// <summary>
		/// Clears the native search region first and then the base region list, so that both agree
		/// that no ROI is set.
		/// </summary>
		public virtual unsafe void ClearSearchROI() {
			// Set ROI to zero size rectangle, which dismiss analysis.
			Module1.dmvtCirclePaperCupParamSetRoi(mParam, 0, 0, 0, 0);
			base.ClearSearchROI();
		}

		/// <summary>
		/// Set a search area.
		/// </summary>
		/// <param name="roi">Reference to the roi value.</param>
		/// <returns>True if successful.</returns>
		public virtual unsafe bool AddSearchROI(CDmvtRoi roi) {
			// Only ring-shaped ROIs are accepted; any other CDmvtRoi, or null, returns false
			// without changing anything.
			if (roi != null && (roi as CDmvtRingRoi) != null) {
				// Inherit classes.
				CDmvtRingRoi _roi = (CDmvtRingRoi)roi;
				// The ROI goes into the base list only after the native side accepts the centre
				// and radii, so the two never diverge on a rejected ring.
				if (Module1.dmvtCirclePaperCupParamSetRoi(mParam, _roi.X, _roi.Y, _roi.InnerRadius, _roi.OuterRadius) == 1)
					return base.AddSearchROI(roi);
			}

			return false;
		}


		
		/// <summary>
		/// Cleanup if error
		/// </summary>
		private unsafe void InternalDispose()
		{
			// Each handle is nulled after it is freed, so a repeated dispose does not free it
			// twice.
			if (mTrans != null) {
				mTrans.Dispose();
				mTrans = null;
			}

			if (mParam != null) {
				Module1.dmvtCirclePaperCupParamFree(mParam);
				mParam = null;
			}

			if (mModel != null) {
				Module1.dmvtCirclePaperCupModelFree(mModel);
				mModel = null;
			}

			if (mOutput != null) {
				Module1.dmvtCirclePaperCupOutputFree(mOutput);
				mOutput = null;
			}

		}
		
		/// <summary>
		/// Dispose the allocated memory resource for C.
		/// </summary>
		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			// Native handles are released only on an explicit dispose; the finalizer path only
			// forwards to the base.
			if (disposing)
			{
				try {						
					InternalDispose();
				}
				finally
				{
					// Base disposal runs even if freeing a native block throws.
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
