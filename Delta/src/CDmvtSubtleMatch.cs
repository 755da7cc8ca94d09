/*
 * Wraps a native subtle-difference matcher whose parameters, bounding box, trained model and
 * output live in unmanaged handles, alongside a managed rigid transform. Property setters pass
 * each value to the native parameter block and raise a change notification only when the native
 * call returns 1. Every Train overload first discards any existing model, places the model box
 * using a neutral SAME_SRC transform, and trains on a clone of the input image. With null inputs,
 * the three-image overload falls back to the two-image overload, which falls back to the
 * single-image one. Execute configures mTrans, derives the mask and box, requires a non-empty
 * search ROI list and then runs the native match.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
	[Serializable]
	public partial class CDmvtSubtleMatch : CDmvtModelBase
	{
		/// <summary>
		/// Raw pointers carry no meaning outside this process, so every native handle is excluded
		/// from serialization; ReleaseResources frees each one and sets it to null.
		/// </summary>
		[NonSerialized]
		private unsafe void* mBbox;

		/// <summary>
		/// Native parameter block shared by every property accessor and by ParamSerializing.
		/// </summary>
		[NonSerialized]
		private unsafe void* mParam;

		[NonSerialized]
		private unsafe void* mOutput;

		/// <summary>
		/// Shared by both public Execute overloads. Each call rewrites its reference mode and
		/// offsets, so it always holds the settings of the most recent run; Execute returns false
		/// while it is null.
		/// </summary>
		[NonSerialized]
		private CDmvtRigidTrans mTrans;

		/// <summary>
		/// Trained model handle. Each Train overload frees it and sets it to null before validating
		/// inputs, so the previous model is always discarded, even when the new training fails.
		/// </summary>
		[NonSerialized]
		private unsafe void* mModel;

		/// <summary>
		/// Write-only. The value is cast to the native enum, and the notification fires only when
		/// the native setter returns 1.
		/// </summary>
		public unsafe CDMVT_SUBTLE_DIFF_SORT_CRITERIA SortType
		{
			set
			{
				if (Module1.dmvtSubtleMatchParamSetSortType(this.mParam, (en_DMVT_SUBTLE_DIFF_SORT_CRITERIA)value) == 1)
				{
					base.OnPropertyChanged("SortType");
				}
			}
		}

		public CDMVT_SUBTLE_DIFF_DEFECT_TYPE DefectType
		{
			get
			{
				return (CDMVT_SUBTLE_DIFF_DEFECT_TYPE)this.GetDefectType();
			}
			set
			{
				if (this.SetDefectType(value))
				{
					base.OnPropertyChanged("DefectType");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetDefectType(CDMVT_SUBTLE_DIFF_DEFECT_TYPE type)
		{
			return Module1.dmvtSubtleMatchParamSetDefectType(this.mParam, (en_DMVT_SUBTLE_DIFF_DEFECT_TYPE)type) == 1;
		}

		public int DefectCount
		{
			get
			{
				return this.GetDefectCount();
			}
			set
			{
				if (this.SetDefectCount(value))
				{
					base.OnPropertyChanged("DefectCount");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetDefectCount(int cnt)
		{
			return Module1.dmvtSubtleMatchParamSetDefectCount(this.mParam, cnt) == 1;
		}

		/// <summary>
		/// Held as a byte, so the distance is limited to 0..255.
		/// </summary>
		public byte IgnoreEdgeDistance
		{
			get
			{
				return this.GetIgnoreEdgeDistance();
			}
			set
			{
				if (this.SetIgnoreEdgeDistance(value))
				{
					base.OnPropertyChanged("IgnoreEdgeDistance");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetIgnoreEdgeDistance(byte dist)
		{
			return Module1.dmvtSubtleMatchParamSetIgnoreEdgeDist(this.mParam, dist) == 1;
		}

		/// <summary>
		/// Copies the native parameter block into output. It allocates a temporary unmanaged buffer
		/// of GetParamSerializingLen bytes, lets the native serializer fill it, copies the bytes
		/// out, and releases the buffer on every path. output needs at least that many bytes or
		/// Marshal.Copy throws. Returns false on null output, a non-positive length, a failed
		/// allocation or a native result other than 1.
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
					if ((bufferAddr = (sbyte*)buffer.ToPointer()) != null && Module1.dmvtSubtleMatchParamSerializing(this.mParam, bufferAddr) == 1)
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
		/// The 999999 seed is returned only if GetAreaRange does not write upper.
		/// </summary>
		public uint AreaUpper
		{
			get
			{
				uint lower = 0u;
				uint upper = 999999u;
				this.GetAreaRange(ref lower, ref upper);
				return upper;
			}
			set
			{
				uint lower = 0u;
				uint upper = 255u;
				this.GetAreaRange(ref lower, ref upper);
				uint newUpper;
				// Keeps upper from dropping below the current lower. With a range of 10..50,
				// setting AreaUpper to 5 stores 10..10.
				if (value < lower)
				{
					newUpper = lower;
				}
				else
				{
					newUpper = value;
				}
				upper = newUpper;
				if (this.SetAreaRange(lower, upper))
				{
					base.OnPropertyChanged("AreaUpper");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetAreaRange(uint lower, uint upper)
		{
			return Module1.dmvtSubtleMatchParamSetAreaRange(this.mParam, lower, upper) == 1;
		}

		public uint AreaLower
		{
			get
			{
				uint lower = 0u;
				uint upper = 999999u;
				this.GetAreaRange(ref lower, ref upper);
				return lower;
			}
			set
			{
				uint lower = 0u;
				uint upper = 255u;
				this.GetAreaRange(ref lower, ref upper);
				uint newLower;
				// Mirror clamp that keeps lower <= upper. With a range of 10..50, setting
				// AreaLower to 80 stores 50..50.
				if (value > upper)
				{
					newLower = upper;
				}
				else
				{
					newLower = value;
				}
				lower = newLower;
				if (this.SetAreaRange(lower, upper))
				{
					base.OnPropertyChanged("AreaLower");
				}
			}
		}

		/// <summary>
		/// Read and written as a pair with GrayLower through the native gray range, so each setter
		/// resends both ends.
		/// </summary>
		public byte GrayUpper
		{
			get
			{
				byte lower = 0;
				byte upper = 255;
				this.GetThreshold(ref lower, ref upper);
				return upper;
			}
			set
			{
				byte lower = 0;
				byte upper = 255;
				this.GetThreshold(ref lower, ref upper);
				byte newUpper;
				// With a gray range of 40..200, setting GrayUpper to 30 stores 40..40.
				if (value < lower)
				{
					newUpper = lower;
				}
				else
				{
					newUpper = value;
				}
				upper = newUpper;
				if (this.SetThreshold(lower, upper))
				{
					base.OnPropertyChanged("GrayUpper");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetThreshold(byte lower, byte upper)
		{
			return Module1.dmvtSubtleMatchParamSetGrayRange(this.mParam, lower, upper) == 1;
		}

		public byte GrayLower
		{
			get
			{
				byte lower = 0;
				byte upper = 255;
				this.GetThreshold(ref lower, ref upper);
				return lower;
			}
			set
			{
				byte upper = 255;
				byte lower = 0;
				this.GetThreshold(ref lower, ref upper);
				byte newLower;
				// With a gray range of 40..200, setting GrayLower to 220 stores 200..200.
				if (value > upper)
				{
					newLower = upper;
				}
				else
				{
					newLower = value;
				}
				lower = newLower;
				if (this.SetThreshold(lower, upper))
				{
					base.OnPropertyChanged("GrayLower");
				}
			}
		}

		/// <summary>
		/// When GetBoundaryBox fails the getter returns an empty rectangle at the origin, so a
		/// caller cannot tell a failure from a zero-size box.
		/// </summary>
		public Rectangle BoundaryBox
		{
			get
			{
				int x = 0;
				int y = 0;
				int w = 0;
				int h = 0;
				Rectangle result = default(Rectangle);
				if (this.GetBoundaryBox(out x, out y, out w, out h))
				{
					result.X = x;
					result.Y = y;
					result.Width = w;
					result.Height = h;
				}
				else
				{
					result.X = 0;
					result.Y = 0;
					result.Width = 0;
					result.Height = 0;
				}
				return result;
			}
		}

		/// <summary>
		/// Returns null rather than an empty list when there are no elements. Otherwise it collects
		/// GetElem(i) for i from 0 to GetElemSize()-1.
		/// </summary>
		public List<CDmvtSubtleMatchElem> GetElem()
		{
			int elemSize = this.GetElemSize();
			List<CDmvtSubtleMatchElem> result = null;
			if (elemSize > 0)
			{
				result = new List<CDmvtSubtleMatchElem>();
				if (result != null)
				{
					for (int i = 0; i < elemSize; i++)
					{
						CDmvtSubtleMatchElem item = this.GetElem(i);
						result.Add(item);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// If in_trans is given, SetRigidTrans must succeed in applying it to mTrans; otherwise
		/// mTrans is reset to SAME_SRC. The method then builds the mask, sets the box and runs the
		/// three-argument Execute only when the search ROI list is non-empty. Any failed step
		/// returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
		{
			if (gray == null)
			{
				return false;
			}
			CDmvtRigidTrans ownTrans = this.mTrans;
			if (ownTrans == null)
			{
				return false;
			}
			CDmvtRigidTrans trans;
			if (in_trans != null)
			{
				if (!this.SetRigidTrans(in_trans, ownTrans))
				{
					return false;
				}
				trans = this.mTrans;
			}
			else
			{
				// With no caller transform, the offsets, angle and centre are all zeroed, so
				// values from an earlier DIFFERENCE_SRC run do not carry over.
				ownTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f, 0f, 0f);
				trans = this.mTrans;
			}
			CDmvtImage maskHandle = this.GetMaskHandle(gray, trans);
			int bx = 0;
			int by = 0;
			int bw = 0;
			int bh = 0;
			bool result;
			if (this.GetBBox(trans, ref bx, ref by, ref bw, ref bh))
			{
				// The coordinates are narrowed to short for the native box, so values outside
				// -32768..32767 wrap.
				result = this.SetBBox((short)bx, (short)by, (short)bw, (short)bh);
			}
			else
			{
				result = false;
			}
			List<CDmvtRoi> list = null;
			if (maskHandle != null && result)
			{
				list = this.GetSearchRoiHandle();
			}
			else
			{
				result = false;
			}
			// Only a non-empty search ROI list leads to the native run; an empty list fails the
			// call.
			if (list != null && result)
			{
				if (list.Count > 0)
				{
					result = this.Execute(gray, maskHandle, trans);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// If any of the three images is null, this hands off to Train(img, mask). Otherwise the
		/// model box is found with a fresh SAME_SRC transform, and training runs only when the
		/// box's right and bottom edges are positive and fit inside img. For example, a box with
		/// x=10 and w=100 needs img.Width &gt;= 110.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Train(CDmvtImage img, CDmvtImage mask, CDmvtImage edge_mask)
		{
			if (this.mModel != null)
			{
				Module1.dmvtSubtleMatchModelFree(this.mModel);
				this.mModel = null;
			}
			if (img != null && mask != null && edge_mask != null)
			{
				CDmvtRigidTrans trans = new CDmvtRigidTrans();
				trans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f, 0f, 0f);
				int x = 0;
				int y = 0;
				int w = 0;
				int h = 0;
				bool result;
				int right;
				int bottom;
				if (this.GetModelBBox(trans, ref x, ref y, ref w, ref h))
				{
					result = this.SetBBox((short)x, (short)y, (short)w, (short)h);
					right = w + x;
					bottom = h + y;
				}
				else
				{
					result = false;
					right = 0;
					bottom = 0;
				}
				CDmvtImage imgClone = null;
				if (result && right > 0 && bottom > 0 && right <= img.Width && bottom <= img.Height)
				{
					// TrainModel receives a clone rather than img, and the clone is disposed once
					// training returns.
					imgClone = img.Clone();
					result = this.TrainModel(imgClone, mask, edge_mask);
				}
				if (imgClone != null)
				{
					imgClone.Dispose();
				}
				if (trans != null)
				{
					trans.Dispose();
				}
				return result;
			}
			// Reached when any input, including img, is null; the two-image overload handles that
			// case in turn.
			return this.Train(img, mask);
		}

		/// <summary>
		/// Same flow as the three-image overload, except that mask also serves as the edge mask. If
		/// img or mask is null, it falls back to Train(img).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Train(CDmvtImage img, CDmvtImage mask)
		{
			if (this.mModel != null)
			{
				Module1.dmvtSubtleMatchModelFree(this.mModel);
				this.mModel = null;
			}
			if (img != null && mask != null)
			{
				CDmvtRigidTrans trans = new CDmvtRigidTrans();
				trans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f, 0f, 0f);
				int x = 0;
				int y = 0;
				int w = 0;
				int h = 0;
				bool result;
				int right;
				int bottom;
				if (this.GetModelBBox(trans, ref x, ref y, ref w, ref h))
				{
					result = this.SetBBox((short)x, (short)y, (short)w, (short)h);
					right = w + x;
					bottom = h + y;
				}
				else
				{
					result = false;
					right = 0;
					bottom = 0;
				}
				CDmvtImage imgClone = null;
				if (result && right > 0 && bottom > 0 && right <= img.Width && bottom <= img.Height)
				{
					imgClone = img.Clone();
					result = this.TrainModel(imgClone, mask, mask);
				}
				if (imgClone != null)
				{
					imgClone.Dispose();
				}
				if (trans != null)
				{
					trans.Dispose();
				}
				return result;
			}
			return this.Train(img);
		}

		/// <summary>
		/// Trains without caller masks. Returns false for a null img; otherwise it builds an
		/// image-sized mask through PrepareModelMaskImage and CloneModelMaskImage and uses it as
		/// both mask and edge mask. The SetBBox result is not checked here, and a failed
		/// GetModelBBox leaves a 0,0,0,0 box that passes the size check.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Train(CDmvtImage img)
		{
			CDmvtImage maskImg = null;
			if (this.mModel != null)
			{
				Module1.dmvtSubtleMatchModelFree(this.mModel);
				this.mModel = null;
			}
			if (img == null)
			{
				return false;
			}
			CDmvtRigidTrans trans = new CDmvtRigidTrans();
			trans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f, 0f, 0f);
			int x = 0;
			int y = 0;
			int w = 0;
			int h = 0;
			if (this.GetModelBBox(trans, ref x, ref y, ref w, ref h))
			{
				this.SetBBox((short)x, (short)y, (short)w, (short)h);
			}
			int right = w + x;
			int bottom = h + y;
			bool result;
			if (right <= img.Width && bottom <= img.Height)
			{
				result = this.PrepareModelMaskImage(img.Width, img.Height);
				maskImg = this.CloneModelMaskImage();
			}
			else
			{
				result = false;
			}
			CDmvtImage imgClone;
			// On failure the mask is disposed and nulled here, so the shared cleanup below cannot
			// dispose it twice.
			if (maskImg != null && result)
			{
				imgClone = img.Clone();
			}
			else
			{
				imgClone = null;
				if (maskImg != null)
				{
					maskImg.Dispose();
				}
				maskImg = null;
			}
			if (result)
			{
				result = this.TrainModel(imgClone, maskImg, maskImg);
			}
			if (imgClone != null)
			{
				imgClone.Dispose();
			}
			if (maskImg != null)
			{
				maskImg.Dispose();
			}
			if (trans != null)
			{
				trans.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Builds an image with one byte per pixel from the feature data, sized to the boundary
		/// box, with pitch equal to width. A 64x32 box, for example, needs a 2048-byte buffer.
		/// Returns null if the box has a negative origin, is empty, or the copy fails.
		/// </summary>
		public CDmvtImage CloneFeatureImage()
		{
			int x = 0;
			int y = 0;
			int w = 0;
			int h = 0;
			CDmvtImage image = null;
			this.GetBoundaryBox(out x, out y, out w, out h);
			if (x >= 0 && y >= 0 && w > 0 && h > 0)
			{
				byte[] array = new byte[h * w];
				if (this.CopyFeatureImage(array))
				{
					image = new CDmvtImage();
					image.FromRawData(w, h, w, array);
				}
			}
			return image;
		}

		/// <summary>
		/// Writes ParameterSize and Parameter, then ModelSize and ShapeModel, then the base
		/// algorithm and model data. When a blob has zero length, only its size of 0 is written. A
		/// failed native serialization throws SerializationException instead of writing a partial
		/// blob.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				int paramSerializingLen = this.GetParamSerializingLen();
				if (paramSerializingLen > 0)
				{
					info.AddValue("ParameterSize", paramSerializingLen);
					byte[] paramBytes = new byte[paramSerializingLen];
					if (paramBytes != null)
					{
						if (!this.ParamSerializing(paramBytes))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameter", paramBytes, paramBytes.GetType());
					}
				}
				else
				{
					info.AddValue("ParameterSize", 0);
				}
				int modelSerializingLen = this.GetModelSerializingLen();
				if (modelSerializingLen > 0)
				{
					info.AddValue("ModelSize", modelSerializingLen);
					byte[] modelBytes = new byte[modelSerializingLen];
					if (modelBytes != null)
					{
						if (!this.ModelSerializing(modelBytes))
							throw new SerializationException("the model cannot be serialized");
						info.AddValue("ShapeModel", modelBytes, modelBytes.GetType());
					}
				}
				else
				{
					info.AddValue("ModelSize", 0);
				}
				base.SerializeAlgoBaseData(info, context);
				base.SerializeModelBaseData(info, context);
			}
		}

		/// <summary>
		/// If Initialize throws, the base Dispose(true) runs before the exception propagates.
		/// </summary>
		public CDmvtSubtleMatch()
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
		/// Builds a DIFFERENCE_SRC transform from separate sources. centerX comes from cx and
		/// centerY from cy, each taken from the ROI centre when that source is in DIFFERENCE_SRC
		/// mode and from its rotate centre otherwise; both default to the search ROI centre. The
		/// offsets come from dx, dy and dtheta. The method then follows the same mask, box and ROI
		/// sequence as the two-argument Execute.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
		{
			if (dx == null || dy == null || gray == null || this.mTrans == null || dtheta == null)
			{
				return false;
			}
			float centerX = 0f;
			float centerY = 0f;
			float valueX = 0f;
			float valueY = 0f;
			float valueTheta = 0f;
			this.GetSearchROICenter(ref centerX, ref centerY);
			if (cx != null)
			{
				if (cx.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
				{
					cx.GetRoiCenter(out valueX, out valueY);
				}
				else
				{
					cx.GetRotateCenter(out valueX, out valueY);
				}
				// Only the X coordinate of cx is kept, and further down only the Y coordinate of
				// cy.
				centerX = valueX;
			}
			if (cy != null)
			{
				if (cy.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
				{
					cy.GetRoiCenter(out valueX, out valueY);
				}
				else
				{
					cy.GetRotateCenter(out valueX, out valueY);
				}
				centerY = valueY;
			}
			// valueX, valueY and valueTheta are reused as scratch, so each needed component is
			// copied out before the next GetOffset call overwrites it. Only dtheta's angle is
			// used.
			dx.GetOffset(out valueX, out valueY, out valueTheta);
			float offsetX = valueX;
			dy.GetOffset(out valueX, out valueY, out valueTheta);
			float offsetY = valueY;
			dtheta.GetOffset(out valueX, out valueY, out valueTheta);
			this.mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC, offsetX, offsetY, valueTheta, centerX, centerY);
			CDmvtImage maskHandle = this.GetMaskHandle(gray, this.mTrans);
			int by = default(int);
			int bx = default(int);
			int bw = default(int);
			int bh = default(int);
			bool result;
			if (this.GetBBox(this.mTrans, ref bx, ref by, ref bw, ref bh))
			{
				result = this.SetBBox((short)bx, (short)by, (short)bw, (short)bh);
			}
			else
			{
				result = false;
			}
			List<CDmvtRoi> list = null;
			if (maskHandle != null && result)
			{
				list = this.GetSearchRoiHandle();
			}
			else
			{
				result = false;
			}
			if (list != null && result)
			{
				if (list.Count > 0)
				{
					result = this.Execute(gray, maskHandle, this.mTrans);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Frees each handle with its matching native free function and sets it to null, so a
		/// second call does nothing.
		/// </summary>
		private unsafe void ReleaseResources()
		{
			if (this.mBbox != null)
			{
				Module1.dmvtBBoxFree(this.mBbox);
				this.mBbox = null;
			}
			if (this.mModel != null)
			{
				Module1.dmvtSubtleMatchModelFree(this.mModel);
				this.mModel = null;
			}
			if (this.mParam != null)
			{
				Module1.dmvtSubtleMatchParamFree(this.mParam);
				this.mParam = null;
			}
			if (this.mTrans != null)
			{
				this.mTrans.Dispose();
				this.mTrans = null;
			}
			if (this.mOutput != null)
			{
				Module1.dmvtSubtleMatchOutputFree(this.mOutput);
				this.mOutput = null;
			}
		}

		/// <summary>
		/// Native handles are released only when disposing is true. The finalizer path forwards
		/// straight to the base, and the finally still runs the base disposal if releasing throws.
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
