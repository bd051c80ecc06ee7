using System;
using System.Runtime.CompilerServices;

namespace App.Initialization
{
    internal partial class Initializer
    {
        /// <summary>
        /// NoInlining keeps each of these calls in its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Initializer()
        {
            os(this);
        }

        /// <summary>
        /// The runtime runs this once, before the type is first used, so the bootstrap always
        /// completes before any instance constructor calls os.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Initializer()
        {
            RunBootstrap();
        }

        private static Boolean op;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunBootstrap()
        {
            f.Bootstrap.kLjw4iIsCLsZtxc4lksN0j();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DoNothing()
        {
        }
    }
}
