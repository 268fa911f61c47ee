/*
 * Resource-level loader that works over an IAssetBundleLoader supplied through SetBundleLoader. It
 * loads init data, sprite-list data, single assets, sprites and atlases. The separated variants
 * pair a main atlas path with an alpha atlas path and return both results together. Query methods
 * report whether related bundles are loading or waiting, and list the loaded, loading and waiting
 * resources.
 */
using System.Collections.Generic;
using UnityEngine;
namespace client_main_interface.client_load_manager
{
    public delegate void OnLoadAtlasFinished(string atlasName,List<Sprite> spriteList,object arg);
    public delegate void OnLoadSeparatedAtlasFinished(string atlasName,string alphaAtlasName,List<Sprite> spriteList,List<Sprite> alphaSpriteList,object arg);
    /// <summary>
    /// Like OnLoadFinished, but it also carries the alpha object that LoadSeparatedSpriteAsync
    /// loads from alphaAtlasPath.
    /// </summary>
    public delegate void OnLoadSeparatedSpriteFinished(string name, Object loadedObj,Object loadedObjAlpha,object arg);

    public interface IResourceLoaderWithBundle : IResourceAsyncLoader
    {
        void Init();
        void SetGameObjectRoot(Transform root);

        void SetBundleLoader(IAssetBundleLoader bundleLoader);

        // 名字不要带扩展名
        void LoadInitData(string name, OnLoadFinishedNoParams onFinish);


        void LoadSpriteListData(string name, OnLoadFinishedNoParams onFinish);

        /// <summary>
        /// Checks the bundle side for a resource name, unlike the base IsLoading, which takes the
        /// resource itself.
        /// </summary>
        bool IsLoadingRelatedBundle(string name);

        bool IsWaitingToLoadRelatedBundle(string name);

        /// <summary>
        /// A string-to-string dictionary exposed read-only as a property; callers receive the
        /// instance itself.
        /// </summary>
        Dictionary<string, string> ResourceInBundleDic { get; }

        // spriteName _ atlasName
        Object GetSpriteResource(string spriteName, string atlasName);


        void LoadAtlasAsync(string atlasPath,  OnLoadAtlasFinished onFinish, object arg = null, int priority = 0);
        void LoadSeparatedAtlasAsync(string atlasPath,string alphaAtlasPath,OnLoadSeparatedAtlasFinished onFinish, object arg = null, int priority = 0);

        Dictionary<string,List<string>> GetLoadedSpriteResourceList();
        List<string> GetLoadedNonSpriteResourceList();
        List<string> GetLoadingResourceList();
        List<string> GetWaitingResourceList();

        void MarkMemoryResidentResource(string name, bool isResident);

        /// <summary>
        /// Reuses the base OnLoadFinished delegate, so one callback can handle both sprites and
        /// ordinary assets.
        /// </summary>
        void LoadSpriteAsync(string spriteName, string atlasPath, OnLoadFinished onFinish, object arg = null, int priority = 0);
        void LoadSeparatedSpriteAsync(string spriteName,string atlasPath,string alphaAtlasPath, OnLoadSeparatedSpriteFinished onFinish, object arg = null, int priority = 0);


        /// <summary>
        /// Needs both names, matching the two-part lookup that GetSpriteResource uses.
        /// </summary>
        bool IsSpriteLoaded(string spriteName, string atlasName);
        bool IsAtlasLoaded(string atlasName);



    }
}
