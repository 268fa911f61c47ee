using UnityEngine;
namespace client_unity_utils
{
    /// <summary>
    /// UI节点获取者
    /// </summary>
    public interface INodeGetter
    {
        /// <summary>
        /// Load UI完成后,初始化 子节点-GameObject 映射
        /// </summary>
        /// <param name="obj">Loaded UI gameObject</param>
        void InitGameObjectCacheDic(GameObject obj);

        /// <summary>
        /// 关闭界面时调用
        /// </summary>
        void ClearNodes();

        /// <summary>
        /// 获取UI的根节点
        /// </summary>
        GameObject GetRootNode();

        /// <summary>
        /// 根据节点名称获取子节点GameObject
        /// 优先顺序: GameObject缓存 -> Transform缓存 -> GameObject.Find
        /// </summary>
        /// <param name="name">子节点名</param>
        GameObject GetChild(string name);

        /// <summary>
        /// GetComponent&lt;T&gt;
        /// </summary>
        /// <param name="child">子节点名</param>
        T GetComponentInViewChildNode<T>(string child) where T : Component;

        /// <summary>
        /// GetComponentsInChildren&lt;T&gt;
        /// </summary>
        /// <param name="child">子节点名</param>
        T[] GetComponentsInViewChildNode<T>(string child, bool IncludeInactive = true) where T : Component;
    }
}
