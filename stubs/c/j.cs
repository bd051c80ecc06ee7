// Stand-in for the obfuscator's runtime class c.j, which is not part of the sources: it holds the
// add-ins' hidden strings. It decodes nothing; each call is refused with the hidden string's id.
using System;

namespace c
{
    internal static class j
    {
        internal static object ha(int id) => Refuse(id);

        internal static object gu(int id) => Refuse(id);

        static object Refuse(int id) => throw new NotSupportedException("Hidden string " + id + " is not in the sources.");
    }
}
