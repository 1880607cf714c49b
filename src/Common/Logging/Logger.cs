/*
 * Prints level-tagged lines to standard output, one helper per level.
 */
using System;
using System.Runtime.CompilerServices;

namespace IXRIRIX.Common.Logging
{
    public static class Logger
    {
        // With no argument, the line names the calling member.
        public static void Trace([CallerMemberName] string message = null)
        {
            Write("TRACE", message);
        }

        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public static void Warning(string message)
        {
            Write("WARNING", message);
        }

        /// <summary>
        /// Shared by every level, so each line reads "[LEVEL] message", e.g. Debug("x") prints
        /// "[DEBUG] x", and Trace() called from Start prints "[TRACE] Start".
        /// </summary>
        static void Write(string level, string message)
        {
            Console.WriteLine($"[{level}] {message}");
        }
    }
}
