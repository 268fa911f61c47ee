/*
 * Shared delegates and the base contract for every loader here. LoadAsync requests a named load
 * with a completion callback, an optional arg and a priority that defaults to zero. Other members
 * query the load state, reorder the queue, read a loaded object and cap the thread count.
 */
using UnityEngine;
using client_utils;


namespace client_main_interface.client_load_manager
{
    public delegate void OnLoadFinished(string name, Object loadedObj, object arg);
    public delegate void OnLoadProgress(string name, float percentProgress);
    public delegate void OnLoadFinishedNoParams();

    public interface IResourceAsyncLoader{

        void SetLogger(client_utils.ILogger logger);

        void RegisterProgressHandler(ILoadProgressHandler handler);
        void LoadAsync(string name, OnLoadFinished onFinish, object arg = null, int priority = 0);
        bool IsLoaded(string name);
        bool IsLoading(string name);
        void LoadingUpdate();
        void Unload(string name);
        bool IsWaitingToLoad(string name);

        void SortByPriority();
        void SetPriority(string name, int priority);

        Object GetResource(string name);

        void SetMaxThread(int num);
    }
}
