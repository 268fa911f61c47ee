/*
 * Adds asset-bundle handling to the base async loader. Init sets caching and encryption, hash data
 * and the saved cache list are supplied, and the manifest loads with a completion callback.
 * Bundles can be marked resident or unloaded, and the loaded, loading and waiting lists are
 * exposed.
 */
using System.Collections.Generic;
namespace client_main_interface.client_load_manager
{
    public interface IAssetBundleLoader : IResourceAsyncLoader
    {
        void Init(bool useCaching, bool isEncrypt);
        // name:hash
        void SetBundleHashData(Dictionary<string, string> nameHashDic);

        // 初始只读取一次
        void SetCachedBundleList(string savedPath, List<string> cachedBundleList);


        void LoadManifest(string info, OnLoadFinishedNoParams onFinish);

        void MarkMemoryResidentBundle(string name, bool isResident);
        void UnloadBundles(List<string> filterList);
        void UnloadWithLoadedObjects(string name);
        void UnloadUnusedBundles();

        List<string> GetLoadedBundleList();
        List<string> GetLoadingBundleList();
        List<string> GetWaitingBundleList();
    }
}
