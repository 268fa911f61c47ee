/*
 * Gives a UI object lookups of children by path, of typed child components and of state-changeable
 * children, each passed straight to KComponentUtil with this GameObject as the root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI
{
    [ExecuteInEditMode]
    public class KContainer : UIBehaviour, IKContainer
    {
        public GameObject GetChild(string childPath)
        {
            return KComponentUtil.GetChild(gameObject, childPath);
        }

        public T GetChildComponent<T>(string childPath) where T : Component
        {
            return KComponentUtil.GetChildComponent<T>(gameObject, childPath);
        }

        public List<IStateChangeable> GetStateChangeableChildren()
        {
            return KComponentUtil.GetStateChangeableChildren(gameObject);
        }
    }
}
