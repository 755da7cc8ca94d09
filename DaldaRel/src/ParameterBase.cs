/*
 * Turns a native parameter's update callback into a managed event. initialize wraps
 * RaiseParameterUpdated in a Cdecl delegate, and initializeUnmanagedObject registers that
 * delegate's function pointer with the native node. Each native callback then raises
 * OnParameterUpdated. Dispose unregisters the same pointer, so initialize has to run before either
 * of the other two.
 */
using Jalmebex;
using Jalmebex.GenICam;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DaldaRel
{
	public partial class ParameterBase :
		IParameter, IDisposable
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		unsafe delegate void ParameterUpdatedDelegate(
			void* sender,
			ParameterUpdateEventArgs* e);
		EventHandler<ParameterUpdatedEventArgs> _ParameterUpdated;
		/// <summary>
		/// Kept in a field so the garbage collector cannot reclaim the delegate while native code
		/// still holds its function pointer.
		/// </summary>
		Delegate parameterUpdatedDelegate;

		unsafe IGenParameter * ptr;
		IGenCollection collection;
		void initialize()
		{
			unsafe
			{
				parameterUpdatedDelegate = new ParameterUpdatedDelegate(RaiseParameterUpdated);
			}
		}

		public virtual event EventHandler<ParameterUpdatedEventArgs> OnParameterUpdated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_ParameterUpdated = (EventHandler<ParameterUpdatedEventArgs>)
						Delegate.Combine(_ParameterUpdated, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_ParameterUpdated = (EventHandler<ParameterUpdatedEventArgs>)
						Delegate.Remove(_ParameterUpdated, value);
			}
		}

		protected virtual void raise_OnParameterUpdated(object sender, ParameterUpdatedEventArgs e)
		{
			// Copying the field first keeps a handler removed on another thread, between the check
			// and the call, from causing a null invocation.
			EventHandler<ParameterUpdatedEventArgs> handler = _ParameterUpdated;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		void initializeUnmanagedObject()
		{
			unsafe
			{
				GenCollection.IGenParameter_UpdateCallbackRegister(ptr, (void*)Marshal.GetFunctionPointerForDelegate(parameterUpdatedDelegate));
			}
		}

		unsafe void RaiseParameterUpdated(
			void* sender,
			ParameterUpdateEventArgs* e)
		{
			// The native sender and arguments are ignored, and subscribers always receive this
			// managed object.
			raise_OnParameterUpdated(this, new ParameterUpdatedEventArgs(this));
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The callback is released once; the delegate is kept until the native node lets go.
			if (parameterUpdatedDelegate != null)
			{
				unsafe
				{
					GenCollection.IGenParameter_UpdateCallbackUnregister(ptr, (void*)Marshal.GetFunctionPointerForDelegate(parameterUpdatedDelegate));
				}
				// Clearing the field makes a repeated Dispose skip the unregister call.
				parameterUpdatedDelegate = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
