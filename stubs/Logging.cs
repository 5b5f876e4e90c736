// Stand-in for the maker's logging (Utility.Logging): each message is one line on standard error.
using System;

namespace Lornevia.CommonAndInterfaces.Utility.Logging
{
    public enum MessageType
    {
        Error,
        Warning
    }

    public static class MsgLog
    {
        public static void LogDebugMessage(string message)
        {
            Console.Error.WriteLine("Debug: " + message);
        }

        /// <summary>
        /// The last flag is taken and not used by this stand-in.
        /// </summary>
        public static void LogExMessage(string message, Exception exception, MessageType type, bool flag)
        {
            Console.Error.WriteLine(type + ": " + message + ": " + exception.Message);
        }
    }
}
