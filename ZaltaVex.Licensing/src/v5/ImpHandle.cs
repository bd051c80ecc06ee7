/*
 * Wraps an impersonation context that Dispose undoes; IsValid reports true once either a context
 * is set or CalledElevation is flagged.
 */
using System;
using System.Security.Principal;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5
{
	internal sealed class ImpHandle : IDisposable
	{
		public WindowsImpersonationContext Imp;
		public bool CalledElevation;
		
		public void Dispose()
		{
			if (Imp != null) Imp.Undo();
			GC.SuppressFinalize(this);
		}
		
		public bool IsValid
		{
			get{ return Imp != null || CalledElevation; }
		}
	}
}
