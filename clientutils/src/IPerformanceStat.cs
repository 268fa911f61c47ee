namespace client_utils
{
    /// <summary>
    /// Handed to the main module by its host; the modules here call none of its members.
    /// </summary>
    public interface IPerformanceStat
    {
    }
}
