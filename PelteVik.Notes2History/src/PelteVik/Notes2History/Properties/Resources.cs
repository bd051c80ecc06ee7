using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace PelteVik.Notes2History.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Resources() : base() { }

        private static object _resMgr;
        private static object _culture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManagerInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_resMgr == null)
                {
                    _resMgr = new System.Resources.ResourceManager("PelteVik.Notes2History.Properties.Resources", typeof(Resources).Assembly);
                }
                return (System.Resources.ResourceManager)_resMgr;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static CultureInfo GetResourceCulture()
        {
            return (CultureInfo)_culture;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetResourceCulture(object value)
        {
            _culture = value;
        }

        internal static byte[] Notes2History
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (byte[])ResourceManagerInstance.GetObject("Notes2History", (CultureInfo)_culture); }
        }
    }
}
