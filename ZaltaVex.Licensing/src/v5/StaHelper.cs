using System;
using System.Threading;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5
{
	internal abstract class StaHelper
	{
		/// <summary>
		/// Do work otherwise on exception we'll try again once (usefull for pesky server name lookups)
		/// </summary>
		private bool _dontRetryWorkOnFailed;
		
		private ManualResetEvent _complete = new ManualResetEvent(false);
				
		protected abstract void Work();
		
		public void Go()
		{
			// STA is set before Start, since the apartment state can't be changed once the thread
			// runs.
			Thread t = new Thread(new ThreadStart(DoWork)); t.SetApartmentState(ApartmentState.STA);
			t.IsBackground = true;
			t.Name = this.ToString();
			t.Start();
		}

		public void GoAndWait()
		{
			Go();
			
			// wait until complete (so we at least get some event handling)
			_complete.WaitOne();
		}

		private void DoWork()
		{
			try
			{
				Work();
			}
			catch (Exception x)
			{
				// With retry off the exception escapes the worker thread; finally still signals
				// completion first.
				if (_dontRetryWorkOnFailed) throw;
				
				try
				{
					Thread.Sleep(1000); // let the network settle and/or any wildly deleted controls to settle down
					Work();
				}
				catch 
				{ 
					// Shows the first failure, not the retry's, and only after both attempts fail.
					MessageBoxEx.ShowException(x);
				}
			}
			finally
			{
				// Always set, so GoAndWait never blocks forever even when Work throws.
				_complete.Set();
			}
		}

		public bool DontRetryWorkOnFailed
		{
			get { return _dontRetryWorkOnFailed;  }
			set { _dontRetryWorkOnFailed = value; }
		}
	}
}
