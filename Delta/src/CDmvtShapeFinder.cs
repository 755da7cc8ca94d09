/*
 * Wraps a native shape-finding engine whose bounding box, parameter, model, output and
 * contour-inspection handles are held as raw pointers and released together in FreeHandles.
 * Training finds the model bounding box under an identity transform, checks that it fits the
 * image, crops the image, the mask and an optional pattern to it, records it in mModelRect and
 * hands the crops to TrainModel. Execution sets the search box, gets a mask, runs the search,
 * copies each found element into an output list and turns the matches into rigid transforms
 * against the stored register output. Parameter and model blobs, the model rectangle, the register
 * output and the defect threshold are written out through GetObjectData. Property setters forward
 * values to native setters and raise OnPropertyChanged only when the call succeeds.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Delta
{
	[Serializable]
	public partial class CDmvtShapeFinder : CDmvtModelBase
	{
		/// <summary>
		/// Managed only and never passed to the engine; the DefectThreshold setter keeps it at zero
		/// or above, and it is serialized under "DefectThreshold".
		/// </summary>
		private int mDefectThreshold;
		/// <summary>
		/// Native bounding-box handle, freed with dmvtBBoxFree.
		/// </summary>
		[NonSerialized]
		unsafe void* mBbox = null;
		/// <summary>
		/// Native parameter handle that every Module1.dmvtRSFParamSet* call writes into;
		/// GetParamPtr hands it out.
		/// </summary>
		[NonSerialized]
		unsafe void* mParam = null;
		/// <summary>
		/// Native search-output handle, freed with dmvtRSFOutputFree.
		/// </summary>
		[NonSerialized]
		unsafe void* mOutput = null;
		/// <summary>
		/// Native trained-model handle; the private Train overload moves its position with
		/// dmvtRSFModelSetPos.
		/// </summary>
		[NonSerialized]
		unsafe void* mModel = null;
		/// <summary>
		/// Top-left corner and size of the trained model region, set by SetModelRect after a
		/// successful crop and serialized as ModelRectW/H/X/Y.
		/// </summary>
		DMVT_MODEL_RECT mModelRect = new DMVT_MODEL_RECT();
		/// <summary>
		/// Transform that the two-list Execute overload passes to GetBBox to get its search box;
		/// disposed in FreeHandles.
		/// </summary>
		[NonSerialized]
		CDmvtRigidTrans mTrans = null;
		/// <summary>
		/// Reference matches that CalculateRigidTrans subtracts from new results; null means none
		/// have been set or loaded.
		/// </summary>
		[NonSerialized]
		List<CDmvtShapeFinderOutput> mRegOutput = null;
		/// <summary>
		/// Native contour-inspection output, freed with dmvtRSFContourInspectionFreeOutput.
		/// </summary>
		[NonSerialized]
		unsafe void* mContourInspectionOutput = null;
		/// <summary>
		/// Returns the raw handle without transferring ownership; FreeHandles frees it, so a caller
		/// must not keep it past Dispose.
		/// </summary>
		internal unsafe void* GetModelPtr()
		{
			return mModel;
		}
		internal unsafe void* GetParamPtr()
		{
			return mParam;
		}
		/// <summary>
		/// Disposes each stored element and the list itself when they implement IDisposable, then
		/// sets mRegOutput to null, so a second call does nothing.
		/// </summary>
		private void ReleaseRegisterResult()
		{            
			//dispose
			if (mRegOutput!=null)
			{
				for(int i = 0; i < mRegOutput.Count; i ++)
				{
					IDisposable disposable_obj =  mRegOutput[i] as IDisposable;
					if (disposable_obj != null)
					{
						disposable_obj.Dispose();
					} 
				}
				IDisposable disposable_list = mRegOutput as IDisposable;
				if (disposable_list != null)
				{
					disposable_list.Dispose();
				}               
			}
			mRegOutput = null;
			
		}
		/// <summary>
		/// Clamps to [0, 1] before the native call, so 1.5 is sent as 1.0 and -0.2 as 0.0; returns
		/// true only when the native setter reports 1.
		/// </summary>
		private unsafe Boolean SetEdgeThreshold(float value)
		{
			float ft_value;
			if(value > 1.0f)
			{
				ft_value = 1.0f;
			}
			else if(value < 0.0f)
			{
				ft_value = 0.0f;
			}
			else
			{
				ft_value = value;
			}
			return (Module1.dmvtRSFParamSetEdgeThreshold(mParam,ft_value) == 1);
		}
		/// <summary>
		/// Trains from an image, an optional mask and a pattern image. The pattern must match the
		/// image in Pitch and Height, otherwise the result is false. A null image skips all
		/// cropping and calls TrainModel with three nulls.
		/// </summary>
		public Boolean Train(CDmvtImage img,CDmvtImage img_mask,CDmvtImage pattern_img)
		{
			if(img!=null)
			{
				if(pattern_img!=null)
				{
					if((img.Pitch == pattern_img.Pitch) &&
						(img.Height == pattern_img.Height))
					{
						CDmvtImage temp_img = null;
						CDmvtRigidTrans temp_trans = new CDmvtRigidTrans();
						CDmvtImage ret_edm_image;
						CDmvtImage ret_img;
						CDmvtImage ret_pattern_img;
						int LTx=0,LTy=0,Width=0,Height=0;
						temp_trans.SetRefSource(DMVT_REF_MODE.SAME_SRC,0.0f,0.0f,0.0f,
												0.0f,0.0f);
						Boolean ft = false;
						// The model box is computed under an all-zero SAME_SRC transform, and its
						// values are narrowed to Int16 for SetBBox.
						if(this.GetModelBBox(temp_trans,ref LTx,ref LTy,ref Width,ref Height))
						{
							ft = SetBBox((Int16)LTx,(Int16)LTy,(Int16)Width,(Int16)Height);
						}

						if(!ft)
						{
							goto RET_LABEL;
						}

						if(ft)
						{
							int right,bottom;							
							// For example, LTx 10 and Width 100 give right 110, which fails
							// against an image 100 pixels wide, because the box must lie fully
							// inside the image.
							right = Width + LTx;
							bottom = Height + LTy;
							if((right > img.Width)||(bottom>img.Height))
							{
								ft = false;
							}
							else
							{
								// A supplied mask is used only if its Pitch and Height match the
								// image; a null mask falls back to a clone of the model's own mask
								// image.
								ft = PrepareModelMaskImage(img.Width,img.Height);
								if(img_mask!=null)
								{
									if((img.Pitch == img_mask.Pitch)&&(img.Height == img_mask.Height))
									{
										temp_img = img_mask.Clone();
									}
								}
								else
								{
									temp_img = this.CloneModelMaskImage();
								}
							}
						}
RET_LABEL:
						if((temp_img!=null)&&(ft))
						{
							// The full-size mask clone is disposed once its crop exists; the image
							// and pattern are cut with the same rectangle so all three line up.
							ret_edm_image  = temp_img.Cutting(LTx,LTy,Width,Height);
							temp_img.Dispose();
							temp_img = null;
							ret_img = img.Cutting(LTx,LTy,Width,Height);
							ret_pattern_img = pattern_img.Cutting(LTx, LTy, Width, Height);
							SetModelRect(LTx,LTy,Width,Height);
						}
						else
						{
							// A mask cloned before a failed preparation is disposed, not dropped.
							temp_img?.Dispose();
							temp_img = null;
							ret_edm_image = null;
							ret_img = null;
							ret_pattern_img = null;
						}
						if (ft)
						{
							// TrainModel runs only when every step above succeeded; the crops and
							// the temporary transform are disposed afterwards on both the success
							// and failure paths.
							ft = TrainModel(ret_img,ret_edm_image,ret_pattern_img);
						}
						if(ret_img!=null)
						{
							ret_img.Dispose();
							ret_img = null;
						}
						if(ret_edm_image != null)
						{
							ret_edm_image.Dispose();
							ret_edm_image = null;
						}
						if (temp_trans != null)
						{
							temp_trans.Dispose();
							temp_trans = null;
						}						
						if (ret_pattern_img!=null)
						{
							ret_pattern_img.Dispose();
							ret_pattern_img=null;
						}
						return ft;
					}
				}
				return false;
			}
			else
			{
				return TrainModel(null,null,null);
			}
		}
		/// <summary>
		/// Trains from an image and an explicit mask and returns 1 or 0. When the mask is null or
		/// differs from the image in Pitch or Height, it falls back to the single-image overload,
		/// which uses the model's own mask.
		/// </summary>
		public int Train(CDmvtImage img,CDmvtImage img_mask)
		{
			if (img != null)
			{
				if (img_mask != null)
				{
					//check image size
					if ((img.Pitch == img_mask.Pitch)&&(img.Height ==img_mask.Height))
					{
						Boolean ft;
						CDmvtRigidTrans temp_trans = new CDmvtRigidTrans();
						temp_trans.SetRefSource(DMVT_REF_MODE.SAME_SRC,0.0f,0.0f,0.0f,
							0.0f,0.0f);
						CDmvtImage ret_img;
						CDmvtImage ret_edm_image;
						int LTx=0,LTy=0,Width=0,Height=0;
						Boolean is_ok = false;
						if(this.GetModelBBox(temp_trans,ref LTx,ref LTy,ref Width,ref Height))
						{
							is_ok = SetBBox((Int16)LTx,(Int16)LTy,(Int16)Width,(Int16)Height);
						}

						if(is_ok)
						{
							int right,bottom;							
							right = Width + LTx;
							bottom = Height + LTy;
							if((right > img.Width)||(bottom>img.Height))
							{
								ft = false;	
								ret_img = null;
								ret_edm_image = null;
							}
							else
							{
								ret_img  = img.Cutting(LTx,LTy,Width,Height);
								ret_edm_image = img_mask.Cutting(LTx,LTy,Width,Height);
								// Both crops must exist before the model rectangle is recorded as
								// trained input.
								ft = ret_img != null && ret_edm_image != null;
								SetModelRect(LTx,LTy,Width,Height);
							}
						}
						else
						{							
							ft = false;
							ret_img = null;
							ret_edm_image = null;
						}
						if (ret_img != null)
						{
							if (ret_edm_image!=null)
							{
								// TrainModel is called only when both crops exist, with no pattern
								// image; the result of the crop check is kept otherwise.
								ft = TrainModel(ret_img, ret_edm_image,null);
							}                                                       
							ret_img.Dispose();
							ret_img = null;
						}
						if(ret_edm_image!=null)
						{
							ret_edm_image.Dispose();
							ret_edm_image = null;
						}
						if (temp_trans != null)
						{
							temp_trans.Dispose();
							temp_trans = null;
						}
						return (ft ? 1 : 0);

					}
				}
				return this.Train(img);
			}
			return this.Train(img);
		}
		/// <summary>
		/// Trains from an image with a crop of the model's own mask image and returns 1 or 0. A
		/// null image calls TrainModel with three nulls.
		/// </summary>
		public int Train(CDmvtImage img)
		{
			CDmvtImage temp_img = null;
			if (img != null)
			{
				Boolean ft = false;
				CDmvtRigidTrans temp_trans = new CDmvtRigidTrans();
				temp_trans.SetRefSource(DMVT_REF_MODE.SAME_SRC,0.0f,0.0f,0.0f,
					0.0f,0.0f);
				CDmvtImage ret_edm_image;
				CDmvtImage ret_img;
				int LTx=0,LTy=0,Width=0,Height=0;
				Boolean is_ok = false;
				if(this.GetModelBBox(temp_trans,ref LTx,ref LTy,ref Width,ref Height))
				{
					is_ok = SetBBox((Int16)LTx,(Int16)LTy,(Int16)Width,(Int16)Height);					
				}

				// A failed box lookup or SetBBox jumps past mask preparation, leaving temp_img
				// null so the cleanup branch below runs.
				if(!is_ok)
				{
					ft = false;
					goto RET_LABEL;
				}

				if(is_ok)
				{
					int right,bottom;							
					right = Width + LTx;
					bottom = Height + LTy;
					if((right > img.Width)||(bottom>img.Height))
					{
						ft = false;	
						goto RET_LABEL;
					}
					else
					{
						ft = PrepareModelMaskImage(img.Width,img.Height);
						temp_img = this.CloneModelMaskImage();
					}
				}
RET_LABEL:						
				if((temp_img!=null)&&(ft))
				{
					ret_edm_image  = temp_img.Cutting(LTx,LTy,Width,Height);
					temp_img.Dispose();
					temp_img = null;
					ret_img = img.Cutting(LTx,LTy,Width,Height);
					SetModelRect(LTx,LTy,Width,Height);
				}
				else
				{
					// A mask cloned before a failed preparation is disposed, not dropped.
					temp_img?.Dispose();
					temp_img = null;
					ret_edm_image = null;
					ret_img = null;
				}
				if (ft)
				{
					ft = TrainModel(ret_img,ret_edm_image,null);
				}
				if(ret_img!=null)
				{
					ret_img.Dispose();
					ret_img = null;
				}
				if(ret_edm_image != null)
				{
					ret_edm_image.Dispose();
					ret_edm_image = null;
				}
				if (temp_trans != null)
				{
					temp_trans.Dispose();
					temp_trans = null;
				}
				return (ft ? 1 : 0);
			}
			else
			{
				return TrainModel(null,null,null) ? 1 : 0;
			}
		}
		/// <summary>
		/// Runs the normal training, then moves the stored rectangle to (LTx, LTy) with its trained
		/// width and height unchanged and pushes that position into the native model.
		/// </summary>
		private unsafe int Train(CDmvtImage img,int LTx,int LTy)
		{
			if(Train(img) > 0)
			{
				this.SetModelRect(LTx,LTy,mModelRect.mWidth,mModelRect.mHeight);				
				Module1.dmvtRSFModelSetPos(mModel,mModelRect.mLeftTopX,mModelRect.mLeftTopY,mModelRect.mWidth,mModelRect.mHeight);
				return 1;
			}
			else
			{
				return 0;
			}         
		}
		/// <summary>
		/// Orders the two bounds before the native call, so (30, -10) is sent as min -10 and max
		/// 30.
		/// </summary>
		private unsafe Boolean SetAngleRange(float min, float max)
		{
			float tmode_min,tmode_max;
			if (max >= min)
			{
				tmode_max = max;
				tmode_min = min;
			}
			else
			{
				tmode_max = min;
				tmode_min = max;
			}
			return (Module1.dmvtRSFParamSetAngleThreshold(mParam, tmode_min, tmode_max) == 1);
		}
		/// <summary>
		/// Rejects a negative corner or a non-positive size and leaves the stored rectangle
		/// untouched in that case.
		/// </summary>
		private Boolean SetModelRect(int x,int y,int w,int h)
		{
			if ((x < 0) || (y < 0) || (w<= 0) || 
				(h<=0))
			{
				return false;
			}
			mModelRect.mWidth=w;
			mModelRect.mHeight=h;
			mModelRect.mLeftTopX=x;
			mModelRect.mLeftTopY=y;
			return true;
		}
		/// <summary>
		/// Searches within the box that in_trans maps onto. With a null in_trans it defers to the
		/// overload that uses mTrans. Null gray or null lists return false. Both lists are cleared
		/// before anything else, so a failed call leaves them empty or filled only from the native
		/// element count.
		/// </summary>
		public Boolean Execute(CDmvtImage gray,CDmvtRigidTrans in_trans,
			List<CDmvtRigidTrans> out_trans,List<CDmvtShapeFinderOutput> out_list)
		{
			if ((gray!=null)&&(out_list!=null)&&(out_trans!=null))
			{
				int i;
				Boolean ft;
				CDmvtImage mask_image = null;
				int LTx,LTy,Width,Height;
				float sx,sy,t,ox,oy,angle,scale,distance;
				//clear
				if (out_list.Count>0)
				{
					out_list.Clear();
				}
				if (out_trans.Count>0)
				{
					out_trans.Clear();
				}
				LTx=LTy=Width=Height=0;
				sx=sy=t=ox=oy=angle=scale=distance=0.0f;
				if (in_trans!=null)
				{
					// A failed box lookup skips the mask, and the search is not run.
					if (this.GetBBox(in_trans,ref LTx,ref LTy,ref Width,ref Height))
					{
						ft = SetBBox((Int16)LTx,(Int16)LTy,(Int16)Width,(Int16)Height);
					}
					else
					{
						ft = false;
						goto RET_LABEL;
					}
					if ((ft)&&(Width>0)&&(Height>0))
					{
						// A mask is requested only for a box with positive width and height.
						mask_image=this.GetMaskHandle(gray,in_trans);
					}
RET_LABEL:								
					if ((mask_image != null)&&(ft))
					{
						ft = Execute(gray,mask_image);                                
					}
					else
					{
						ft = false;
					}
					// Elements are read whenever the native count is above zero, independent of
					// ft, so the returned flag and the list contents are set separately.
					if (GetElemNum()>0)
					{
						for(i = 0; i < GetElemNum(); i ++)
						{
							
							if(this.GetElem(i,ref sx,ref sy,ref t,ref ox,ref oy,ref angle,ref scale,ref distance))
							{
								out_list.Add(new CDmvtShapeFinderOutput(sx,sy,t,ox,oy,angle,
									scale,distance));
							}
						}
						//输出转化为旋转平移矩阵
						CalculateRigidTrans(out_list,out_trans);
					}
				}
				else
				{
					ft = this.Execute(gray,out_trans,out_list);
				}
				return ft;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Searches within the box that mTrans gives. If no register image is prepared yet,
		/// PrepareExecute sizes it to the gray image first. The mask comes from GetMaskHandle with
		/// no transform.
		/// </summary>
		public Boolean Execute(CDmvtImage gray,List<CDmvtRigidTrans> out_trans,List<CDmvtShapeFinderOutput> out_list)
		{
			if ((gray!=null)&&(out_list!=null)&&(out_trans!=null))
			{
				Boolean ft;                
				CDmvtImage mask_image = null;
				//clear
				if (out_list.Count>0)
				{
					out_list.Clear();
				}
				if (out_trans.Count>0)
				{
					out_trans.Clear();
				}
				int LTx=0,LTy=0,Width=0,Height=0;
				//如果没有注册图像结果则先预注册
				float sx=0.0f,sy=0.0f,t=0.0f,ox=0.0f,oy=0.0f,angle=0.0f,scale=0.0f,distance=0.0f;
				if (this.GetBBox(mTrans, ref LTx, ref LTy, ref Width, ref Height))
				{                    
					if (!RegisterImageIsReady())
					{
						PrepareExecute(gray.Width, gray.Height);
					}
					mask_image = this.GetMaskHandle(gray, null);
					ft = SetBBox((Int16)LTx, (Int16)LTy, (Int16)Width, (Int16)Height);
				}
				else
				{
					ft = false;
				}
				if ((mask_image != null) && (ft))
				{
					ft = this.Execute(gray, mask_image);                                   
				}
				else
				{
					ft = false;
				}
				Int32 i;
				// GetElemNum is called on every loop pass, and each element GetElem fails to read
				// is skipped rather than added as a placeholder.
				if (GetElemNum()>0)
				{
					for(i = 0; i < GetElemNum(); i ++)
					{
							
						if(this.GetElem(i,ref sx,ref sy,ref t,ref ox,ref oy,ref angle,ref scale,ref distance))
						{
							out_list.Add(new CDmvtShapeFinderOutput(sx,sy,t,ox,oy,angle,
								scale,distance));
						}
					}
					//输出转化为旋转平移矩阵
					CalculateRigidTrans(out_list,out_trans);
				}
				return ft;   
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Returns false only when no parameter handle exists; the native call's own result is not
		/// checked, so any other case reports true.
		/// </summary>
		private unsafe Boolean SetRotateCenter(Boolean enable,float x,float y)
		{
			if (mParam == null) return false;
			int enable_val = enable ? 1 : 0;
			Module1.dmvtRSFParamSetRotateCenter(mParam, enable_val, x, y);            
			return true;
		}
		/// <summary>
		/// Copies the native parameter blob into output, which must hold at least
		/// GetParamSerializingLen bytes for Marshal.Copy. The buffer from Module1.wi is released
		/// with Marshal.FreeHGlobal on every exit path through RET_CLEAN.
		/// </summary>
		private Boolean ParamSerializing(Byte[] output)
		{
			unsafe
			{
				sbyte* pointer;
				int len;
				IntPtr handle;
				Boolean ft = false;
				handle = IntPtr.Zero;
				len = this.GetParamSerializingLen();
				if ((output == null) || (len <= 0))
				{
					goto RET_CLEAN;
				}
				handle = Module1.wi((UInt32)len);
				if (handle == IntPtr.Zero)
				{
					goto RET_CLEAN;
				}			
				pointer = (sbyte*)handle.ToPointer();
				if (pointer == null)
				{
					goto RET_CLEAN;
				}
				if (Module1.dmvtRSFParamSerializing(mParam, pointer) == 1)
				{
					ft = true;
					IntPtr source = new IntPtr(pointer);
					System.Runtime.InteropServices.Marshal.Copy(source, output, 0, len);
					goto RET_CLEAN;
				}
				else
				{
					goto RET_CLEAN;
				}
RET_CLEAN:                
				if (handle != IntPtr.Zero)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(handle);
				}
				return ft;
			}
		}
		/// <summary>
		/// Writes the match count under "RegisterOutputSize" and then eight float fields per match
		/// under indexed keys such as "RegX_0", "RegY_0" … "RegDist_0", then "RegX_1" and so on. A
		/// null list writes nothing, so the reader sees no size key.
		/// </summary>
		private void SerializeRegisterOutput(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				if (mRegOutput!=null)
				{
					int i;
					int len = mRegOutput.Count;
					info.AddValue("RegisterOutputSize", len);
					if (len <= 0)
					{
						return;
					}
					for (i = 0; i < len; i++)
					{
						String reg_x = "RegX_" + Convert.ToString(i);
						info.AddValue(reg_x, mRegOutput[i].X);

						String reg_y = "RegY_" + Convert.ToString(i);
						info.AddValue(reg_y, mRegOutput[i].Y);

						String ori_x = "OriX_" + Convert.ToString(i);
						info.AddValue(ori_x, mRegOutput[i].OriX);

						String ori_y = "OriY_" + Convert.ToString(i);
						info.AddValue(ori_y, mRegOutput[i].OriY);

						String reg_score = "RegScore_" + Convert.ToString(i);
						info.AddValue(reg_score, mRegOutput[i].Score);

						String reg_angle = "RegAngle_" + Convert.ToString(i);
						info.AddValue(reg_angle, mRegOutput[i].Angle);

						String scale_value = "RegScale_" + Convert.ToString(i);
						info.AddValue(scale_value, mRegOutput[i].Scale);

						String distance_value = "RegDist_" + Convert.ToString(i);
						info.AddValue(distance_value, mRegOutput[i].Distance);
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds mRegOutput from the keys SerializeRegisterOutput writes. A missing or
		/// non-positive "RegisterOutputSize" leaves it null.
		/// </summary>
		private void DeSerializeRegisterOutput(SerializationInfo info, StreamingContext context)
		{
			int i;
			List<String> element_item;
			CDmvtShapeFinderOutput[] new_handle;
			new_handle = null;

			// Each key is checked against the list from CloneSerializeInfo before GetValue,
			// because GetValue throws on a missing name; any absent field keeps the value from the
			// parameterless constructor.
			element_item = CloneSerializeInfo(info);
			if ((element_item == null) || (element_item.IndexOf("RegisterOutputSize") == -1))
			{
				mRegOutput = null;
				goto RET_CLEAN;
			}
			int reg_size = (int)info.GetValue("RegisterOutputSize", typeof(int));
			if (reg_size <= 0)
			{
				mRegOutput = null;
				goto RET_CLEAN;
			}
			else
			{
				new_handle = new CDmvtShapeFinderOutput[reg_size];
				List<CDmvtShapeFinderOutput> temp_output = new List<CDmvtShapeFinderOutput>();
				mRegOutput = temp_output;
			}
			if ((new_handle == null) || (mRegOutput == null))
			{
				goto RET_CLEAN;
			}
			for (i = 0; i < reg_size; i ++)
			{
				new_handle[i] = new CDmvtShapeFinderOutput();
				if (new_handle[i] != null)
				{
					String reg_x = "RegX_" + Convert.ToString(i);
					if (element_item.IndexOf(reg_x) > -1)
					{
						float xval = 0.0f;
						new_handle[i].X = (float)info.GetValue(reg_x, xval.GetType());
					}
					String reg_y = "RegY_" + Convert.ToString(i);
					if (element_item.IndexOf(reg_y) > -1)
					{
						float yval = 0.0f;
						new_handle[i].Y = (float)info.GetValue(reg_y, yval.GetType());
					}
					String ori_x = "OriX_" + Convert.ToString(i);
					if (element_item.IndexOf(ori_x) > -1)
					{
						float oxval = 0.0f;
						new_handle[i].OriX = (float)info.GetValue(ori_x, oxval.GetType());
					}
					String ori_y = "OriY_" + Convert.ToString(i);
					if (element_item.IndexOf(ori_y) > -1)
					{
						float oyval = 0.0f;
						new_handle[i].OriY = (float)info.GetValue(ori_y, oyval.GetType());
					}
					String reg_score = "RegScore_" + Convert.ToString(i);
					if (element_item.IndexOf(reg_score) > -1)
					{
						float scoreval = 0.0f;
						new_handle[i].Score = (float)info.GetValue(reg_score, scoreval.GetType());
					}
					String reg_angle = "RegAngle_" + Convert.ToString(i);
					if (element_item.IndexOf(reg_angle) > -1)
					{
						float angleval = 0.0f;
						new_handle[i].Angle = (float)info.GetValue(reg_angle, angleval.GetType());
					}
					String scale_value = "RegScale_" + Convert.ToString(i);
					if (element_item.IndexOf(scale_value) > -1)
					{
						float sval = 0.0f;
						new_handle[i].Scale = (float)info.GetValue(scale_value, sval.GetType());
					}
					String distance_value = "RegDist_" + Convert.ToString(i);
					if (element_item.IndexOf(distance_value) > -1)
					{
						float dval = 0.0f;
						new_handle[i].Distance = (float)info.GetValue(distance_value, dval.GetType());
					}
					mRegOutput.Add(new_handle[i]);
				}
			}
// Whatever path is taken, the key list and every built element are disposed here if they implement
// IDisposable.
RET_CLEAN:
			if (element_item != null)
			{
				IDisposable disposable_item = element_item as IDisposable;
				if (disposable_item != null)
				{
					disposable_item.Dispose();
				}                
			}
			if (new_handle != null)
			{
				for (i = 0; i < new_handle.Length; i++)
				{
					IDisposable disposable_item = new_handle[i] as IDisposable;
					if (disposable_item != null)
					{
						disposable_item.Dispose();
					}                
				}
			}
		}
		/// <summary>
		/// Turns each new match into a rigid transform relative to the stored register match at the
		/// same index. Only the shorter of the two lists is used, so 3 results against 2 reference
		/// matches produce 2 transforms. Nothing is added when either list is null or empty.
		/// </summary>
		private void CalculateRigidTrans(List<CDmvtShapeFinderOutput> output,List<CDmvtRigidTrans> out_trans)
		{
			int i,len;
			float source_x,source_y;
			float ref_x,ref_y;
			float tx,ty;
			float tt;
			float angle;
			ref_x=ref_y=0.0f;
			source_x=source_y=0.0f;
			if ((output == null)||(out_trans == null)||
				(mRegOutput == null)||(output.Count <= 0)||
				(mRegOutput.Count<=0))
			{
				return;
			}
			//取长度较小的一组数值进行计算
			if (output.Count < mRegOutput.Count)
			{
				len = output.Count;
			}
			else
			{
				len = mRegOutput.Count;
			}
			//note:搜索时使用的是搜寻ROI而不是模板位置
			this.GetSearchROICenter(ref ref_x,ref ref_y);
			for (i = 0; i < len; i++)
			{
				source_x = mRegOutput[i].X;
				source_y = mRegOutput[i].Y;
				// Worked example: reference (100, 50) at 10 degrees and a match at (120, 45) at 25
				// degrees give tx 20, ty -5, angle 15, with the reference point as source.
				tx = output[i].X - source_x;
				ty = output[i].Y - source_y;
				tt = output[i].Angle;
				angle = (float)(tt - mRegOutput[i].Angle);
				out_trans.Add(new CDmvtRigidTrans(DMVT_REF_MODE.SAME_SRC,tx,ty,
					angle,source_x,source_y,ref_x,ref_y));
			}
		}
		/// <summary>
		/// If Initialize throws, init_ft stays false and Dispose(true) frees any handles already
		/// created before the exception leaves the constructor.
		/// </summary>
		public CDmvtShapeFinder()
		{
			Boolean init_ft = false;
			try
			{
				Initialize();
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
		/// <summary>
		/// Writes in a fixed order: parameter size and blob, model size and blob, the four
		/// rectangle values, base-class algorithm and model data, register output, then
		/// DefectThreshold. A non-positive blob length writes only a zero size. A failed blob copy
		/// throws SerializationException instead of writing partial data.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				//parameter
				unsafe
				{
					int len = this.GetParamSerializingLen();
					if (len > 0)
					{
						info.AddValue("ParameterSize", len);
						Byte[] param = new Byte[len];
						if (param != null)
						{
							if (!this.ParamSerializing(param))
								throw new SerializationException("the parameters cannot be serialized");
							info.AddValue("Parameter", param, param.GetType());                    
						}
					}
					else
					{
						info.AddValue("ParameterSize", 0);
					}
					len = this.GetModelSerializingLen();
					if (len > 0)
					{
						info.AddValue("ModelSize", len);
						Byte[] model = new Byte[len];
						if (model != null)
						{
							if (!this.ModelSerializing(model))
								throw new SerializationException("the model cannot be serialized");
							info.AddValue("ShapeModel", model, model.GetType());
						}
					}
					else
					{
						info.AddValue("ModelSize", 0);
					}
					info.AddValue("ModelRectW", this.mModelRect.mWidth);
					info.AddValue("ModelRectH", this.mModelRect.mHeight);
					info.AddValue("ModelRectX", this.mModelRect.mLeftTopX);
					info.AddValue("ModelRectY", this.mModelRect.mLeftTopY);
					this.SerializeAlgoBaseData(info, context);
					this.SerializeModelBaseData(info, context);
					this.SerializeRegisterOutput(info,context);
					info.AddValue("DefectThreshold",this.DefectThreshold);
				}
			}
		}
		//properties
		unsafe public float Score
		{		
			// Raises OnPropertyChanged only when the native setter returns 1; no getter is defined
			// here.
			set
			{
				if (Module1.dmvtRSFParamSetScore(mParam, value) == 1)
				{
					this.OnPropertyChanged("Score");
				}
			}
		}
		/// <summary>
		/// Values of zero or below are sent as 1; nothing is sent or raised when no parameter
		/// handle exists.
		/// </summary>
		unsafe public int TargetCnt
		{
			set
			{
				int target_cnt = ((value <= 0) ? 1 : value);
				if (mParam != null)
				{
					Module1.dmvtRSFParamSetTargetCnt(mParam, target_cnt);
					this.OnPropertyChanged("TargetCnt");
				}
			}
		}
		unsafe public int ObjectDistance
		{
			set
			{
				if (Module1.dmvtRSFParamSetObjectDistance(mParam, value) == 1)
				{
					this.OnPropertyChanged("ObjectDistance");
				}
			}
		}
		unsafe public float OverlapRatio
		{
			set
			{
				if (Module1.dmvtRSFParamSetOverlapRatio(mParam, value) == 1)
				{
					this.OnPropertyChanged("OverlapRatio");
				}
			}
		}
		/// <summary>
		/// Sent to the native polarity setter as 1 for true and 0 for false, without a check on the
		/// native result.
		/// </summary>
		unsafe public bool IgnorePolarity
		{
			set
			{
				int policy_val = (value ? 1 : 0);
				if (mParam != null)
				{
					Module1.dmvtRSFParamSetPolarity(mParam, policy_val);
                    OnPropertyChanged("IgnorePolarity");
				}
			}
		}
		/// <summary>
		/// Getter returns -180 when GetAngleRange leaves the preset bounds as they are.
		/// </summary>
		public float AngleLower
		{
			get
			{
				float max, min;
				max = 180.0f;
				min = -180.0f;
				this.GetAngleRange(ref min, ref max);
				return min;
			}
			// The value is clamped to [-180, 180] and paired with the current upper bound.
			// SetAngleRange reorders the pair, so setting 50 against a range of [-10, 30] stores
			// [30, 50].
			set
			{
				float min, max;
				max = 180.0f;
				min = -180.0f;
				this.GetAngleRange(ref min, ref max);
				float lower;
				if (value >= 180.0f)
				{
					lower = 180.0f;
				}
				else if (value <= -180.0f)
				{
					lower = -180.0f;
				}
				else
				{
					lower = value;
				}
				Boolean ft = this.SetAngleRange(lower, max);
				if (ft)
				{
					this.OnPropertyChanged("AngleLower");
					//算子DLL在参数有变化时会把score调回0.5所以要设置Model无效，重新读取该值
					if ((Math.Abs(lower - min) > 1e-3) ||
						(Math.Abs(max - max) > 1e-3))
					{
						ModelIsValid = false;
					}
				}
			}
		}
		public float AngleUpper
		{
			get
			{
				float max, min;
				max = 180.0f;
				min = -180.0f;
				this.GetAngleRange(ref min, ref max);
				return max;
			}
			// Clamps to [-180, 180] and keeps the current lower bound; as with AngleLower, a value
			// below that bound ends up as the new lower edge after reordering.
			set
			{
				float min, max;
				max = 180.0f;
				min = -180.0f;
				this.GetAngleRange(ref min, ref max);
				float upper;
				if (value >= 180.0f)
				{
					upper = 180.0f;
				}
				else if (value <= -180.0f)
				{
					upper = -180.0f;
				}
				else
				{
					upper = value;
				}
				Boolean ft = this.SetAngleRange(min, upper);
				if (ft)
				{
					this.OnPropertyChanged("AngleUpper");
					//算子DLL在参数有变化时会把score调回0.5所以要设置Model无效，重新读取该值
					if ((Math.Abs(min - min) > 1e-3) ||
						(Math.Abs(upper - max) > 1e-3))
					{
						ModelIsValid = false;
					}
				}
			}
		}
		public float RotateCx
		{
			// Reads the current rotation center and writes it back with only x replaced; if the
			// read fails, nothing is written and no event is raised.
			set
			{
				Boolean enable = false;
				float x = 0.0f;
				float y = 0.0f;
				if (this.GetRotateCenter(ref enable,ref x,ref y))
				{
					if (this.SetRotateCenter(enable,value,y))
					{
						this.OnPropertyChanged("RotateCx");
					}
				}
			}
			get
			{
				Boolean enable = false;
				float x = 0.0f;
				float y = 0.0f;
				this.GetRotateCenter(ref enable, ref x, ref y);
				return x;
			}
		}
		public float RotateCy
		{
			// Same read-modify-write as RotateCx, replacing only y.
			set
			{
				Boolean enable = false;
				float x = 0.0f;
				float y = 0.0f;
				if (this.GetRotateCenter(ref enable, ref x, ref y))
				{
					if (this.SetRotateCenter(enable, x, value))
					{
						this.OnPropertyChanged("RotateCy");
					}
				}
			}
			get
			{
				Boolean enable = false;
				float x = 0.0f;
				float y = 0.0f;
				this.GetRotateCenter(ref enable, ref x, ref y);
				return y;
			}
		}
		public Boolean RotateCen
		{
			set
			{
				Boolean enable = false;
				float x = 0.0f;
				float y = 0.0f;
				if (this.GetRotateCenter(ref enable, ref x, ref y))
				{
					if (this.SetRotateCenter(value, x, y))
					{
						this.OnPropertyChanged("RotateCen");
					}
				}
			}
			// Reports false when the current center cannot be read, as well as when it is
			// disabled.
			get
			{
				Boolean enable = false;
				float x = 0.0f;
				float y = 0.0f;
				return (this.GetRotateCenter(ref enable, ref x, ref y)) ? enable : false;
			}
		}
		unsafe public CDMVT_SHAPE_SORTING_CRITERIA SortType
		{
			set
			{
				// The enum is cast directly to the native sorting type, so the two must keep
				// matching values.
				if (Module1.dmvtRSFParamSetSortCriteria(mParam, (en_DMVT_RSF_SORTING_CRITERIA)value) == 1)
				{
					this.OnPropertyChanged("SortType");
				}
			}
		}
		unsafe public DMVT_SHAPE_CONTRAST_SENSITIVE Sensitive
		{
			set
			{
				// Cast directly to the native contrast type, relying on identical numeric values.
				if (Module1.dmvtRSFParamSetSensitive(mParam, (st_DMVT_RSF_CONTRAST_SENSITIVE)value) == 1)
				{
					this.OnPropertyChanged("Sensitive");
				}
			}
		}
		public float EdgeThreshold
		{
			get
			{
				return this.GetEdgeThreshold();
			}
			// The threshold read back after the set is compared with the value from before, so a
			// request the clamp turns into the same value, such as 1.5 when it is already 1.0,
			// does not invalidate the model, while 0.3 to 0.5 does.
			set
			{
				//算子DLL在参数有变化时会把score调回0.5所以要设置Model无效,重新读取该值
				float org_value = this.GetEdgeThreshold();
				Boolean ft = this.SetEdgeThreshold(value);
				if (ft)
				{
					this.OnPropertyChanged("EdgeThreshold");
					//算子DLL在参数有变化时会把score调回0.5所以要设置Model无效，重新读取该值
					if ((Math.Abs(org_value - GetEdgeThreshold())) > 1e-10)
					{
						ModelIsValid = false;
					}
				}
			}
		}
		/// <summary>
		/// Each of these three setters raises its event only when the native setter returns 1.
		/// </summary>
		unsafe public int InspectionDeviationThresh
		{
			set
			{
				if (Module1.dmvtRSFParamSetInspectionDeviationThresh(mParam, value) == 1)
				{
					this.OnPropertyChanged("InspectionDeviationThresh");
				}
			}
		}
		unsafe public int SearchTimeout
		{
			set
			{
				if (Module1.dmvtRSFParamSetSearchTimeout(mParam, value) == 1)
				{
					this.OnPropertyChanged("SearchTimeout");
				}
			}
		}
		unsafe public int TrainingTimeout
		{
			set
			{
				if (Module1.dmvtRSFParamSetTrainingTimeout(mParam, value) == 1)
				{
					this.OnPropertyChanged("TrainingTimeout");
				}
			}
		}
		public int DefectThreshold
		{
			get
			{
				return this.mDefectThreshold;
			}
			// Negative values are ignored silently, with no event raised.
			set
			{
				if(value >= 0)
				{ 
					this.mDefectThreshold = value;
					this.OnPropertyChanged("DefectThreshold");
				}				
			}
		}
		/// <summary>
		/// Returns a new output built from element idx, or null when GetElem cannot read it.
		/// </summary>
		public CDmvtShapeFinderOutput GetOutputElem(int idx)
		{
			float scale,distance;
			float sx = 0.0f;
			float sy=0.0f;
			float t=0.0f;
			float ox=0.0f;
			float oy=0.0f;
			float angle=0.0f;
			scale=distance=0.0f;
			if (GetElem(idx,ref sx,ref sy,ref t,ref ox,ref oy,ref angle,ref scale,ref distance))
			{
				return new CDmvtShapeFinderOutput(sx,sy,t,ox,oy,angle,
					scale,distance);
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Returns a new list of copies, so callers cannot change the stored reference matches;
		/// returns null when none are stored or the list is empty.
		/// </summary>
		public List<CDmvtShapeFinderOutput> GetRegisterResult()
		{
			List<CDmvtShapeFinderOutput> ret = null;
			List<CDmvtShapeFinderOutput> my_handle = mRegOutput;
			if (my_handle != null)
			{
				int len = my_handle.Count;
				if (len > 0)
				{                    
					ret = new List<CDmvtShapeFinderOutput>();
					if (ret != null)
					{
						for (int i = 0; i < len; i ++)
						{
							ret.Add(new CDmvtShapeFinderOutput(mRegOutput[i].X,
															   mRegOutput[i].Y,
															   mRegOutput[i].OriX,
															   mRegOutput[i].OriY,
															   mRegOutput[i].Angle,
															   mRegOutput[i].Score,
															   mRegOutput[i].Scale,
															   mRegOutput[i].Distance));
						}
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// Extracts edge points from the model region of img using an explicit mask; a null image
		/// or mask falls back to the one-argument overload. The mask is cloned, cropped to the
		/// model box and disposed as soon as the crop exists.
		/// </summary>
		public Point[] GetModelEdge(CDmvtImage img, CDmvtImage img_mask)
		{
			if(img==null)
			{
				return GetModelEdge(img);
			}
			if (img_mask == null)
			{
				return GetModelEdge(img);
			}
			CDmvtImage org_mask = null;
			CDmvtImage cloned_mask = null;
			CDmvtRigidTrans my_trans = new CDmvtRigidTrans();
			my_trans.SetRefSource(DMVT_REF_MODE.SAME_SRC,0.0f,0.0f,0.0f,
				0.0f,0.0f);
			int LTx=0,LTy=0,Width=0,Height=0;
			GetModelBBox(my_trans,ref LTx,ref LTy,ref Width,ref Height);
			Boolean is_ok;
			int right,bottom;
			right = Width + LTx;
			bottom = Height + LTy;
			Boolean ft;
			CDmvtImage ret_img;
			if ((right > img.Width)||(bottom>img.Height))
			{
				is_ok = false;
			}
			else
			{
				is_ok = PrepareModelMaskImage(img.Width,img.Height);
				org_mask = img_mask.Clone();
			}
			if ((org_mask != null) && (is_ok))
			{
				cloned_mask = org_mask.Cutting(LTx, LTy, Width, Height);
				org_mask.Dispose();
				org_mask = null;
				ret_img = img.Cutting(LTx, LTy, Width, Height);
			}
			else
			{
				// A mask cloned before a failed preparation is disposed, not dropped.
				org_mask?.Dispose();
				org_mask = null;
				cloned_mask = null;
				ret_img = null;
			}
			if (ret_img != null && cloned_mask != null)
			{
				// The crops form their own coordinate frame, so the search box is set to start at
				// (0, 0) with the crop's size.
				is_ok = SetBBox(0, 0, (Int16)(ret_img.Width), (Int16)(ret_img.Height));
				if (is_ok)
				{
					ft = this.ExtractModelEdge(ret_img, cloned_mask);
				}
				else
				{
					ft = false;
				}
			}
			else
			{
				ft = false;
			}

			//clean up            
			if (ret_img != null)
			{
				ret_img.Dispose();
				ret_img = null;
			}            
			if (cloned_mask != null)
			{
				cloned_mask.Dispose();
				cloned_mask = null;
			}
			if (my_trans != null)
			{
				my_trans.Dispose();
				my_trans = null;
			}
			// Edge points are returned only after a successful extraction, otherwise null.
			if (ft)
			{
				return this.GetModelEdgeXY();
			}
			return null;
		}
		/// <summary>
		/// Same steps as the two-argument overload, but with a crop of the model's own mask image;
		/// a null image yields null.
		/// </summary>
		public Point[] GetModelEdge(CDmvtImage img)
		{
			CDmvtImage org_mask = null;
			CDmvtImage cloned_mask = null;
			CDmvtImage ret_img = null;
			CDmvtRigidTrans my_trans = null;
			Boolean is_ok;
			Boolean ft;
			if (img != null)
			{
				my_trans = new CDmvtRigidTrans();
				my_trans.SetRefSource(DMVT_REF_MODE.SAME_SRC, 0.0f, 0.0f, 0.0f,
					0.0f, 0.0f);
				int LTx = 0, LTy = 0, Width = 0, Height = 0;
				GetModelBBox(my_trans, ref LTx, ref LTy, ref Width, ref Height);
				int right, bottom;
				right = Width + LTx;
				bottom = Height + LTy;
				if ((right > img.Width) || (bottom > img.Height))
				{
					is_ok = false;
				}
				else
				{
					is_ok = PrepareModelMaskImage(img.Width, img.Height);
					org_mask = this.CloneModelMaskImage();
				}
				if((org_mask != null)&&(is_ok))
				{
					cloned_mask = org_mask.Cutting(LTx, LTy, Width, Height);
					org_mask.Dispose();
					org_mask = null;
					ret_img = img.Cutting(LTx, LTy, Width, Height);
				}
				else
				{
					org_mask = null;
					cloned_mask = null;
					ret_img = null;
				}
			}
			if (ret_img != null && cloned_mask != null)
			{
				is_ok = SetBBox(0, 0, (Int16)(ret_img.Width), (Int16)(ret_img.Height));
				if (is_ok)
				{
					ft = this.ExtractModelEdge(ret_img, cloned_mask);
				}
				else
				{
					ft = false;
				}
			}
			else
			{
				ft = false;
			}

			//clean up            
			if (ret_img != null)
			{
				ret_img.Dispose();
				ret_img = null;
			}
			if (cloned_mask != null)
			{
				cloned_mask.Dispose();
				cloned_mask = null;
			}
			if (my_trans != null)
			{
				my_trans.Dispose();
				my_trans = null;
			}
			if (ft)
			{
				return this.GetModelEdgeXY();
			}
			return null;
		}
		/// <summary>
		/// Always releases the current register result first, so a null or empty argument leaves
		/// none stored and returns false. Entries are copied, not referenced, so later changes to
		/// the argument have no effect.
		/// </summary>
		public Boolean SetRegisterResult(List<CDmvtShapeFinderOutput> output)
		{
			//释放
			this.ReleaseRegisterResult();
			if (output != null)
			{
				if (output.Count > 0)
				{
					List<CDmvtShapeFinderOutput> temp_handle = new List<CDmvtShapeFinderOutput>();
					mRegOutput = temp_handle;
					if (temp_handle != null)
					{
						for(int i = 0; i < output.Count; i ++)
						{
							mRegOutput.Add(new CDmvtShapeFinderOutput(output[i].X,
																	  output[i].Y,
																	  output[i].OriX,
																	  output[i].OriY,
																	  output[i].Angle,
																	  output[i].Score,
																	  output[i].Scale,
																	  output[i].Distance));
						}
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Each handle is freed only when non-null and then set to null, so a repeated call frees
		/// nothing twice; the model is marked invalid and the register result dropped at the end.
		/// </summary>
		private unsafe void FreeHandles()
		{
			//release bbox
			if (this.mBbox != null)
			{
				Module1.dmvtBBoxFree(this.mBbox);
				this.mBbox = null;
			}
			//release model parameter
			if (this.mParam != null)
			{
				Module1.dmvtRSFParamFree(this.mParam);
				mParam = null;
			}
			//release model
			if (this.mModel != null)
			{
				Module1.dmvtRSFModelFree(this.mModel);
				this.mModel = null;
			}
			//release tmp trans
			if (this.mTrans != null)
			{
				this.mTrans.Dispose();
				this.mTrans = null;
			}
			//release output 
			if (this.mOutput != null)
			{
				Module1.dmvtRSFOutputFree(this.mOutput);
				this.mOutput = null;
			}
			//release contour inspection output 
			if (this.mContourInspectionOutput != null)
			{
				Module1.dmvtRSFContourInspectionFreeOutput(this.mContourInspectionOutput);
				this.mContourInspectionOutput = null;
			}
            
            //设置模型无效
            ModelIsValid = false;
			//release register result
			this.ReleaseRegisterResult();
		}
		/// <summary>
		/// Native handles are freed only on the disposing path; the finally block still runs
		/// base.Dispose(true) if a native free throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				try
				{
					FreeHandles();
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
	}
}
