using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace FENLAVIK.Util.Log
{
    /// <summary>
    /// Logger names, and the source and method tags that go first in a log line ("{0}:{1}:...").
    /// </summary>
    public static class LogHelper
    {
        public const string Core = "Core";

        /// <summary>The class of the code that reads this property.</summary>
        public static string TagSource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new StackFrame(1).GetMethod()?.DeclaringType?.Name; }
        }

        /// <summary>The method of the code that reads this property.</summary>
        public static string TagMethod
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new StackFrame(1).GetMethod()?.Name; }
        }
    }
}
