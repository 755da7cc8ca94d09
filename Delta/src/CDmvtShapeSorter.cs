/*
 * Wraps a native shape-sorting algorithm. CDmvtShapeSorter keeps a list of CDmvtShapeFinder
 * objects and registers each one's parameters and model with native handles through
 * SetRegisterModel. Execute sets the reference transform in mTrans, then builds the mask, bounding
 * box and search ROI list before it calls the core search; CloneOutput then copies the results
 * into CDmvtShapeSorterOutput records. Native handles are never serialized: GetObjectData and the
 * deserializing constructor move the parameter bytes, model bytes, base-class data and each finder
 * as named entries. ReleaseAllResource frees every handle and the finder list on Dispose.
 */
using System;
using System.Collections.Generic;


using System.IO;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Delta
{
	/// <summary>
	/// Holds one sorted match as floats: position, angle, overall and per-axis scale, score,
	/// distance, model id and an OriX/OriY pair. Outside this assembly only OriX and OriY can be
	/// changed, because every other setter is internal.
	/// </summary>
	[Serializable]
	public class CDmvtShapeSorterOutput
	{
		
		private float mPosX;

		
		private float mPosY;

		
		private float mAngle;

		
		private float mScale;

		
		private float mScale_x;

		
		private float mScale_y;

		
		private float mScore;

		
		private float mDist;

		
		private float mModel_id;

		
		private float mOriPosX;

		
		private float mOriPosY;

		/// <summary>
		/// Arguments arrive as x, y, angle, scale, scale_x, scale_y, score, dist, model_id, ox, oy
		/// and are stored unchanged, so callers must keep this positional order.
		/// </summary>
		public CDmvtShapeSorterOutput(float x, float y, float angle, float scale, float scale_x, float scale_y, float score, float dist, float model_id, float ox, float oy)
		{
			this.mPosX = x;
			this.mPosY = y;
			this.mDist = dist;
			this.mAngle = angle;
			this.mScore = score;
			this.mScale = scale;
			this.mScale_x = scale_x;
			this.mScale_y = scale_y;
			this.mOriPosX = ox;
			this.mOriPosY = oy;
			this.mModel_id = model_id;
		}

		public float ModelID
		{
			get { return mModel_id; }
			internal set { mModel_id = value; }
		}

		public float ScaleX
		{
			get { return mScale_x; }
			internal set { mScale_x = value; }
		}

		public float ScaleY
		{
			get { return mScale_y; }
			internal set { mScale_y = value; }
		}

		public float Scale
		{
			get { return mScale; }
			internal set { mScale = value; }
		}

		public float Score
		{
			get { return mScore; }
			internal set { mScore = value; }
		}

		public float Angle
		{
			get { return mAngle; }
			internal set { mAngle = value; }
		}

		public float Distance
		{
			get { return mDist; }
			internal set { mDist = value; }
		}

		public float X
		{
			get { return mPosX; }
			internal set { mPosX = value; }
		}

		public float Y
		{
			get { return mPosY; }
			internal set { mPosY = value; }
		}

		public float OriX
		{
			get { return mOriPosX; }
			set { mOriPosX = value; }
		}

		public float OriY
		{
			get { return mOriPosY; }
			set { mOriPosY = value; }
		}
	};

	[Serializable]
	public partial class CDmvtShapeSorter : CDmvtAlgoBase
	{
		/// <summary>
		/// These four pointers are native handles for the bounding box, the sorter parameters, the
		/// output and the registered model. Because they are NonSerialized, only the byte entries
		/// written by GetObjectData carry state across serialization, and ReleaseAllResource frees
		/// each one.
		/// </summary>
		[NonSerialized]
		unsafe private void*  mBbox;

		[NonSerialized]
		unsafe private void*  mParam;

		[NonSerialized]
		unsafe private void* mOutput;

		[NonSerialized]
		unsafe private void* mModel;

		/// <summary>
		/// Rigid transform that Execute configures with SetRefSource before it builds the mask and
		/// bounding box; while it is null, both Execute overloads return false.
		/// </summary>
		[NonSerialized]
		private CDmvtRigidTrans mTrans;

		/// <summary>
		/// The registered finders are not serialized directly; SerializeRegisterResult writes them
		/// element by element. List order is the order in which SetRegisterModel registers them.
		/// </summary>
		[NonSerialized]
		private List<CDmvtShapeFinder> mShapeFinderList;

		/// <summary>
		/// Frees the native model if one exists and always leaves mModel null, so a second call
		/// does nothing.
		/// </summary>
		unsafe private void ReleaseModel()
		{
			if (mModel != null)
			{ 
				Module1.dmvtShapeSorterModelFree(mModel);
			}

			mModel = null;
		}

		/// <summary>
		/// Removes the native parameter entry at idx; returns true only when the native call
		/// returns 1.
		/// </summary>
		unsafe private bool ParamDelete(int idx)
		{
			return (Module1.dmvtShapeSorterParamDelete(idx, mParam) == 1);
		}

		/// <summary>
		/// Disposes every finder that implements IDisposable and then drops the list, so afterwards
		/// GetShapeFinderNum returns 0 and ModelIsValid is false.
		/// </summary>
		private void ReleaseRegisterResult()
		{
			if (mShapeFinderList != null)
			{ 
				int i;

				for (i=0; i<mShapeFinderList.Count; i++)
				{  
					IDisposable disposable = mShapeFinderList[i] as IDisposable;

					if (disposable != null)
					{ 
						disposable.Dispose();
					}
				}

				IDisposable disposableList = mShapeFinderList as IDisposable;

				if (disposableList != null)
				{ 
					disposableList.Dispose();
				}
			}

			mShapeFinderList = null;
		}

		private Byte[] FileToByteArray(string name)
		{
			FileStream fileStream;
			BinaryReader binaryReader;
			Byte[]  data = null;

			if (File.Exists(name))
			{ 
				fileStream = new FileStream(name, FileMode.Open, FileAccess.Read);
				binaryReader = new BinaryReader(fileStream);

				FileInfo fi = new FileInfo(name);
				long len = fi.Length;
				data  = binaryReader.ReadBytes((int)len);

				fileStream.Close();
				fileStream.Dispose();
				binaryReader.Close();
			}

			return data;
		}

		/// <summary>
		/// Appends the finder's native parameter block to mParam; a null finder or a native result
		/// other than 1 gives false.
		/// </summary>
		unsafe private bool ParamAdd(CDmvtShapeFinder shape)
		{
			if (shape != null)
			{ 
				if (Module1.dmvtShapeSorterParamAdd(shape.GetParamPtr(), mParam) == 1)
				{ 
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Turns an object into BinaryFormatter bytes. Per-finder serialization uses it, and so do
		/// the deep copies in DeleteShapeFinder, paired with DeSerializingShapeFinderClass. Null
		/// input yields null.
		/// </summary>
		private Byte[] ObjectToByteArray(Object _Object)
		{
			if (_Object != null)
			{ 
				MemoryStream _MemoryStream = new MemoryStream();
				BinaryFormatter _BinaryFormatter = new BinaryFormatter();

				_BinaryFormatter.Serialize(_MemoryStream, _Object);
				return _MemoryStream.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Rebuilds a finder from bytes produced by ObjectToByteArray, reading from position 0;
		/// null input yields null.
		/// </summary>
		private CDmvtShapeFinder DeSerializingShapeFinderClass(Byte[] input)
		{
			if (input != null)
			{ 
				MemoryStream _MemoryStream = new MemoryStream(input);
				BinaryFormatter _BinaryFormatter = new BinaryFormatter();

				_MemoryStream.Position = 0;
				return (CDmvtShapeFinder)_BinaryFormatter.Deserialize(_MemoryStream);
			}

			return null;
		}

		private CDmvtShapeFinder DeSerializingShapeFinderClass(string name)
		{
			FileStream fileStream = new FileStream(name, FileMode.Open);
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			CDmvtShapeFinder finder = (CDmvtShapeFinder)binaryFormatter.Deserialize(fileStream);
			fileStream.Close();
			return finder;
		}

		/// <summary>
		/// Runs the search with a reference transform assembled from separate sources: the X offset
		/// from dx, the Y offset from dy and the angle from dtheta. gray, dx, dy, dtheta and mTrans
		/// are required, otherwise the result is false; cx and cy are optional.
		/// </summary>
		public bool Execute(CDmvtImage gray, CDmvtRigidTrans cx, CDmvtRigidTrans cy, CDmvtRigidTrans dx, CDmvtRigidTrans dy, CDmvtRigidTrans dtheta)
		{
			bool _ret;
			List<CDmvtRoi> roiList;
			CDmvtImage mask;
			float _posx, _posy, _dx, _dy, _dth, _cx, _cy;
			int  _col, _row, _w, _h;

			_dx = _dy = _cx = _cy = _dth = 0.0f;
			_col = _row = _w = _h = 0;
			_posx = _posy = _cx = _cy = 0.0f;

			roiList = null;

			if ((dx != null) && (dy != null) && (gray != null) && (mTrans != null) && (dtheta != null))
			{ 
				// X, Y Coordinate of Reference Source
				GetSearchROICenter(ref _cx, ref _cy);

				// The rotation center starts at the search ROI center. A given cx replaces only
				// its X and a given cy only its Y; each takes its ROI center in DIFFERENCE_SRC
				// mode and its rotation center otherwise.
				if (cx != null)
				{ 
					if (cx.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
					{ 
						cx.GetRoiCenter(out _posx, out _posy);
					}
					else
					{ 
						cx.GetRotateCenter(out _posx, out _posy);
					}

					_cx = _posx; 
				}

				if (cy != null)
				{ 
					if (cy.GetReferenceMode() == DMVT_REF_MODE.DIFFERENCE_SRC)
					{ 
						cy.GetRoiCenter(out _posx, out _posy);
					}
					else
					{ 
						cy.GetRotateCenter(out _posx, out _posy);
					}

					_cy = _posy; 
				}

				// Position offset of motion object. NOTE: This value is base on the same source.
				dx.GetOffset(out _posx, out _posy, out _dth);
				// Only the X component of dx's offset and the Y component of dy's offset are kept.
				// _dth is overwritten by each GetOffset call, so only dtheta's angle reaches
				// SetRefSource.
				_dx = _posx;

				dy.GetOffset(out _posx, out _posy, out _dth);
				_dy = _posy;

				dtheta.GetOffset(out _posx, out _posy, out _dth); 

				// Example: a dx offset of (5, 2), a dy offset of (1, -3) and a dtheta angle of 10
				// give SetRefSource(DIFFERENCE_SRC, 5, -3, 10, _cx, _cy).
				mTrans.SetRefSource(DMVT_REF_MODE.DIFFERENCE_SRC, _dx, _dy, _dth, _cx, _cy);
				mask = GetMaskHandle(gray, mTrans);

				// The bounding box from GetBBox is narrowed to short before SetBBox, so each value
				// must fit in 16 bits. Any failure from here on makes the result false and skips
				// the search.
				if (GetBBox(mTrans, ref _col, ref _row, ref _w, ref _h))
				{
					_ret = SetBBox((short)_col, (short)_row, (short)_w, (short)_h);
				}
				else
				{
					_ret = false;
				}

				if ((mask != null) && (_ret))
				{
					roiList = GetSearchRoiHandle();
				}
				else
				{
					_ret = false;
				}

				if ((roiList != null) && (_ret))
				{
					// An empty search ROI list gives false without searching; the search itself is
					// the two-argument Execute overload, called with the mask.
					if (roiList.Count > 0)
					{
						_ret = Execute(gray, mask);
					}
					else
					{
						_ret = false;
					}
				}

				return _ret;
			}

			return false;
		}

		
		/// <summary>
		/// Same pipeline with a single transform. A non-null in_trans is applied to mTrans through
		/// SetRigidTrans, and if that fails the result is false. A null in_trans resets mTrans to
		/// SAME_SRC with zero offsets, angle and center. mTrans is used in both cases.
		/// </summary>
		public bool Execute(CDmvtImage gray, CDmvtRigidTrans in_trans)
		{
			bool _ret;
			List<CDmvtRoi>  roiList;
			CDmvtImage mask;
			int  _col, _row, _w, _h;
			CDmvtRigidTrans _trans, _inst;

			_col = _row = _w = _h = 0;
			roiList = null;

			if (gray != null)
			{ 
				_inst = mTrans;

				if (_inst != null)
				{ 
					if (in_trans != null)
					{ 
						if (!SetRigidTrans(in_trans, _inst))
						{ 
							return false;
						}

						_trans = mTrans;
					}
					else
					{ 
						_inst.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f );
						_trans = mTrans;
					}

					mask = GetMaskHandle(gray, _trans);

					// As in the other overload, the bounding box, the mask and a non-empty ROI
					// list must all succeed before the search runs.
					if (GetBBox(_trans, ref _col, ref _row, ref _w, ref _h))
					{
						_ret = SetBBox((short)_col, (short)_row, (short)_w, (short)_h);
					}
					else
					{
						_ret = false;
					}

					if ((mask != null) && (_ret))
					{
						roiList = GetSearchRoiHandle();
					}
					else
					{
						_ret = false;
					}

					if ((roiList != null) && (_ret))
					{
						if (roiList.Count > 0)
						{
							_ret = Execute(gray, mask);
						}
						else
						{
							_ret = false;
						}
					}

					return _ret;
				}
			}

			return false;
		}

		/// <summary>
		/// Writes the native parameter block into output, which must hold at least
		/// GetParamSerializingLen bytes. The native serializer fills the buffer returned by
		/// Module1.wi for that size. Marshal.Copy moves it into output, and once obtained the
		/// buffer is released with Marshal.FreeHGlobal on every path. Returns false for null
		/// output, zero size or a native result other than 1.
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
						if (Module1.dmvtShapeSorterParamSerializing(mParam, pDest) == 1)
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

		/// <summary>
		/// The managed criteria enum is cast straight to the native enum, so their numeric values
		/// must stay aligned; returns true only when the native setter returns 1.
		/// </summary>
		unsafe private bool SetSortCriteria(CDMVT_SHAPE_SORTING_CRITERIA type)
		{
			return (Module1.dmvtShapeSorterParamSetSortCriteria(mParam, (en_DMVT_RSF_SORTING_CRITERIA)type) == 1);
		}

		private void SerializingShapeFinderClass(CDmvtShapeFinder finder, string name)
		{
			FileStream fileStream = new FileStream(name, FileMode.Create);
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Serialize(fileStream, finder);
			fileStream.Flush();
			fileStream.Close();
			fileStream.Dispose();
		}

		/// <summary>
		/// Writes the finder count under ShapeSortRegisterDataSize and each finder's bytes under
		/// ShapeSorterElem_ plus its index; two finders give ShapeSorterElem_0 and
		/// ShapeSorterElem_1. A null element produces no entry. DeSerializeRegisterResult reads the
		/// same keys.
		/// </summary>
		private void SerializeRegisterResult(SerializationInfo info, StreamingContext context)
		{
			int i;
			string _str;
			Byte[] data;
			int numberOfShapeFinder;

			if (mShapeFinderList != null)
			{
				numberOfShapeFinder = mShapeFinderList.Count;
			}
			else
			{
				numberOfShapeFinder = 0;
			}

			info.AddValue("ShapeSortRegisterDataSize", numberOfShapeFinder);

			if (numberOfShapeFinder > 0)
			{
				for (i=0; i<numberOfShapeFinder; i++)
				{
					_str = "ShapeSorterElem_" + Convert.ToString(i);
					data = ObjectToByteArray(GetShapeFinder(i));

					if (data != null)
					{ 
						info.AddValue(_str, data, data.GetType());
					}
				}
			}
		}

		/// <summary>
		/// Reads the keys written by SerializeRegisterResult and rebuilds the finder list in index
		/// order. A count of zero leaves the list null. The empty data array only supplies the
		/// byte-array type for GetValue.
		/// </summary>
		private void DeSerializeRegisterResult(SerializationInfo info, StreamingContext context)
		{
			int i;
			string _str;
			Byte[] result;
			int numberOfShapeFinder;
			Byte[] data = new Byte[0];

			if (data != null)
			{ 
				numberOfShapeFinder = (int)info.GetValue("ShapeSortRegisterDataSize", 0.GetType());

				if (numberOfShapeFinder > 0)
				{ 
					mShapeFinderList = new List<CDmvtShapeFinder>();

					for (i=0; i<numberOfShapeFinder; i++)
					{ 
						_str = "ShapeSorterElem_" + Convert.ToString(i);
						result = info.GetValue(_str, data.GetType()) as Byte[];

						if (result != null)
						{ 
							mShapeFinderList.Add(DeSerializingShapeFinderClass(result));
						}
					}

					// Registration runs once, after all finders are restored, because
					// SetRegisterModel rebuilds the parameters and the model from the whole list.
					SetRegisterModel();
				}
				else
				{ 
					mShapeFinderList = null;
				}
			}
		}

		/// <summary>
		/// bThrow becomes true only after Initialize returns. If Initialize throws, the finally
		/// block runs base.Dispose(true) before the exception leaves the constructor.
		/// </summary>
		public CDmvtShapeSorter()
		{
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

		/// <summary>
		/// Restores an instance from the entries written by GetObjectData. After Initialize, the
		/// parameter bytes (ParameterSize/Parameter) and model bytes (ModelSize/ShapeModel) are
		/// applied only when their keys exist and the size is positive; the base-class data and the
		/// finders follow.
		/// </summary>
		protected CDmvtShapeSorter(SerializationInfo info, StreamingContext context)
		{
			bool bThrow = false;

			try
			{ 
				int dataSize;
				Byte[] data;
				Byte[] result;
				List<string>  SerializeMemberList;
				Byte[] _dummy = new Byte[0];
				data = null;

				// The member names are collected first so that each optional key is checked with
				// IndexOf, and GetValue is called only for names that were actually written.
				SerializeMemberList = CloneSerializeInfo(info);
				this.Initialize();

				if (_dummy != null)
				{ 
					if (SerializeMemberList != null)
					{
						if (SerializeMemberList.IndexOf("ParameterSize") > -1)
						{
							dataSize = (int)info.GetValue("ParameterSize", 0.GetType());

							if (dataSize > 0)
							{
								if (SerializeMemberList.IndexOf("Parameter") > -1)
								{
									result = info.GetValue("Parameter", _dummy.GetType()) as Byte[];
									ParamDeSerializing(dataSize, result);
								}
							}
						}

						if (SerializeMemberList.IndexOf("ModelSize") > -1)
						{ 
							dataSize = (int)info.GetValue("ModelSize", 0.GetType());

							if (dataSize > 0)
							{
								if (SerializeMemberList.IndexOf("ShapeModel") > -1)
								{
									data = info.GetValue("ShapeModel", _dummy.GetType()) as Byte[];
									ModelDeSerializing(dataSize, data);
								}
							}
						}

						DeSerializeAlgoBaseData(info, context);
						// Finders come last because DeSerializeRegisterResult calls
						// SetRegisterModel, which releases mModel and rebuilds the native
						// registration from the restored finders.
						DeSerializeRegisterResult(info, context);
					}
				}

				if (SerializeMemberList != null)
				{ 
					IDisposable disposable = SerializeMemberList as IDisposable;

					if (disposable != null)
					{ 
						disposable.Dispose();
					}
				}

				// Any exception before this point makes the finally block call Dispose(true),
				// which frees whatever Initialize or the restore steps created.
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
		/// True only when ModelIsValid holds and PrepareExecuteIsReady also reports ready;
		/// ModelIsValid is checked first.
		/// </summary>
		public virtual bool IsReadyExecute
		{
			get
			{
				if ((ModelIsValid) && (this.PrepareExecuteIsReady()))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// False for a null or empty list, or when any entry is null or reports an invalid model;
		/// true only when every registered finder is valid.
		/// </summary>
		public virtual bool ModelIsValid
		{ 
			get
			{ 
				int i, _count;
				CDmvtShapeFinder objShapeFinder;

				if (mShapeFinderList != null)
				{ 
					_count = mShapeFinderList.Count;

					if (_count > 0)
					{
						for (i=0; i<_count; i++)
						{
							objShapeFinder = GetShapeFinder(i);

							if (objShapeFinder == null)
							{ 
								return false;
							}

							if (!objShapeFinder.ModelIsValid)
							{ 
								return false;
							}
						}

						return true;
					}
					else
					{ 
						return false;
					}
				}
				else
				{ 
					return false;
				}
			}
		}

		/// <summary>
		/// Stores state under fixed keys that the deserializing constructor reads. A size of 0 is
		/// written when there is nothing to store, so the reader skips the bytes. A failing native
		/// serializer throws SerializationException. The base-class data and the finders are
		/// written last.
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
					info.AddValue("ParameterSize", len);
					output = new Byte[len];

					if (output != null)
					{ 
						if (!ParamSerializing(output))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameter", output, output.GetType());
					}
				}
				else
				{
					info.AddValue("ParameterSize", 0);
				}

				len = GetModelSerializingLen();

				if (len > 0)
				{
					info.AddValue("ModelSize", len);
					output = new Byte[len];

					if (output != null)
					{ 
						if (!ModelSerializing(output))
							throw new SerializationException("the model cannot be serialized");
						info.AddValue("ShapeModel", output, output.GetType());
					}
				}
				else
				{
					info.AddValue("ModelSize", 0);
				}

				SerializeAlgoBaseData(info, context);
				SerializeRegisterResult(info, context);
			}
		}

		/// <summary>
		/// Write-only. PropertyChanged fires only when the native setter accepts the value by
		/// returning 1, so a rejected value raises no notification.
		/// </summary>
		unsafe public int ObjectDistance
		{
			set
			{
				if (Module1.dmvtShapeSorterParamSetObjectDistance(mParam, value) == 1)
				{
					OnPropertyChanged("ObjectDistance");
				}
			}
		}

		/// <summary>
		/// Rules of Sort criteria.
		/// </summary>
		public CDMVT_SHAPE_SORTING_CRITERIA SortType
		{
			// The native criterion is cast back to the managed enum, which relies on the two enums
			// having matching values.
			get { return (Delta.CDMVT_SHAPE_SORTING_CRITERIA)GetSortCriteria(); }
			set
			{
				if (SetSortCriteria(value))
				{
					OnPropertyChanged("SortType");
				}
			}
		}

		/// <summary>
		/// Copies each native output element into a managed list. Returns null, not an empty list,
		/// when GetElemNum is 0 or less.
		/// </summary>
		public List<CDmvtShapeSorterOutput> CloneOutput()
		{
			int j;
			int numOfOutput;
			List<CDmvtShapeSorterOutput> list;

			numOfOutput = GetElemNum();
			list = null;

			if (numOfOutput > 0)
			{ 
				list = new List<CDmvtShapeSorterOutput>();

				if (list != null)
				{ 
					for (j=0; j<numOfOutput; j++)
					{
						list.Add(GetOutputElem(j));
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Rebuilds the native registration from the finder list. It frees the model and deletes
		/// the parameter entry at index 0 until none remain. Then, for each finder, it adds the
		/// parameters and adds the model at slot j. j counts only successful registrations. A
		/// failed ModifyModel removes the parameter just added, so the two stay aligned: with three
		/// finders where the second fails, slots 0 and 1 hold the first and third. Returns false
		/// for an empty list or any failure, but still registers the rest.
		/// </summary>
		unsafe public bool SetRegisterModel()
		{
			int i, j;
			bool _ret;
			int numOfShapeFinder;

			j = 0;
			numOfShapeFinder = GetShapeFinderNum();
			_ret = true;

			ReleaseModel();

			if (GetParamListNum() > 0)
			{
				do
				{
					ParamDelete(0);
				}
				while (GetParamListNum() > 0);
			}

			if (numOfShapeFinder > 0)
			{
				for (i=0; i<numOfShapeFinder; i++)
				{
					if (ParamAdd(GetShapeFinder(i)))
					{
						if (ModifyModel(j, CDMVT_ALGO_RSF_SORT_TASK_TYPE.ADD, GetShapeFinder(i)))
						{
							j++;
						}
						else
						{
							_ret = false;
							ParamDelete(GetParamListNum() - 1);
						}
					}
					else
					{ 
						_ret = false;
					}
				}
			}
			else
			{ 
				_ret = false;
			}

			return _ret;
		}

		/// <summary>
		/// Appends a new default finder and returns it for the caller to configure; the native
		/// registration stays unchanged until SetRegisterModel runs.
		/// </summary>
		public CDmvtShapeFinder CreateShapeFinder()
		{
			if (mShapeFinderList == null)
			{ 
				mShapeFinderList = new List<CDmvtShapeFinder>();
			}

			if (mShapeFinderList != null)
			{
				mShapeFinderList.Add(new CDmvtShapeFinder());

				if (mShapeFinderList.Count > 0)
				{
					return mShapeFinderList[mShapeFinderList.Count - 1];
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null for a null list or for an index outside 0 to Count-1.
		/// </summary>
		public CDmvtShapeFinder GetShapeFinder(int idx)
		{
			if (mShapeFinderList != null)
			{ 
				if ((idx >= 0) && (idx < mShapeFinderList.Count))
				{
					return mShapeFinderList[idx];
				}
			}

			return null;
		}

		public int GetShapeFinderNum()
		{
			if (mShapeFinderList != null)
			{ 
				return mShapeFinderList.Count;
			}

			return 0;
		}

		/// <summary>
		/// Removes the finder at idx. It builds a new list of deep copies of the others through a
		/// serialize and deserialize round trip, disposes all old finders and re-registers the
		/// copies. Deleting index 1 of three leaves copies of the former 0 and 2 at indices 0 and
		/// 1. Returns true for any valid index even when SetRegisterModel fails, and false
		/// otherwise.
		/// </summary>
		public bool DeleteShapeFinder(int idx)
		{
			if ((idx >= 0) && (idx < GetShapeFinderNum()))
			{
				int i;
				Byte[] deepCopyResult;
				List<CDmvtShapeFinder> newShapeFinderList = new List<CDmvtShapeFinder>();

				for (i=0; i<GetShapeFinderNum(); i++)
				{
					if (i != idx)
					{ 
						deepCopyResult = ObjectToByteArray(GetShapeFinder(i));

						if (deepCopyResult != null)
						{
							newShapeFinderList.Add(DeSerializingShapeFinderClass(deepCopyResult));
						}
					}
				}

				// The copies are taken before this call because it disposes every original finder.
				ReleaseRegisterResult();

				mShapeFinderList = newShapeFinderList;
				SetRegisterModel();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Frees each native handle and disposes mTrans, nulling each one, then releases the model
		/// and the finder list. Handles that are already null are skipped, so a repeated call does
		/// nothing more.
		/// </summary>
		unsafe private void ReleaseAllResource()
		{
			if (mBbox != null)
			{
				Module1.dmvtBBoxFree(mBbox);
				mBbox = null;
			}

			if (mParam != null)
			{ 
				Module1.dmvtShapeSorterParamFree(mParam);
				mParam = null;
			}

			if (mTrans != null)
			{ 
				mTrans.Dispose();
				mTrans = null;
			}

			if (mOutput != null)
			{ 
				Module1.dmvtShapeSorterOutputFree(mOutput);
				mOutput = null;
			}

			ReleaseModel();
			ReleaseRegisterResult();
		}

		/// <summary>
		/// On the disposing path, native resources are freed first, and the finally block still
		/// runs base.Dispose(true) if that throws. The finalizer path (disposing false) reaches
		/// only the base class.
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
