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
		[NonSerialized]
		private unsafe void* mBbox;

		[NonSerialized]
		private unsafe void* mParam;

		[NonSerialized]
		private unsafe void* mOutput;

		[NonSerialized]
		private CDmvtRigidTrans mTrans;

		[NonSerialized]
		private unsafe void* mModel;

		public unsafe CDMVT_SUBTLE_DIFF_SORT_CRITERIA SortType
		{
			set
			{
				if (Module1.dmvtSubtleMatchParamSetSortType(this.mParam, (en_DMVT_SUBTLE_DIFF_SORT_CRITERIA)value) == 1u)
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
			return Module1.dmvtSubtleMatchParamSetDefectType(this.mParam, (en_DMVT_SUBTLE_DIFF_DEFECT_TYPE)type) == 1u;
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
			return Module1.dmvtSubtleMatchParamSetDefectCount(this.mParam, cnt) == 1u;
		}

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
			return Module1.dmvtSubtleMatchParamSetIgnoreEdgeDist(this.mParam, dist) == 1u;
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
					if ((ptr2 = (sbyte*)intPtr.ToPointer()) != null && Module1.dmvtSubtleMatchParamSerializing(this.mParam, ptr2) == 1u)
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

		public uint AreaUpper
		{
			get
			{
				uint num = 0u;
				uint result = 999999u;
				this.GetAreaRange(ref num, ref result);
				return result;
			}
			set
			{
				uint num = 0u;
				uint num2 = 255u;
				this.GetAreaRange(ref num, ref num2);
				uint num3;
				if (value < num)
				{
					num3 = num;
				}
				else
				{
					num3 = value;
				}
				num2 = num3;
				if (this.SetAreaRange(num, num2))
				{
					base.OnPropertyChanged("AreaUpper");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetAreaRange(uint lower, uint upper)
		{
			return Module1.dmvtSubtleMatchParamSetAreaRange(this.mParam, lower, upper) == 1u;
		}

		public uint AreaLower
		{
			get
			{
				uint num = 0u;
				uint result = 999999u;
				this.GetAreaRange(ref num, ref result);
				return num;
			}
			set
			{
				uint result = 0u;
				uint num = 255u;
				this.GetAreaRange(ref result, ref num);
				uint num2;
				if (value > num)
				{
					num2 = num;
				}
				else
				{
					num2 = value;
				}
				result = num2;
				if (this.SetAreaRange(result, num))
				{
					base.OnPropertyChanged("AreaLower");
				}
			}
		}

		public byte GrayUpper
		{
			get
			{
				byte b = 0;
				byte result = 255;
				this.GetThreshold(ref b, ref result);
				return result;
			}
			set
			{
				byte b = 0;
				byte b2 = 255;
				this.GetThreshold(ref b, ref b2);
				byte b3;
				if (value < b)
				{
					b3 = b;
				}
				else
				{
					b3 = value;
				}
				b2 = b3;
				if (this.SetThreshold(b, b2))
				{
					base.OnPropertyChanged("GrayUpper");
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetThreshold(byte lower, byte upper)
		{
			return Module1.dmvtSubtleMatchParamSetGrayRange(this.mParam, lower, upper) == 1u;
		}

		public byte GrayLower
		{
			get
			{
				byte b = 0;
				byte result = 255;
				this.GetThreshold(ref b, ref result);
				return b;
			}
			set
			{
				byte b = 255;
				byte b2 = 0;
				this.GetThreshold(ref b2, ref b);
				byte b3;
				if (value > b)
				{
					b3 = b;
				}
				else
				{
					b3 = value;
				}
				b2 = b3;
				if (this.SetThreshold(b2, b))
				{
					base.OnPropertyChanged("GrayLower");
				}
			}
		}

		public Rectangle BoundaryBox
		{
			get
			{
				int num = 0;
				int num2 = 0;
				int num3 = 0;
				int num4 = 0;
				Rectangle result = default(Rectangle);
				if (this.GetBoundaryBox(out num, out num2, out num3, out num4))
				{
					result.X = num;
					result.Y = num2;
					result.Width = num3;
					result.Height = num4;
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

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
		{
			if (gray == null)
			{
				return false;
			}
			CDmvtRigidTrans cDmvtRigidTrans = this.mTrans;
			if (cDmvtRigidTrans == null)
			{
				return false;
			}
			CDmvtRigidTrans trans2;
			if (in_trans != null)
			{
				if (!this.SetRigidTrans(in_trans, cDmvtRigidTrans))
				{
					return false;
				}
				trans2 = this.mTrans;
			}
			else
			{
				cDmvtRigidTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f, 0f, 0f);
				trans2 = this.mTrans;
			}
			CDmvtImage maskHandle = this.GetMaskHandle(gray, trans2);
			int num = 0;
			int num2 = 0;
			int bh = 0;
			int bw = 0;
			bool flag;
			if (this.GetBBox(trans2, ref num, ref num2, ref bh, ref bw))
			{
				flag = this.SetBBox((short)num, (short)num2, (short)bh, (short)bw);
			}
			else
			{
				flag = false;
			}
			List<CDmvtRoi> list = null;
			if (maskHandle != null && flag)
			{
				list = this.GetSearchRoiHandle();
			}
			else
			{
				flag = false;
			}
			if (list != null && flag)
			{
				if (list.Count > 0)
				{
					flag = this.Execute(gray, maskHandle, trans2);
				}
				else
				{
					flag = false;
				}
			}
			return flag;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Train(CDmvtImage img, CDmvtImage mask, CDmvtImage edge_mask)
		{
			void* ptr = this.mModel;
			if (ptr != null)
			{
				Module1.dmvtSubtleMatchModelFree(ptr);
				this.mModel = null;
			}
			if (img != null && mask != null && edge_mask != null)
			{
				CDmvtRigidTrans cDmvtRigidTrans = new CDmvtRigidTrans();
				cDmvtRigidTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f, 0f, 0f);
				int num = 0;
				int num2 = 0;
				int num3 = 0;
				int num4 = 0;
				bool flag;
				int num5;
				int num6;
				if (this.GetModelBBox(cDmvtRigidTrans, ref num, ref num2, ref num3, ref num4))
				{
					flag = this.SetBBox((short)num, (short)num2, (short)num3, (short)num4);
					num5 = num3 + num;
					num6 = num4 + num2;
				}
				else
				{
					flag = false;
					num5 = 0;
					num6 = 0;
				}
				CDmvtImage cDmvtImage = null;
				if (flag && num5 > 0 && num6 > 0 && num5 <= img.Width && num6 <= img.Height)
				{
					cDmvtImage = img.Clone();
					flag = this.TrainModel(cDmvtImage, mask, edge_mask);
				}
				if (cDmvtImage != null)
				{
					cDmvtImage.Dispose();
				}
				if (cDmvtRigidTrans != null)
				{
					cDmvtRigidTrans.Dispose();
				}
				return flag;
			}
			return this.Train(img, mask);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Train(CDmvtImage img, CDmvtImage mask)
		{
			void* ptr = this.mModel;
			if (ptr != null)
			{
				Module1.dmvtSubtleMatchModelFree(ptr);
				this.mModel = null;
			}
			if (img != null && mask != null)
			{
				CDmvtRigidTrans cDmvtRigidTrans = new CDmvtRigidTrans();
				cDmvtRigidTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f, 0f, 0f);
				int num = 0;
				int num2 = 0;
				int num3 = 0;
				int num4 = 0;
				bool flag;
				int num5;
				int num6;
				if (this.GetModelBBox(cDmvtRigidTrans, ref num, ref num2, ref num3, ref num4))
				{
					flag = this.SetBBox((short)num, (short)num2, (short)num3, (short)num4);
					num5 = num3 + num;
					num6 = num4 + num2;
				}
				else
				{
					flag = false;
					num5 = 0;
					num6 = 0;
				}
				CDmvtImage cDmvtImage = null;
				if (flag && num5 > 0 && num6 > 0 && num5 <= img.Width && num6 <= img.Height)
				{
					cDmvtImage = img.Clone();
					flag = this.TrainModel(cDmvtImage, mask, mask);
				}
				if (cDmvtImage != null)
				{
					cDmvtImage.Dispose();
				}
				if (cDmvtRigidTrans != null)
				{
					cDmvtRigidTrans.Dispose();
				}
				return flag;
			}
			return this.Train(img);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Train(CDmvtImage img)
		{
			CDmvtImage cDmvtImage = null;
			void* ptr = this.mModel;
			if (ptr != null)
			{
				Module1.dmvtSubtleMatchModelFree(ptr);
				this.mModel = null;
			}
			if (img == null)
			{
				return false;
			}
			CDmvtRigidTrans cDmvtRigidTrans = new CDmvtRigidTrans();
			cDmvtRigidTrans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0f, 0f, 0f, 0f, 0f);
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			if (this.GetModelBBox(cDmvtRigidTrans, ref num, ref num2, ref num3, ref num4))
			{
				this.SetBBox((short)num, (short)num2, (short)num3, (short)num4);
			}
			int num5 = num3 + num;
			int num6 = num4 + num2;
			bool flag;
			if (num5 <= img.Width && num6 <= img.Height)
			{
				flag = this.PrepareModelMaskImage(img.Width, img.Height);
				cDmvtImage = this.CloneModelMaskImage();
			}
			else
			{
				flag = false;
			}
			CDmvtImage cDmvtImage2;
			if (cDmvtImage != null && flag)
			{
				cDmvtImage2 = img.Clone();
			}
			else
			{
				cDmvtImage2 = null;
				if (cDmvtImage != null)
				{
					cDmvtImage.Dispose();
				}
				cDmvtImage = null;
			}
			if (flag)
			{
				flag = this.TrainModel(cDmvtImage2, cDmvtImage, cDmvtImage);
			}
			if (cDmvtImage2 != null)
			{
				cDmvtImage2.Dispose();
			}
			if (cDmvtImage != null)
			{
				cDmvtImage.Dispose();
			}
			if (cDmvtRigidTrans != null)
			{
				cDmvtRigidTrans.Dispose();
			}
			return flag;
		}

		public CDmvtImage CloneFeatureImage()
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			CDmvtImage cDmvtImage = null;
			this.GetBoundaryBox(out num, out num2, out num3, out num4);
			if (num >= 0 && num2 >= 0 && num3 > 0 && num4 > 0)
			{
				byte[] array = new byte[num4 * num3];
				if (this.CopyFeatureImage(array))
				{
					cDmvtImage = new CDmvtImage();
					cDmvtImage.FromRawData(num3, num4, num3, array);
				}
			}
			return cDmvtImage;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				int paramSerializingLen = this.GetParamSerializingLen();
				if (paramSerializingLen > 0)
				{
					info.AddValue("ParameterSize", paramSerializingLen);
					byte[] array = new byte[paramSerializingLen];
					if (array != null)
					{
						if (!this.ParamSerializing(array))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameter", array, array.GetType());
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
					byte[] array2 = new byte[modelSerializingLen];
					if (array2 != null)
					{
						if (!this.ModelSerializing(array2))
							throw new SerializationException("the model cannot be serialized");
						info.AddValue("ShapeModel", array2, array2.GetType());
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

		public CDmvtSubtleMatch()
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
			dx.GetOffset(out valueX, out valueY, out valueTheta);
			float offsetX = valueX;
			dy.GetOffset(out valueX, out valueY, out valueTheta);
			float offsetY = valueY;
			dtheta.GetOffset(out valueX, out valueY, out valueTheta);
			this.mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC, offsetX, offsetY, valueTheta, centerX, centerY);
			CDmvtImage maskHandle = this.GetMaskHandle(gray, this.mTrans);
			int num = default(int);
			int num2 = default(int);
			int bh = default(int);
			int bw = default(int);
			bool flag;
			if (this.GetBBox(this.mTrans, ref num2, ref num, ref bh, ref bw))
			{
				flag = this.SetBBox((short)num2, (short)num, (short)bh, (short)bw);
			}
			else
			{
				flag = false;
			}
			List<CDmvtRoi> list = null;
			if (maskHandle != null && flag)
			{
				list = this.GetSearchRoiHandle();
			}
			else
			{
				flag = false;
			}
			if (list != null && flag)
			{
				if (list.Count > 0)
				{
					flag = this.Execute(gray, maskHandle, this.mTrans);
				}
				else
				{
					flag = false;
				}
			}
			return flag;
		}

		private unsafe void ReleaseResources()
		{
			void* bbox = this.mBbox;
			if (bbox != null)
			{
				Module1.dmvtBBoxFree(bbox);
				this.mBbox = null;
			}
			void* model = this.mModel;
			if (model != null)
			{
				Module1.dmvtSubtleMatchModelFree(model);
				this.mModel = null;
			}
			void* param = this.mParam;
			if (param != null)
			{
				Module1.dmvtSubtleMatchParamFree(param);
				this.mParam = null;
			}
			CDmvtRigidTrans trans = this.mTrans;
			if (trans != null)
			{
				trans.Dispose();
				this.mTrans = null;
			}
			void* output = this.mOutput;
			if (output != null)
			{
				Module1.dmvtSubtleMatchOutputFree(output);
				this.mOutput = null;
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
