using System.Diagnostics;

namespace GP
{
    /// <summary>
    /// Debug trace output; nothing is written in a release build.
    /// </summary>
    public static class Logging
    {
        /// <summary>
        /// Writes one line. A message without arguments is written as it is, so braces in item
        /// names from level files do not break it.
        /// </summary>
        public static void WriteLine(string format, params object[] args)
        {
            Debug.WriteLine(args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
