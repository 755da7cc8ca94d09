using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
	public partial class CDmvtCirclePaperCupInspection
	{
		/// <summary>
		/// Creates the native parameter block; throws when it cannot, so that the constructors
		/// release what the base holds.
		/// </summary>
		private unsafe void Initialize()
		{
			mTrans = new CDmvtRigidTrans();
			mParam = Module1.dmvtCirclePaperCupParamCreate();
			if (mParam == null)
				throw new OutOfMemoryException();
		}

		/// <summary>
		/// Reads what GetObjectData writes: the parameters (with the ring), the model when
		/// "ModelSize" is positive, then the search regions.
		/// </summary>
		protected unsafe CDmvtCirclePaperCupInspection(SerializationInfo info, StreamingContext context)
		{
			bool bInitialize = false;
			try {
				List<string> names = CloneSerializeInfo(info);
				Initialize();
				if (names != null && names.IndexOf("ParameterSize") > -1 && names.IndexOf("Parameter") > -1) {
					byte[] bytes = info.GetValue("Parameter", typeof(byte[])) as byte[];
					int len = info.GetInt32("ParameterSize");
					if (bytes != null && len > 0 && bytes.Length >= len) {
						fixed (byte* buf = bytes)
							Module1.dmvtCirclePaperCupParamDeSerializing(mParam, len, (sbyte*)buf);
					}
				}
				if (names != null && names.IndexOf("ModelSize") > -1 && names.IndexOf("Model") > -1) {
					byte[] bytes = info.GetValue("Model", typeof(byte[])) as byte[];
					int len = info.GetInt32("ModelSize");
					if (bytes != null && len > 0 && bytes.Length >= len) {
						fixed (byte* buf = bytes)
							mModel = Module1.dmvtCirclePaperCupModelDeSerializing(len, (sbyte*)buf);
					}
				}
				DeSerializeAlgoBaseData(info, context);
				bInitialize = true;
			} finally {
				if (!bInitialize) {
					base.Dispose(true);
				}
			}
		}

		private unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtCirclePaperCupParamGetSerializingLen(mParam);
		}

		private unsafe int GetModelSerializingLen()
		{
			return Module1.dmvtCirclePaperCupModelGetSerializingLen(mModel);
		}

		/// <summary>
		/// Keeps the seam's line profile from img, in the ring of the search region.
		/// </summary>
		/// <returns>True if a seam was found.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Train(CDmvtImage img)
		{
			Module1.dmvtCirclePaperCupModelFree(mModel);
			mModel = img != null ? Module1.dmvtCirclePaperCupTrain(img.GetHandle(), mParam) : null;
			ModelIsValid = mModel != null;
			return mModel != null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
		{
			return Execute(gray, CDmvtEdgePosTracing.Compose(cx, cy, dx, dy, dtheta));
		}

		/// <summary>
		/// Finds the seams and the stains on gray in the ring placed by in_trans (null for no move).
		/// </summary>
		/// <returns>True if a seam was found; false before training.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
		{
			if (gray == null || mModel == null)
				return false;
			SetRigidTrans(in_trans ?? new CDmvtRigidTrans(), mTrans);
			float dx = 0, dy = 0;
			List<CDmvtRoi> rois = GetSearchRoiHandle();
			// AddSearchROI hands each ring to the native side, which keeps the last.
			CDmvtRingRoi ring = rois != null && rois.Count > 0 ? rois[rois.Count - 1] as CDmvtRingRoi : null;
			if (ring != null) {
				PointF centre = mTrans.Map(ring.X, ring.Y);
				dx = centre.X - ring.X;
				dy = centre.Y - ring.Y;
			}
			if (mOutput == null)
				mOutput = Module1.dmvtCirclePaperCupOutputCreate();
			return Module1.dmvtRunCirclePaperCup(gray.GetHandle(), mParam, mModel, dx, dy, mOutput) == 1;
		}

		private unsafe List<T> GetElem<T>(int kind, Func<float[], T> make)
		{
			int count = Module1.dmvtCirclePaperCupOutputGetNum(mOutput, kind);
			if (count <= 0)
				return null;
			List<T> list = new List<T>();
			float[] values = new float[5];
			fixed (float* p = values) {
				for (int i = 0; i < count; i++) {
					Module1.dmvtCirclePaperCupOutputGetElem(mOutput, kind, i, p);
					list.Add(make(values));
				}
			}
			return list;
		}

		/// <summary>
		/// The seams of the last run, best match first; null when there is none.
		/// </summary>
		public List<CDmvtPaperCupLineDetection> GetLineElem()
		{
			return GetElem(0, v => new CDmvtPaperCupLineDetection((int)v[0], (int)v[1], (int)v[2], (int)v[3], v[4]));
		}

		/// <summary>
		/// The stains of the last run; null when there is none.
		/// </summary>
		public List<CDmvtCirclePaperCupDefectInfo> GetDefectElem()
		{
			return GetElem(1, v => new CDmvtCirclePaperCupDefectInfo(v[0], v[1], (int)v[2]));
		}
	}
}
