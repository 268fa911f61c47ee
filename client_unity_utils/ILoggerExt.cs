/*
 * Extends the client_utils ILogger with formatted log, warning, error and exception calls that
 * take a Unity Object as context.
 */
using UnityEngine;
using client_utils;

namespace client_unity_utils
{
    public interface ILoggerExt : ILogger
    {
        void Log(Object context, string formatText, params object[] args);
        void LogWarning(Object context, string formatText, params object[] args);
        void LogError(Object context, string formatText, params object[] args);
        void LogException(Object context, System.Exception message);
    }
}
