using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.ExceptionServices;

namespace Delta
{
	[Serializable]
	public partial class CDmvtColorCutting : CDmvtFilterRoi
	{		
		/// <summary>
		/// Setup Hue, Saturation and Intensity ranges .
		/// </summary>
		/// <param name="h_hi"> The upper limit of Hue.</param>
		/// <param name="h_low"> The lower limit of Hue.</param>
		/// <param name="s_hi"> The upper limit of Saturation.</param>
		/// <param name="s_low"> The lower limit of Saturation.</param>
		/// <param name="v_hi"> The upper limit of Intensity.</param>
		/// <param name="v_low"> The lower limit of Intensity.</param>
		/// <returns> True if successful.</returns>
		private unsafe bool SetHSIThreshold(byte h_hi, byte h_low, byte s_hi, byte s_low, byte v_hi, byte v_low)
		{	
			// Argument order is upper and then lower per channel: hue, saturation, then intensity.
			return Module1.dmvtColorCutParamSetHSIThreshold(mParam, h_hi, h_low, s_hi, s_low, v_hi, v_low) == 1;
		}
		
		/// <summary>
		/// Setup RGB ranges .
		/// </summary>
		/// <param name="r_upper"> The upper R limit.</param>
		/// <param name="r_low"> The lower R limit.</param>
		/// <param name="g_upper"> The upper G limit.</param>
		/// <param name="g_low"> The lower G limit.</param>
		/// <param name="b_upper"> The upper B limit.</param>
		/// <param name="b_low"> The lower B limit.</param>
		/// <returns> True if successful.</returns>
		private unsafe bool SetRGBThreshold(byte r_upper, byte r_low, byte g_upper, byte g_low, byte b_upper, byte b_low)
		{
			// The native call receives the blue pair before the green pair, while this method's
			// parameters are ordered red, green, blue.
			return Module1.dmvtColorCutParamSetRGBThreshold(mParam, r_upper, r_low, b_upper, b_low, g_upper, g_low) == 1;
		}
		
		/// <summary>
		/// Setup the color type. Use HSI or RGB color space.
		/// </summary>
		/// <param name="type"> The type of color space. </param>
		/// <returns> True if successful.</returns>
		private unsafe bool SetColorSpace(CDMVT_COLORCUT_COLOR_SPACE type)
		{
			// The handle is checked here because this method reports success without reading any
			// native return value.
			void* ptr = mParam;
			if (ptr == null)
				return false;
			
			// HSV maps to 1, and every other value, including undefined ones, maps to 0.
			if (type == CDMVT_COLORCUT_COLOR_SPACE.HSV)
				Module1.dmvtColorCutParamSetColorSpace(ptr, 1);
			else
				Module1.dmvtColorCutParamSetColorSpace(ptr, 0);

			// This returns true whenever a handle exists, so ColorSpace always raises its change
			// event in that case.
			return true;
		}
		
		/// <summary>
		/// Setup the type of object to be found. Cut inner area or outer area.
		/// </summary>
		/// <param name="type"> The type of object to be found. </param>
		/// <returns> True if successful.</returns>
		private unsafe bool SetObjectType(CDMVT_COLORCUT_OBJECT_TYPE type)
		{
			// The managed enum is cast by value, so it must stay numerically aligned with
			// en_DMVT_FILTER_FIND_OBJECT_TYPE.
			return Module1.dmvtColorCutParamSetObjectType(mParam, (en_DMVT_FILTER_FIND_OBJECT_TYPE)type) == 1;
		}

		/// <summary>
		/// Serializing the parameters as byte, and write to the binary output.
		/// </summary>
		/// <param name="output">The binary destination.</param>
		/// <returns>True if successful.</returns>
		private unsafe bool ParamSerializing(byte[] output)
		{
			bool result = false;
			sbyte* ptr;
			IntPtr pOutputMem = IntPtr.Zero;
			int serializeLen;
			
			serializeLen = GetParamSerializingLen();
			
			// Skips everything and returns false for a null array or a non-positive length.
			if (output != null && serializeLen > 0)
			{
				pOutputMem = Module1.wi(((uint)serializeLen));
				if (pOutputMem != IntPtr.Zero)
				{
					ptr = (sbyte*)pOutputMem.ToPointer();
					
					if (ptr != null && Module1.dmvtColorCutParamSerializing(mParam, ptr) == 1)
					{
						result = true;
						
						// Copy buffers from native memory to binary.
						System.Runtime.InteropServices.Marshal.Copy(new IntPtr(ptr), output, 0, serializeLen);
					}
				}
			}
			
			// Frees the native buffer whether or not serialization succeeded.
			if (pOutputMem != IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pOutputMem);
			
			return result;
		}

