using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Delta
{
	public partial class CDmvtSubtleMatch
	{
		/// <summary>
		/// Deserialization constructor: the param block from ParameterSize/Parameter, the trained
		/// model from ModelSize/ShapeModel (which makes the model valid), then the base data. A size
		/// of 0 or a missing key leaves the default.
		/// </summary>
		protected CDmvtSubtleMatch(SerializationInfo info, StreamingContext context)
		{
			bool success = false;
			try
			{
				List<string> names = base.CloneSerializeInfo(info);
				this.Initialize();
				if (names != null)
				{
					int size = names.IndexOf("ParameterSize") > -1 ? info.GetInt32("ParameterSize") : 0;
					if (size > 0 && names.IndexOf("Parameter") > -1)
					{
						this.ParamDeSerializing(size, info.GetValue("Parameter", typeof(byte[])) as byte[]);
					}
					size = names.IndexOf("ModelSize") > -1 ? info.GetInt32("ModelSize") : 0;
					if (size > 0 && names.IndexOf("ShapeModel") > -1)
					{
						this.ModelDeSerializing(size, info.GetValue("ShapeModel", typeof(byte[])) as byte[]);
					}
					base.DeSerializeAlgoBaseData(info, context);
					base.DeSerializeModelBaseData(info, context);
				}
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
		/// Creates the native param block and output and the transform; throws when a handle cannot
		/// be made.
		/// </summary>
		private unsafe void Initialize()
		{
			this.mParam = Module1.dmvtSubtleMatchParamCreate();
			this.mOutput = Module1.dmvtSubtleMatchOutputCreate();
			this.mTrans = new CDmvtRigidTrans();
			if (this.mParam == null || this.mOutput == null)
			{
				throw new OutOfMemoryException();
			}
		}

		private unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtSubtleMatchParamGetSerializingLen(this.mParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool ParamDeSerializing(int len, byte[] input)
		{
			return NativeParamBytes.DeSerializing(len, input, (n, buf) => Module1.dmvtSubtleMatchParamDeSerializing(this.mParam, n, buf));
		}

		private unsafe int GetModelSerializingLen()
		{
			return Module1.dmvtSubtleMatchModelGetSerializingLen(this.mModel);
		}

		/// <summary>
		/// Writes the trained model into output, which must hold GetModelSerializingLen bytes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool ModelSerializing(byte[] output)
		{
			int len = this.GetModelSerializingLen();
			if (output == null || len <= 0 || output.Length < len)
			{
				return false;
			}
			fixed (byte* buf = output)
			{
				return Module1.dmvtSubtleMatchModelSerializing(this.mModel, (sbyte*)buf) == 1;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool ModelDeSerializing(int len, byte[] input)
		{
			if (input == null || len <= 0 || input.Length < len)
			{
				return false;
			}
			fixed (byte* buf = input)
			{
				this.mModel = Module1.dmvtSubtleMatchModelDeSerializing(len, (sbyte*)buf);
			}
			base.ModelIsValid = this.mModel != null;
			return base.ModelIsValid;
		}

		/// <summary>
		/// Keeps the crop of img, mask and edge_mask (all of img's size) in the box already set by
		/// SetBBox as the model. The model is valid when training made one.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool TrainModel(CDmvtImage img, CDmvtImage mask, CDmvtImage edge_mask)
		{
			if (img == null || mask == null || edge_mask == null)
			{
				return false;
			}
			this.mModel = Module1.dmvtSubtleMatchTrain(img.GetHandle(), mask.GetHandle(), edge_mask.GetHandle(), this.mBbox);
			base.ModelIsValid = this.mModel != null;
			return base.ModelIsValid;
		}

		/// <summary>
		/// Compares the pixels of gray inside the box where mask is not 0 with the model, which trans
		/// moves onto them.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool Execute(CDmvtImage gray, CDmvtImage mask, CDmvtRigidTrans trans)
		{
			trans.GetOffset(out float dx, out float dy, out float angle);
			trans.GetRotateCenter(out float cx, out float cy);
			return Module1.dmvtRunSubtleMatch(gray.GetHandle(), mask.GetHandle(), this.mBbox, this.mParam, this.mModel, this.mOutput,
				dx, dy, angle, cx, cy) == 1;
		}

		/// <summary>
		/// The native box is made on first use.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool SetBBox(short x, short y, short w, short h)
		{
			if (this.mBbox == null)
			{
				this.mBbox = Module1.dmvtBBoxCreate();
			}
			return Module1.dmvtBBoxSet(this.mBbox, x, y, w, h) == 1;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool GetThreshold(ref byte lower, ref byte upper)
		{
			fixed (byte* l = &lower, u = &upper)
			{
				return Module1.dmvtSubtleMatchParamGetGrayRange(this.mParam, l, u) == 1;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool GetAreaRange(ref uint lower, ref uint upper)
		{
			fixed (uint* l = &lower, u = &upper)
			{
				return Module1.dmvtSubtleMatchParamGetAreaRange(this.mParam, l, u) == 1;
			}
		}

		private unsafe int GetDefectType()
		{
			return Module1.dmvtSubtleMatchParamGetDefectType(this.mParam);
		}

		private unsafe int GetDefectCount()
		{
			return Module1.dmvtSubtleMatchParamGetDefectCount(this.mParam);
		}

		private unsafe byte GetIgnoreEdgeDistance()
		{
			return Module1.dmvtSubtleMatchParamGetIgnoreEdgeDist(this.mParam);
		}

		/// <summary>
		/// The box of the feature image of the last run; false before any run.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool GetBoundaryBox(out int x, out int y, out int w, out int h)
		{
			int bx = 0, by = 0, bw = 0, bh = 0;
			bool result = Module1.dmvtSubtleMatchOutputGetBoundaryBox(this.mOutput, &bx, &by, &bw, &bh) == 1;
			x = bx;
			y = by;
			w = bw;
			h = bh;
			return result;
		}

		/// <summary>
		/// Copies the feature image of the last run (255 on differing pixels) into array, which must
		/// hold exactly its box's bytes.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool CopyFeatureImage(byte[] array)
		{
			if (array == null)
			{
				return false;
			}
			fixed (byte* buf = array)
			{
				return Module1.dmvtSubtleMatchOutputGetFeatureImage(this.mOutput, array.Length, (sbyte*)buf) == 1;
			}
		}

		private unsafe int GetElemSize()
		{
			return Module1.dmvtSubtleMatchOutputGetSize(this.mOutput);
		}

		/// <summary>
		/// Defect idx of the last run; an out-of-range idx gives an element of zeros.
		/// </summary>
		public unsafe CDmvtSubtleMatchElem GetElem(int idx)
		{
			int* v = stackalloc int[7];
			if (Module1.dmvtSubtleMatchOutputGetElem(this.mOutput, idx, v) != 1)
			{
				return default(CDmvtSubtleMatchElem);
			}
			return new CDmvtSubtleMatchElem(v[0], v[1], v[2], v[3], v[4], v[5], v[6]);
		}
	}
}
