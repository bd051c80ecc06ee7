/*
 * Holds a native handle that is opened when the object is created and closed on Dispose, both only
 * when NativeMethods.IsSystemWindowsForms is true; otherwise the handle stays IntPtr.Zero.
 * RunOnThread runs a delegate on a new thread, waits for it to finish and rethrows any exception
 * on the calling thread.
 */
using System;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.Core {
	class ScopedHandle : IDisposable {
		internal IntPtr handle;

		public ScopedHandle() {
			this.handle = IntPtr.Zero;

			if (NativeMethods.IsSystemWindowsForms) {
				this.InternalOpen();
			}
		}

		public void Dispose() {
			if (NativeMethods.IsSystemWindowsForms) {
				this.InternalClose();
			}
		}

		private void InternalOpen() {
			NativeMethods.Open(ref this.handle);
		}

		private void InternalClose() {
			NativeMethods.Close(handle);
		}

		public static void RunOnThread(MethodInvoker method) {
			ThreadInvokeState state = new ThreadInvokeState();
			state.method = method;
			state.exception = null;

			System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(state.Run));
			thread.Start();
			// Join blocks, so state.exception is read only after the worker thread has finished
			// writing it.
			thread.Join();

			if (state.exception != null) {
				throw state.exception;
			}
		}

		private sealed class ThreadInvokeState {
			internal Exception exception;
			internal MethodInvoker method;

			public void Run() {
				try {
					method();
				}
				catch (Exception ex) {
					// The exception is caught here so it can be rethrown to the caller rather than
					// ending the worker thread.
					exception = ex;
				}
			}
		}
	}
}
