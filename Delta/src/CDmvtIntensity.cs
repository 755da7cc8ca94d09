/*
 * Wraps a native intensity algorithm whose parameter block, bounding box and output sit in
 * unmanaged memory held by opaque pointers. Each Execute overload first sets the shared transform
 * mTrans and derives a mask and bounding box from it. It then runs the three-argument Execute only
 * when a search ROI exists. Serialization stores the native parameter block as a length plus a
 * byte array next to base-class data, and FreeNativeResources releases the native memory during
 * Dispose(true).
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
	public partial class CDmvtIntensity : CDmvtAlgoBase
	{
		/// <summary>
		/// Opaque native pointers owned by this instance and skipped by serialization;
		/// FreeNativeResources releases each through its matching native free call and then nulls
		/// it.
		/// </summary>
		[NonSerialized]
		unsafe void* mBbox;
		[NonSerialized]
		unsafe void* mParam;
		[NonSerialized]
		unsafe void* mOutput;
		/// <summary>
		/// Transform reused by both Execute overloads, which reset it through SetRefSource or
		/// SetRigidTrans before deriving the mask and bounding box; if it is null, both overloads
		/// return false.
		/// </summary>
		[NonSerialized]
		CDmvtRigidTrans mTrans;

		/// <summary>
		/// Copies the native parameter block into output through a temporary unmanaged buffer of
		/// GetParamSerializingLen bytes, so output must hold at least that many bytes. Returns
		/// false for a null output, a non-positive length or a native result other than 1, and
		/// frees the buffer after the attempt.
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
						(Module1.dmvtIntensityParamSerializing(mParam, buf) == 1))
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
		/// Requires gray, dx, dy, dtheta and mTrans, while cx and cy are optional. Only the X of dx
		/// and the Y of dy are used: offsets (3, 7) from dx and (5, 2) from dy give dx_v = 3 and
		/// dy_v = 2, and dtheta supplies only the angle.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute(CDmvtImage gray,
							CDmvtRigidTrans cx,
							CDmvtRigidTrans cy,
							CDmvtRigidTrans dx,
							CDmvtRigidTrans dy,
							CDmvtRigidTrans dtheta)
		{
			bool ret;
			List<CDmvtRoi> roi_hd;
			CDmvtImage mask;
			float ref_cx, ref_cy, center_x, center_y;
			float dx_v, dy_v, theta_v, dummy;
			int bbox_x, bbox_y, bbox_w, bbox_h;

			bbox_x = bbox_y = bbox_w = bbox_h = 0;
			ref_cx = ref_cy = center_x = center_y = dummy = 0.0f;
			roi_hd = null;

			if ((dx != null) &&
				(dy != null) &&
				(gray != null) &&
				(mTrans != null) &&
				(dtheta != null)
				)
			{
				//---------- "Reference CrossHair pos.X" , "Reference CrossHair pos.Y" ----------
				GetSearchROICenter(ref ref_cx, ref ref_cy);

				// A given cx replaces only the X of the search ROI centre, taking its ROI centre
				// in DIFFERENCE_SRC mode and its rotation centre otherwise; cy does the same for
				// Y.
				if (cx != null)
				{
					if (cx.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
					{
						cx.GetRoiCenter(out center_x, out center_y);
					}
					else
					{
						cx.GetRotateCenter(out center_x, out center_y);
					}
					ref_cx = center_x;
				}
				if (cy != null)
				{
					if (cy.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
					{
						cy.GetRoiCenter(out center_x, out center_y);
					}
					else
					{
						cy.GetRotateCenter(out center_x, out center_y);
					}
					ref_cy = center_y;
				}

				//---------- "MAatchingOffset X","MAatchingOffset Y"   ----------
				dx.GetOffset(out center_x, out center_y, out dummy);
				dx_v = center_x;
				dy.GetOffset(out center_x, out center_y, out dummy);
				dy_v = center_y;
				dtheta.GetOffset(out center_x, out center_y, out theta_v);

				mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC,
				                     dx_v, dy_v, theta_v,
				                     ref_cx, ref_cy);


				// The mask and bounding box depend on mTrans having just been set. The box values
				// are narrowed to short, so they must fit the short range.
				mask = GetMaskHandle(gray, mTrans);
				if (GetBBox(mTrans, ref bbox_x, ref bbox_y, ref bbox_w, ref bbox_h))
				{
					ret = SetBBox((short)bbox_x, (short)bbox_y, (short)bbox_w, (short)bbox_h);
				}
				else
				{
					ret = false;
				}

				if ((mask != null) &&
					(ret))
				{
					roi_hd = GetSearchRoiHandle();
				}
				else
				{
					ret = false;
				}

				// The three-argument Execute runs only for a non-empty ROI list; an empty list
				// gives false.
				if ((roi_hd != null) &&
					(ret))
				{
					if (roi_hd.Count > 0)
					{
						ret = Execute(gray, mask, mTrans);
					}
					else
					{
						ret = false;
					}
				}

				return ret;
			}
			return false;

		}

		/// <summary>
		/// Without in_trans, mTrans is reset to SAME_SRC with zero offsets, angle and centre. With
		/// it, SetRigidTrans applies in_trans to mTrans, and a false result ends the call with
		/// false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
		{
			bool ret;
			CDmvtRigidTrans trans_handle, trans;
			List<CDmvtRoi> roi_hd;
			CDmvtImage mask;
			int bbox_x, bbox_y, bbox_w, bbox_h;

			bbox_x = bbox_y = bbox_w = bbox_h = 0;
			roi_hd = null;

			if (gray != null)
			{
				trans_handle = mTrans;
				if (trans_handle != null)
				{
					if (in_trans != null)
					{
						if (!SetRigidTrans(in_trans, trans_handle))
						{
							return false;
						}
						trans = mTrans;

					}
					else
					{
						trans_handle.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
						trans = mTrans;
					}

					mask = GetMaskHandle(gray, trans);
					if (GetBBox(trans, ref bbox_x, ref bbox_y, ref bbox_w, ref bbox_h))
					{
						ret = SetBBox((short)bbox_x, (short)bbox_y, (short)bbox_w, (short)bbox_h);
					}
					else
					{
						ret = false;
					}

					if ((mask != null) &&
						(ret))
					{
						roi_hd = GetSearchRoiHandle();
					}
					else
					{
						ret = false;
					}

					if ((roi_hd != null) &&
						(ret))
					{
						if (roi_hd.Count > 0)
						{
							ret = Execute(gray, mask, trans);
						}
						else
						{
							ret = false;
						}
					}

					return ret;
				}
			}
			return false;
		}




		/// <summary>
		/// If Initialize throws, the base resources are released before the exception leaves the
		/// constructor.
		/// </summary>
		public CDmvtIntensity() : base()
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
		/// Reads the keys GetObjectData writes. Parameters is applied only when ParameterLen is
		/// positive and both keys exist, and base data follows. Initialize runs first so restored
		/// values land after it, and a null key list stops right after Initialize.
		/// </summary>
		protected CDmvtIntensity(SerializationInfo info,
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
		/// A positive length writes ParameterLen and a Parameters array of that size. Otherwise
		/// only ParameterLen 0 is written, which the deserializing constructor reads as having no
		/// parameter block.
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
						// A block that cannot be serialized fails the write rather than storing zeros.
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

		unsafe void FreeNativeResources()
		{
			void* mem;
			CDmvtRigidTrans trans_handle;
			void* mem_output;

			mem = mBbox;
			if (mem != null)
			{
				Module1.dmvtBBoxFree(mem);
				mBbox = null;
			}
			mem = mParam;
			if (mem != null)
			{
				Module1.dmvtIntensityParamFree(mem);
				mParam = null;
			}

			trans_handle = mTrans;
			if (trans_handle != null)
			{
				((IDisposable)trans_handle).Dispose();
				mTrans = null;
			}

			mem_output = mOutput;
			if (mem_output != null)
			{
				Module1.dmvtIntensityOutputFree(mem_output);
				mOutput = null;
			}
		}

		/// <summary>
		/// Dispose(true) frees the native blocks and then calls the base Dispose in finally, even
		/// if freeing throws; Dispose(false) only calls the base.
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
