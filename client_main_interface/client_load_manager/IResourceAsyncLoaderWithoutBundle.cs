/*
 * Loader without bundles, which MainInterface.InitializeForEditor takes, adding resident marking.
 */
using UnityEngine;
namespace client_main_interface.client_load_manager
{
    public interface IResourceAsyncLoaderWithoutBundle : IResourceAsyncLoader
    {
        void Init();
        void SetGameObjectRoot(Transform root);
        void MarkMemoryResidentResource(string name, bool isResident);
    }
}
