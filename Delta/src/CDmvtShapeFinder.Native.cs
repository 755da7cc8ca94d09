using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Delta
{
	public partial class CDmvtShapeFinder
	{
		/// <summary>
		/// Creates the native param block, box and output; throws when one cannot be made, so that
		/// the constructors release what was made.
		/// </summary>
		private unsafe void Initialize()
		{
			mParam = Module1.dmvtRSFParamCreate();
			mBbox = Module1.dmvtBBoxCreate();
			mOutput = Module1.dmvtRSFOutputCreate();
			mTrans = new CDmvtRigidTrans();
			if ((mParam == null) || (mBbox == null) || (mOutput == null))
			{
				throw new OutOfMemoryException();
			}
		}
		/// <summary>
		/// Reads back what GetObjectData wrote; a missing key keeps the default of Initialize.
		/// </summary>
		protected CDmvtShapeFinder(SerializationInfo info, StreamingContext context)
		{
			Boolean init_ft = false;
			try
			{
				Initialize();
				List<String> names = CloneSerializeInfo(info);
				if ((names.IndexOf("ParameterSize") > -1) && (names.IndexOf("Parameter") > -1))
				{
					ParamDeSerializing(info.GetInt32("ParameterSize"), info.GetValue("Parameter", typeof(Byte[])) as Byte[]);
				}
				if ((names.IndexOf("ModelSize") > -1) && (names.IndexOf("ShapeModel") > -1))
				{
					ModelIsValid = ModelDeSerializing(info.GetInt32("ModelSize"), info.GetValue("ShapeModel", typeof(Byte[])) as Byte[]);
				}
				if (names.IndexOf("ModelRectW") > -1)
				{
					SetModelRect(info.GetInt32("ModelRectX"), info.GetInt32("ModelRectY"), info.GetInt32("ModelRectW"), info.GetInt32("ModelRectH"));
				}
				if (names.IndexOf("DefectThreshold") > -1)
				{
					mDefectThreshold = info.GetInt32("DefectThreshold");
				}
				DeSerializeAlgoBaseData(info, context);
				DeSerializeModelBaseData(info, context);
				DeSerializeRegisterOutput(info, context);
				init_ft = true;
			}
			finally
			{
				if (!init_ft)
				{
					Dispose(true);
				}
			}
		}
		private unsafe Boolean SetBBox(Int16 x, Int16 y, Int16 w, Int16 h)
		{
			return (Module1.dmvtBBoxSet(mBbox, x, y, w, h) == 1);
		}
		private unsafe int GetParamSerializingLen()
		{
			return Module1.dmvtRSFParamGetSerializingLen(mParam);
		}
		private unsafe Boolean ParamDeSerializing(int len, Byte[] input)
		{
			if ((input == null) || (len <= 0) || (input.Length < len))
			{
				return false;
			}
			fixed (byte* buf = input)
			{
				return (Module1.dmvtRSFParamDeSerializing(mParam, len, (sbyte*)buf) == 1);
			}
		}
		private unsafe int GetModelSerializingLen()
		{
			return Module1.dmvtRSFModelGetSerializingLen(mModel);
		}
		private unsafe Boolean ModelSerializing(Byte[] output)
		{
			int len = GetModelSerializingLen();
			if ((output == null) || (len <= 0) || (output.Length < len))
			{
				return false;
			}
			fixed (byte* buf = output)
			{
				return (Module1.dmvtRSFModelSerializing(mModel, (sbyte*)buf) == 1);
			}
		}
		/// <summary>
		/// Replaces the model with the one the bytes hold; false, keeping the model, when they hold
		/// none.
		/// </summary>
		private unsafe Boolean ModelDeSerializing(int len, Byte[] input)
		{
			void* model = null;
			if ((input != null) && (len > 0) && (input.Length >= len))
			{
				fixed (byte* buf = input)
				{
					model = Module1.dmvtRSFModelDeSerializing(len, (sbyte*)buf);
				}
			}
			if (model == null)
			{
				return false;
			}
			Module1.dmvtRSFModelFree(mModel);
			mModel = model;
			return true;
		}
		/// <summary>
		/// Trains the model from the model crop img, its mask and pattern (edge points only where the
		/// pattern is not 0), placed at the model rectangle. A failure leaves no model.
		/// </summary>
		private unsafe Boolean TrainModel(CDmvtImage img, CDmvtImage img_mask, CDmvtImage pattern_img)
		{
			void* model = null;
			if (img != null)
			{
				model = Module1.dmvtRSFTrainModel(img.GetHandle(), (img_mask != null) ? img_mask.GetHandle() : null,
					(pattern_img != null) ? pattern_img.GetHandle() : null, mParam);
			}
			if (model != null)
			{
				Module1.dmvtRSFModelSetPos(model, mModelRect.mLeftTopX, mModelRect.mLeftTopY, mModelRect.mWidth, mModelRect.mHeight);
			}
			Module1.dmvtRSFModelFree(mModel);
			mModel = model;
			ModelIsValid = (model != null);
			return ModelIsValid;
		}
		/// <summary>
		/// Finds the model in gray inside the box where mask is not 0. With no valid model the run
		/// fails and the output is emptied.
		/// </summary>
		private unsafe Boolean Execute(CDmvtImage gray, CDmvtImage mask)
		{
			return (Module1.dmvtRunRSF(gray.GetHandle(), mask.GetHandle(), mBbox, mParam, ModelIsValid ? mModel : null, mOutput) == 1);
		}
		public unsafe int GetElemNum()
		{
			return Module1.dmvtRSFOutputGetNum(mOutput);
		}
		private unsafe Boolean GetElem(int idx, ref float x, ref float y, ref float ox, ref float oy, ref float angle,
			ref float score, ref float scale, ref float distance)
		{
			return (Module1.dmvtRSFOutputGetElem(mOutput, idx, ref x, ref y, ref ox, ref oy, ref angle, ref score, ref scale, ref distance) == 1);
		}
		private unsafe Boolean GetAngleRange(ref float min, ref float max)
		{
			return (Module1.dmvtRSFParamGetAngleThreshold(mParam, ref min, ref max) == 1);
		}
		private unsafe Boolean GetRotateCenter(ref Boolean enable, ref float x, ref float y)
		{
			int enable_val = 0;
			if (Module1.dmvtRSFParamGetRotateCenter(mParam, ref enable_val, ref x, ref y) == 1)
			{
				enable = (enable_val != 0);
				return true;
			}
			return false;
		}
		private unsafe float GetEdgeThreshold()
		{
			float value = 0.0f;
			Module1.dmvtRSFParamGetEdgeThreshold(mParam, ref value);
			return value;
		}
		private unsafe Boolean ExtractModelEdge(CDmvtImage img, CDmvtImage img_mask)
		{
			return (Module1.dmvtRSFExtractModelEdge(img.GetHandle(), img_mask.GetHandle(), mBbox, mParam, mOutput) == 1);
		}
		private unsafe Point[] GetModelEdgeXY()
		{
			Point[] points = new Point[Module1.dmvtRSFOutputGetEdgeNum(mOutput)];
			for (int i = 0; i < points.Length; i++)
			{
				int x = 0, y = 0;
				Module1.dmvtRSFOutputGetEdge(mOutput, i, ref x, ref y);
				points[i] = new Point(x, y);
			}
			return points;
		}
		/// <summary>
		/// Places the model's edge points by match idx of the last Execute in gray, and tells of each
		/// whether an edge lies within InspectionDeviationThresh of it.
		/// </summary>
		public unsafe Boolean ContourInspection(CDmvtImage gray, int idx, List<CDmvtContourInfo> out_list)
		{
			if ((gray == null) || (out_list == null))
			{
				return false;
			}
			out_list.Clear();
			Module1.dmvtRSFContourInspectionFreeOutput(mContourInspectionOutput);
			mContourInspectionOutput = Module1.dmvtRSFContourInspection(gray.GetHandle(), mParam, mModel, mOutput, idx);
			if (mContourInspectionOutput == null)
			{
				return false;
			}
			for (int i = 0; i < Module1.dmvtRSFContourInspectionGetNum(mContourInspectionOutput); i++)
			{
				int x = 0, y = 0, exist = 0;
				if (Module1.dmvtRSFContourInspectionGetElem(mContourInspectionOutput, i, ref x, ref y, ref exist) == 1)
				{
					out_list.Add(new CDmvtContourInfo(x, y, exist != 0));
				}
			}
			return true;
		}
	}
}
