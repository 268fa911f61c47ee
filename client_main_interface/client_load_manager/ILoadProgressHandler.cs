/*
 * Receives load progress as a percentage and a loading flag.
 */
namespace client_main_interface.client_load_manager
{
    public interface ILoadProgressHandler
    {
        void UpdateProgress(float percent);
        void SetLoading(bool isLoading);
    }
}
