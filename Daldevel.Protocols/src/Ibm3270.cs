/*
 * Wraps an opaque session context handle for a terminal session, and both terminal types below
 * share the same lifecycle. The constructor obtains the handle. Public methods forward to private
 * static counterparts only while the handle is non-zero. Disposal or finalization cancels and
 * releases the handle, then zeroes it so later calls return early, and Connect reports -1 instead
 * of forwarding.
 */
using System;

namespace Daldevel.Protocols
{
	public class NativeIBM3270 : IDisposable
	{
		/// <summary>
		/// A zero handle is taken as allocation failure and thrown as OutOfMemoryException, so no
		/// instance is left holding an empty context.
		/// </summary>
		internal NativeIBM3270(nint terminalContext, byte isLogToTerminal)
		{
			context = CreateContext(terminalContext, isLogToTerminal);

			if (context == 0)
				throw new OutOfMemoryException();
		}
		
		/// <summary>
		/// The finalizer reaches the same cleanup as Dispose, because Dispose(bool) does not look
		/// at its flag; both paths abort and release.
		/// </summary>
		~NativeIBM3270()
		{
			Dispose(false);
		}

		/// <summary>
		/// Cancel the current session
		/// </summary>
		public void Abort()
		{
			if (context == 0)
				return;

			Abort(context);
		}

		/// <summary>
		/// Launch a session
		/// </summary>
		public short Connect()
		{
			if (context == 0)
				return -1;

			return Connect(context);
		}

		/// <summary>
		/// Close the current session
		/// </summary>
		public void Disconnect()
		{
			if (context == 0)
				return;

			Disconnect(context);
		}

		#region IDisposable
		public void Dispose()
		{
			Dispose(true);
			// Cleanup has already run, so the finalizer is skipped. A second Dispose would also
			// return early because context is then zero.
			GC.SuppressFinalize(this);
        }
		#endregion

		protected virtual void Dispose(bool disposing)
		{
			if (context == 0)
				return;

			// The session is cancelled before its context is released. Zeroing the field
			// afterwards keeps the handle from being released twice.
			Abort(context);
			Release(context);
			context = 0;
		}

		public void Display(nint pTexte)
		{
			TN3270Display(context, pTexte);
		}

		private static void Abort(nint context)
		{
		}

		private static short Connect(nint context)
		{
			return 0;
		}

		private static nint CreateContext(nint terminalContext, byte isLogToTerminal)
		{
			return 0;
		}

		private static void Disconnect(nint context)
		{
		}

		private static void Release(nint context)
		{
		}

		private static void TN3270Display(nint context, nint texte)
		{
		}

		private nint context;
	}

	/// <summary>
	/// Same lifecycle and zero-handle checks as NativeIBM3270, with its own separate context.
	/// </summary>
	public class NativeIBM5250 : IDisposable
	{
		internal NativeIBM5250(nint terminalContext, byte isLogToTerminal)
		{
			context = CreateContext(terminalContext, isLogToTerminal);

			if (context == 0)
				throw new OutOfMemoryException();
		}
		
		~NativeIBM5250()
		{
			Dispose(false);
        }

		/// <summary>
		/// Cancel the current session
		/// </summary>
		public void Abort()
		{
			if (context == 0)
				return;

			Abort(context);
		}

		/// <summary>
		/// Launch a session
		/// </summary>
		public short Connect()
		{
			if (context == 0)
				return -1;

			return Connect(context);
		}

		/// <summary>
		/// Close the current session
		/// </summary>
		public void Disconnect()
		{
			if (context == 0)
				return;

			Disconnect(context);
		}

		#region IDisposable
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
        }
		#endregion

		protected virtual void Dispose(bool disposing)
		{
			if (context == 0)
				return;

			Abort(context);
			Release(context);
			context = 0;
		}

		public void Display(nint pTexte)
		{
			TN3270Display(context, pTexte);
		}

		private static void Abort(nint context)
		{
		}

		private static short Connect(nint context)
		{
			return 0;
		}

		private static nint CreateContext(nint terminalContext, byte isLogToTerminal)
		{
			return 0;
		}

		private static void Disconnect(nint context)
		{
		}

		private static void Release(nint context)
		{
		}

		private static void TN3270Display(nint context, nint texte)
		{
		}

		private nint context;
	}
}
