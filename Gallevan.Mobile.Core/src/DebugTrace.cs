/*
 * Reports every log level as enabled and discards each message, returning true without invoking
 * the message function.
 */
using MvvmCross.Logging;
using System;

namespace Gallevan.Mobile.Core
{
    public class DebugTrace : IMvxLog
    {
        public bool IsLogLevelEnabled(MvxLogLevel logLevel)
        {
            return true;
        }

        public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
        {
            return true;
        }
    }
}
