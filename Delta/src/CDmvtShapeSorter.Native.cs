using System;

namespace Delta
{
	public partial class CDmvtShapeSorter
	{
		/// <summary>
		/// Creates the native param block, box and output; the model is made when the first shape
		/// finder is registered. Throws when one cannot be made, so that the constructors release
		/// what was made.
		/// </summary>
		unsafe private void Initialize()
		{
			mParam = Module1.dmvtShapeSorterParamCreate();
			mBbox = Module1.dmvtBBoxCreate();
			mOutput = Module1.dmvtShapeSorterOutputCreate();
			mModel = null;
			mTrans = new CDmvtRigidTrans();

			if ((mParam == null) || (mBbox == null) || (mOutput == null))
			{
				throw new OutOfMemoryException();
			}
		}

		unsafe private bool SetBBox(short x, short y, short w, short h)
		{
			return (Module1.dmvtBBoxSet(mBbox, x, y, w, h) == 1);
		}

		unsafe private int GetParamSerializingLen()
		{
			return Module1.dmvtShapeSorterParamGetSerializingLen(mParam);
		}

		unsafe private bool ParamDeSerializing(int len, Byte[] input)
		{
			if ((input == null) || (len <= 0) || (input.Length < len))
			{
				return false;
			}

			fixed (byte* buf = input)
			{
				return (Module1.dmvtShapeSorterParamDeSerializing(mParam, len, (sbyte*)buf) == 1);
			}
		}

		unsafe private int GetModelSerializingLen()
		{
			return Module1.dmvtShapeSorterModelGetSerializingLen(mModel);
		}

		unsafe private bool ModelSerializing(Byte[] output)
		{
			int len = GetModelSerializingLen();

			if ((output == null) || (len <= 0) || (output.Length < len))
			{
				return false;
			}

			fixed (byte* buf = output)
			{
				return (Module1.dmvtShapeSorterModelSerializing(mModel, (sbyte*)buf) == 1);
			}
		}

		unsafe private bool ModelDeSerializing(int len, Byte[] input)
		{
			void* model = null;

			if ((input != null) && (len > 0) && (input.Length >= len))
			{
				fixed (byte* buf = input)
				{
					model = Module1.dmvtShapeSorterModelDeSerializing(len, (sbyte*)buf);
				}
			}

			if (model == null)
			{
				return false;
			}

			ReleaseModel();
			mModel = model;
			return true;
		}

		unsafe private en_DMVT_RSF_SORTING_CRITERIA GetSortCriteria()
		{
			return Module1.dmvtShapeSorterParamGetSortCriteria(mParam);
		}

		unsafe private int GetParamListNum()
		{
			return Module1.dmvtShapeSorterParamGetListNum(mParam);
		}

		/// <summary>
		/// ADD puts the trained model of finder at idx of the native model, made here when there is
		/// none yet; DELETE removes the model at idx.
		/// </summary>
		unsafe private bool ModifyModel(int idx, CDMVT_ALGO_RSF_SORT_TASK_TYPE task, CDmvtShapeFinder finder)
		{
			if (mModel == null)
			{
				mModel = Module1.dmvtShapeSorterModelCreate();
			}

			return (Module1.dmvtShapeSorterModelModify(mModel, idx, (int)task, (finder != null) ? finder.GetModelPtr() : null) == 1);
		}

		/// <summary>
		/// Finds every registered model in gray inside the box where mask is not 0.
		/// </summary>
		unsafe private bool Execute(CDmvtImage gray, CDmvtImage mask)
		{
			return (Module1.dmvtRunShapeSorter(gray.GetHandle(), mask.GetHandle(), mBbox, mParam, mModel, mOutput) == 1);
		}

		unsafe public int GetElemNum()
		{
			return Module1.dmvtShapeSorterOutputGetNum(mOutput);
		}

		unsafe public CDmvtShapeSorterOutput GetOutputElem(int idx)
		{
			float x, y, angle, scale, scale_x, scale_y, score, dist, model_id, ox, oy;

			x = y = angle = scale = scale_x = scale_y = score = dist = model_id = ox = oy = 0.0f;

			if (Module1.dmvtShapeSorterOutputGetElem(mOutput, idx, ref x, ref y, ref angle, ref scale, ref scale_x, ref scale_y,
				ref score, ref dist, ref model_id, ref ox, ref oy) == 1)
			{
				return new CDmvtShapeSorterOutput(x, y, angle, scale, scale_x, scale_y, score, dist, model_id, ox, oy);
			}

			return null;
		}
	};
}
