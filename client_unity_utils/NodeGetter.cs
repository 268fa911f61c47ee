/*
 * Looks up child GameObjects of a loaded UI by name, with caching. InitGameObjectCacheDic must run
 * first: it records the root and indexes every transform beneath it by name, inactive ones
 * included. GetChild looks a name up in the GameObject cache, then in the transform index, then
 * with a scene-wide GameObject.Find, and caches each result. The component getters build on
 * GetChild.
 */
using System.Collections.Generic;
using UnityEngine;

namespace client_unity_utils
{
    public class NodeGetter : INodeGetter
    {
        private Dictionary<string, GameObject> gameObjectCacheDic;
        private Dictionary<string, Transform> transformCacheDic; 
        private GameObject rootObj;

        public void InitGameObjectCacheDic(GameObject obj)
        {
            this.rootObj = obj;
            gameObjectCacheDic = new Dictionary<string, GameObject>();
            transformCacheDic = new Dictionary<string, Transform>();

            var tsfs = rootObj.GetComponentsInChildren<Transform>(true);
            var tsfLen = tsfs.Length;
            Transform curTsf = null;
            for (var i = 0; i < tsfLen; i++)
            {
                curTsf = tsfs[i];
                // Names need not be unique; only the first transform found with a given name is
                // indexed, so later duplicates can't be reached through GetChild.
                if(!transformCacheDic.ContainsKey(curTsf.name))
                {
                    transformCacheDic.Add(curTsf.name, curTsf);
                }
            }
        }

        public GameObject GetRootNode()
        {
            return rootObj;
        }

        public GameObject GetChild(string name)
        {
            GameObject gameObject = null;
            if (gameObjectCacheDic.TryGetValue(name, out gameObject))
            {
                return gameObject;
            }

            Transform transform = null;
            if (transformCacheDic.TryGetValue(name,out transform))
            {
                gameObject = transform.gameObject;
                gameObjectCacheDic.Add(name,gameObject);
                return gameObject;
            }

            // GameObject.Find searches the whole scene for active objects, not just this root.
            // Whatever it returns, null included, is cached under the name.
            gameObject = GameObject.Find(name);
            gameObjectCacheDic.Add(name, gameObject);
            return gameObject;
        }

        public T GetComponentInViewChildNode<T>(string child) where T : Component
        {
            return GetChild(child).GetComponent<T>();
        }

        public T[] GetComponentsInViewChildNode<T>(string child, bool IncludeInactive = true) where T : Component
        {            
            return GetChild(child).GetComponentsInChildren<T>(IncludeInactive);
        }

        public void ClearNodes()
        {
            gameObjectCacheDic.Clear();
            transformCacheDic.Clear();
            this.rootObj = null;
        }
    }
}