		[NonSerialized]
		private unsafe void* mParam;
		
		/// <summary>
		/// Constructor without deserialized data
		/// </summary>
		public CDmvtColorCutting()
		{
			// If Initialize throws, the base is disposed before the exception propagates.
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
		/// Constructor with deserialized data.
		/// </summary>
		protected CDmvtColorCutting(SerializationInfo info, StreamingContext context)
		{
			
			bool bInitialize = false;
			byte[] baData = new byte[0];
			byte[] baByteData = null;
			try {				
				List<string> hSerializeNames = CloneSerializeInfo(info);
				
				// The native parameters must exist before the stored bytes are applied.
				Initialize();

				if (baData != null && hSerializeNames != null) {

					if (hSerializeNames.IndexOf("ParameterLen") > -1) {
						
						int paramLen = 0;
						paramLen = (int)info.GetValue("ParameterLen", paramLen.GetType());
						
						// A length of 0 marks an empty parameter record, so Parameters is not
						// read.
						if (paramLen > 0) {

							if (hSerializeNames.IndexOf("Parameters") > -1)
								baByteData = info.GetValue("Parameters", baData.GetType()) as byte[];
							
							if (baByteData != null)
								ParamDeSerializing(paramLen, baByteData);
							
						}
					}
					DeSerializeAlgoBaseData(info, context);
				}
				
				IDisposable dispose = hSerializeNames as IDisposable;
				if (dispose != null)
					dispose.Dispose();
				
				// Set only after every step succeeds, so a partial restore disposes the object.
				bInitialize = true;
				
			} finally {
				if (!bInitialize) {
					Dispose(true);
				}
			}
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			
			if (info != null)
			{
				int len;
				byte[] bytes;
				
				
				len = GetParamSerializingLen();
				if (len > 0) {
					// ParameterLen is always written, as 0 when empty, so the reader can tell
					// whether Parameters follows.
					info.AddValue("ParameterLen", len);
					bytes = new byte[len];
					if (bytes != null) {
						if (!ParamSerializing(bytes))
							throw new SerializationException("the parameters cannot be serialized");
						info.AddValue("Parameters", bytes, bytes.GetType());
					}
				}
				else {
					info.AddValue("ParameterLen", 0);
				}
				
				SerializeAlgoBaseData(info, context);
			}
			
		}

		/// <summary>
		/// Setup the color type. Use HSI or RGB color space.
		/// </summary>
		public CDMVT_COLORCUT_COLOR_SPACE ColorSpace {
			get {
				return (CDMVT_COLORCUT_COLOR_SPACE)GetColorSpace();}
			set {
				// The event fires whenever a handle exists, because SetColorSpace ignores the
				// native result.
				if (SetColorSpace(value))
					OnPropertyChanged("ColorSpace");
			}
		}
		
		/// <summary>
		/// Setup the type of object to be find. Cut inner area or outer area.
		/// </summary>
		public CDMVT_COLORCUT_OBJECT_TYPE ObjectType {
			get {
				return (CDMVT_COLORCUT_OBJECT_TYPE)GetObjectType();}
			set {
				// Notification happens only when the native setter returns 1.
				if (SetObjectType(value))
					OnPropertyChanged("ObjectType");
			}
		}
		
		/// <summary>
		/// Setup the Intensity lower limit.
		/// </summary>
		public unsafe byte IntensityLower {
			get {
				byte v_hi = 0, v_low = 0, s_hi = 0, s_low = 0, h_hi = 0, h_low = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_low = 0;
				v_hi = 255;

				// The 0/255 presets are the values returned if the native getter leaves a variable
				// unchanged.
				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				return v_low;					}
			set {
				byte v_hi = 0, v_low = 0, s_hi = 0, s_low = 0, h_hi = 0, h_low = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_low = 0;
				v_hi = 255;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				// Only values strictly below the stored upper bound are applied; anything else is
				// ignored silently, with no event.
				if (value < v_hi) {
					
					v_low = value;

					if (SetHSIThreshold(h_hi, h_low, s_hi, s_low, v_hi, value))
						OnPropertyChanged("IntensityLower");
				}
			}
		}
		
		/// <summary>
		/// Setup the Intensity upper limit.
		/// </summary>
		public unsafe byte IntensityUpper {
			// The preset is full range: the upper bound is 255 and the lower bound is 0.
			get {
				byte v_hi = 0, v_low = 0, s_hi = 0, s_low = 0, h_hi = 0, h_low = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_low = 0;
				v_hi = 255;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				return v_hi;				}
			set {
				byte v_hi = 0, v_low = 0, s_hi = 0, s_low = 0, h_hi = 0, h_low = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_low = 0;
				v_hi = 255;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				// The new upper bound must be strictly above the current lower bound. For example,
				// with a lower bound of 40, 40 is ignored and 41 is applied.
				if (value > v_low) {
					
					v_hi = value;

					// The hue and saturation bounds are written back as they were read, so only
					// the intensity upper bound changes.
					if (SetHSIThreshold(h_hi, h_low, s_hi, s_low, value, v_low))
						OnPropertyChanged("IntensityUpper");
				}
			}
		}
		
		/// <summary>
		/// Setup the Saturation lower limit.
		/// </summary>
		public unsafe byte SatLower {
			get {
				byte v_low = 0, s_low = 0, h_hi = 0, h_low = 0, v_hi = 0, s_hi = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_hi = 255;
				v_low = 0;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				return s_low; 					}
			set {
				byte v_hi, v_low, s_hi, s_low, h_hi, h_low;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_hi = 255;
				v_low = 0;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				// Keeps the rule lower < upper for saturation; a value equal to or above the
				// current upper bound is dropped without notification.
				if (value < s_hi) {
					s_low = value;
					if (SetHSIThreshold(h_hi, h_low, s_hi, value, v_hi, v_low))
						OnPropertyChanged("SatLower");
				}
			}
		}
		
		/// <summary>
		/// Setup the Saturation upper limit.
		/// </summary>
		public unsafe byte SatUpper {
			get {
				byte v_low = 0, s_low = 0, h_hi = 0, h_low = 0, v_hi = 0, s_hi = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_hi = 255;
				v_low = 0;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				return s_hi;
			}
			set {
				byte v_hi, v_low, s_hi, s_low, h_hi, h_low;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_hi = 255;
				v_low = 0;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				// The upper saturation bound must exceed the current lower bound; otherwise
				// nothing is sent to the native side.
				if (value > s_low) {
					s_hi = value;
					if (SetHSIThreshold(h_hi, h_low, value, s_low, v_hi, v_low))
						OnPropertyChanged("SatUpper");
				}
			}
		}
		
		/// <summary>
		/// Setup the Hue lower limit.
		/// </summary>
		public unsafe byte HueLower {
			get {
				byte v_low = 0, s_low = 0, h_hi = 0, h_low = 0, v_hi = 0, s_hi = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_hi = 255;
				v_low = 0;

				// Only h_low is read here.
				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				return h_low;			}
			set {
				byte v_hi = 0, v_low = 0, s_hi = 0, s_low = 0, h_hi = 0, h_low = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_hi = 255;
				v_low = 0;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				// The lower hue bound must stay strictly below the upper bound; a value equal to
				// h_hi is rejected.
				if (value < h_hi) {
					h_low = value;
					if (SetHSIThreshold(h_hi, value, s_hi, s_low, v_hi, v_low))
						OnPropertyChanged("HueLower");
				}
			}
		}
		
		/// <summary>
		/// Setup the Hue upper limit.
		/// </summary>
		public unsafe byte HueUpper {
			get {
				byte v_hi = 0, v_low = 0, s_hi = 0, s_low = 0, h_hi = 0, h_low = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_hi = 255;
				v_low = 0;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				return h_hi; 				}
			set {
				byte v_hi = 0, v_low = 0, s_hi = 0, s_low = 0, h_hi = 0, h_low = 0;
				h_hi = 255;
				h_low = 0;
				s_hi = 255;
				s_low = 0;
				v_hi = 255;
				v_low = 0;

				GetHSIThreshold(ref h_hi, ref h_low, ref s_hi, ref s_low, ref v_hi, ref v_low);
				// A value must exceed the current hue lower bound to be applied. For example, with
				// a lower bound of 10, 10 is ignored and 11 is applied.
				if (value > h_low) {
					h_hi = value;
					if (SetHSIThreshold(value, h_low, s_hi, s_low, v_hi, v_low))
						OnPropertyChanged("HueUpper");
				}
			}
		}
		
		
		/// <summary>
		/// Setup R lower limit.
		/// </summary>
		public unsafe byte RedLower {
			get {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				// The 0/255 presets are what is returned if the native getter does not overwrite
				// them.
				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				return r_low; 					}
			set {
				byte r_upper, r_low, g_upper, g_low, b_upper, b_low;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				// The red lower bound must stay strictly below the red upper bound; the other
				// channels are written back unchanged.
				if (value < r_upper) {
					r_low = value;

					if (SetRGBThreshold(r_upper, value, g_upper, g_low, b_upper, b_low))
						OnPropertyChanged("RedLower");
				}
			}
		}

		/// <summary>
		/// Setup R upper limit.
		/// </summary>
		public unsafe byte RedUpper {
			get {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				return r_upper;					}
			set {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				// The red upper bound must exceed the red lower bound, so with a lower bound of 0,
				// a value of 0 is ignored.
				if (value > r_low) {
					r_upper = value;
					if (SetRGBThreshold(value, r_low, g_upper, g_low, b_upper, b_low))
						OnPropertyChanged("RedUpper");
				}
			}
		}
		
		/// <summary>
		/// Setup G lower limit.
		/// </summary>
		public unsafe byte GreenLower {
			get {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				return g_low; }
			set {
				byte r_upper, r_low, g_upper, g_low, b_upper, b_low;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				// Enforces green lower < green upper; a rejected value raises no event.
				if (value < g_upper) {
					g_low = value;

					if (SetRGBThreshold(r_upper, r_low, g_upper, value, b_upper, b_low))
						OnPropertyChanged("GreenLower");
				}
			}
		}
		
		/// <summary>
		/// Setup G upper limit.
		/// </summary>
		public unsafe byte GreenUpper {
			get {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				return g_upper;	}
			set {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				// The green upper bound must be strictly greater than the green lower bound.
				if (value > g_low) {
					g_upper = value;

					if (SetRGBThreshold(r_upper, r_low, value, g_low, b_upper, b_low))
						OnPropertyChanged("GreenUpper");
				}
			}
		}
		
		/// <summary>
		/// Setup B lower limit.
		/// </summary>
		public unsafe byte BlueLower {
			get {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				return b_low; 					}
			set {
				byte r_upper, r_low, g_upper, g_low, b_upper, b_low;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				// Enforces blue lower < blue upper; an equal value is ignored.
				if (value < b_upper) {
					b_low = value;

					if (SetRGBThreshold(r_upper, r_low, g_upper, g_low, b_upper, value))
						OnPropertyChanged("BlueLower");
				}
			}
		}
		
		/// <summary>
		/// Setup B upper limit.
		/// </summary>
		public unsafe byte BlueUpper {
			get {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				return b_upper; 					}
			set {
				byte r_upper = 0, r_low = 0, g_upper = 0, g_low = 0, b_upper = 0, b_low = 0;
				r_upper = 255;
				r_low = 0;
				g_upper = 255;
				g_low = 0;
				b_upper = 255;
				b_low = 0;

				GetRGBThreshold(ref r_upper, ref r_low, ref g_upper, ref g_low, ref b_upper, ref b_low);
				// The blue upper bound must exceed the blue lower bound before the full RGB set is
				// rewritten.
				if (value > b_low) {
					b_upper = value;

					if (SetRGBThreshold(r_upper, r_low, g_upper, g_low, value, b_low))
						OnPropertyChanged("BlueUpper");
				}
			}
		}

		/// <summary>
		/// Extracting the image regions that fall within the threshold specified by the caller
		/// </summary>
		/// <param name="img"> The image.</param>
		/// <returns> True if successful.</returns>
		public unsafe bool Execute(CDmvtImage img)
		{
			// Uses the same FilterProcess path as the other filters, with the colour-cut parameter
			// handle.
			return FilterProcess(img, GetLocateSource(), mParam);
		}
		
		/// <summary>
		/// Cleanup if error
		/// </summary>
		private unsafe void InternalDispose()
		{
			// The handle is nulled after freeing, so a second dispose does not free it again.
			if (mParam != null)
				Module1.dmvtColorCutParamFree(mParam);
			mParam = null;
		}
		
		/// <summary>
		/// Dispose the allocated memory resource for C.
		/// </summary>
		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try {						
					InternalDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
