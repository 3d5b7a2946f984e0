/*
 * Formats an exception as one text block with its type, message and stack trace. The same three
 * parts follow for the direct inner exception when there is one. A null exception yields an empty
 * string.
 */
using System;

namespace Dalmeren.Base.Adapters
{
    public class ExceptionStringAdapter
    {
        public static string Get(Exception source)
        {
            var result = "";

            if (source != null)
            {
                result += "*** " + source.GetType() + " ***";
                result += "\n\n*** Message\n" + source?.Message;
                result += "\n\n*** StackTrace\n" + source?.StackTrace;

                // Only one level of inner exception is written here.
                if (source.InnerException != null)
                {
                    result += "\n\n\n*** InnerException ***";

                    result += "\n*** " + source.InnerException.GetType() + " ***";
                    result += "\n\n*** Message\n" + source?.InnerException?.Message;
                    result += "\n\n*** StackTrace\n" + source?.InnerException?.StackTrace;
                }
            }
            return result;
        }
    }
}
