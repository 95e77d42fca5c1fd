// Stand-in for MvvmCross's logging abstractions: the log and provider interfaces and the extension
// calls the app makes. The provider is handed in by the platform head.
using System;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public interface IMvxLog
    {
        bool IsLogLevelEnabled(MvxLogLevel logLevel);

        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(Type type);

        IMvxLog GetLogFor(string name);
    }

    public static class MvxLogExtensions
    {
        public static void Trace(this IMvxLog log, string message, params object[] args)
        {
            log.Log(MvxLogLevel.Trace, () => args.Length == 0 ? message : string.Format(message, args));
        }

        public static void ErrorException(this IMvxLog log, string message, Exception exception)
        {
            log.Log(MvxLogLevel.Error, () => message, exception);
        }
    }
}
