/*
 * Provides extension methods that derive Serilog loggers carrying extra context properties. Here
 * adds process and thread figures plus the caller's member, file and line, which the compiler
 * fills in at each call site. Machine adds calling-assembly, environment and culture details. Both
 * only chain ForContext calls, so the logger passed in stays unchanged and the returned one must
 * be used. All values are captured once when the method runs, not per event.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Dalmeren.SerilogExtensions {
    public static class LoggerExtensions {
        /// <summary>
        /// Callers should omit the last three arguments, because the compiler substitutes the
        /// calling method's name, source path and line; passing them by hand overrides those
        /// values.
        /// </summary>
        public static Serilog.ILogger Here(this Serilog.ILogger logger,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0) {
            // Each lookup below starts at 0 and keeps 0 if it throws, so a failure yields a zero
            // property instead of an exception.
            var processId = 0;

            try {
                using (var process = Process.GetCurrentProcess()) processId = process?.Id ?? 0;
            } catch (Exception) {
                // ignore.  In sandboxed processes, it's not possible.
            }

            var threadId = 0;

            try {
                threadId = Thread.CurrentThread.ManagedThreadId;
            } catch (Exception) { }

            var processThreadsCount = 0;

            try {
                // A second process handle is opened and disposed here; the count covers all OS
                // threads of the process, not just managed ones.
                using (var process = Process.GetCurrentProcess()) processThreadsCount = process?.Threads?.Count ?? 0;
            } catch (Exception) { }

            return logger
                .ForContext("PId", processId)
                .ForContext("ThreadId", threadId)
                .ForContext("ThreadCount", processThreadsCount)
                .ForContext("MemberName", memberName)
                .ForContext("FilePath", sourceFilePath)
                .ForContext("LineNumber", sourceLineNumber);
        }
        
        public static Serilog.ILogger Machine(this Serilog.ILogger logger) {
            // Resolves the assembly of the method that called Machine, which is then logged under
            // the property name Machine.
            var assembly = Assembly.GetCallingAssembly();
            // The culture is read from the current thread at call time, so loggers built on
            // different threads can carry different cultures.
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            return logger
                .ForContext("Machine", assembly)
                .ForContext("Is64BitProcess", Environment.Is64BitProcess)
                .ForContext("CurrentDirectory", Environment.CurrentDirectory)
                .ForContext("CommandLine", Environment.CommandLine)
                .ForContext("MachineName", Environment.MachineName)
                .ForContext("NewLine", Environment.NewLine)
                .ForContext("OSVersion", Environment.OSVersion)
                .ForContext("ProcessorCount", Environment.ProcessorCount)
                .ForContext("SystemDirectory", Environment.SystemDirectory)
                .ForContext("UserDomainName", Environment.UserDomainName)
                .ForContext("UserInteractive", Environment.UserInteractive)
                .ForContext("UserName", Environment.UserName)
                .ForContext("Version", Environment.Version)
                .ForContext("HasShutdownStarted", Environment.HasShutdownStarted)
                .ForContext("Is64BitOperatingSystem", Environment.Is64BitOperatingSystem)
                .ForContext("CurrentCulture", cultureInfo.ToString())
                .ForContext("CurrentCulture.LongDatePattern", cultureInfo.DateTimeFormat.LongDatePattern)
                .ForContext("CurrentCulture.LongTimePattern", cultureInfo.DateTimeFormat.LongTimePattern)
                ;
        }
    }
}
