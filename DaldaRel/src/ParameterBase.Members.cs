using Jalmebex.GenICam;
using System.Runtime.InteropServices;

namespace DaldaRel
{
	public partial class ParameterBase
	{
		public unsafe ParameterBase(IGenParameter* parameter, IGenCollection collection)
		{
			ptr = parameter;
			this.collection = collection;
			initialize();
			initializeUnmanagedObject();
		}

		~ParameterBase()
		{
			Dispose(false);
		}

		/// <summary>
		/// The collection this parameter belongs to, where the nodes it refers to are found.
		/// </summary>
		protected IGenCollection Collection
		{
			get { return collection; }
		}

		public unsafe string Name
		{
			get { return new string(GenCollection.IGenParameter_NameGet(ptr)); }
		}

		public unsafe string DisplayName
		{
			get { return new string(GenCollection.IGenParameter_DisplayNameGet(ptr)); }
		}

		public unsafe JalmebexGenVisibility Visibility
		{
			get { return (JalmebexGenVisibility)GenCollection.IGenParameter_VisibilityGet(ptr); }
		}

		public unsafe bool IsAvailable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GenCollection.IGenParameter_IsAvailableGet(ptr); }
		}

		public unsafe bool IsReadable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GenCollection.IGenParameter_IsReadableGet(ptr); }
		}

		public unsafe bool IsWritable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GenCollection.IGenParameter_IsWritableGet(ptr); }
		}

		/// <summary>
		/// Sets the value from its text; the native node parses it and throws if it refuses it.
		/// </summary>
		public unsafe void FromString(string value)
		{
			fixed (char* text = value)
			{
				GenCollection.IGenParameter_FromString(ptr, text);
			}
		}

		/// <summary>
		/// The current value as text.
		/// </summary>
		public override unsafe string ToString()
		{
			return new string(GenCollection.IGenParameter_ToString(ptr));
		}
	}
}
