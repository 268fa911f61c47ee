namespace client_utils
{
    /// <summary>
    /// Logger handed to the modules; formatText and args are combined as string.Format does.
    /// </summary>
    public interface ILogger
    {
        void Log(string formatText, params object[] args);
        void LogWarning(string formatText, params object[] args);
        void LogError(string formatText, params object[] args);
        void LogException(System.Exception message);
    }
}
