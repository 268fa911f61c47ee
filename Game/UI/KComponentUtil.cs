/*
 * Static helpers that the container components delegate to. They find a child by path or by
 * partial name, fetch a component from it, list direct children whose first UIBehaviour implements
 * IStateChangeable, and strip digits from a string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

namespace Game.UI
{
    public class KComponentUtil
    {
        public static GameObject GetChild(GameObject host, string childName)
        {
            // A path relative to the host is tried first. If that fails, every descendant,
            // inactive ones included, is scanned in hierarchy order for a name containing
            // childName. The first match wins, and that can be the host itself.
            Transform child = host.transform.Find(childName);
            if (child == null)
            {
                foreach (Transform eachChild in host.GetComponentsInChildren<Transform>(true))
                {
                    if (eachChild.name.Contains(childName))
                    {
                        return eachChild.gameObject;
                    }
                }

                return null;
            }

            return child.gameObject;
        }

        public static T GetChildComponent<T>(GameObject host, string childName) where T : Component
        {
            // The child must exist, because GetChild returns null when nothing matches.
            GameObject child = GetChild(host, childName);
            return child.GetComponent<T>();
        }

        public static List<IStateChangeable> GetStateChangeableChildren(GameObject host)
        {
            List<IStateChangeable> stateChangeableChildren = new List<IStateChangeable>();

            for (int i = 0; i < host.transform.childCount; i++)
            {
                Transform child = host.transform.GetChild(i);
                // Only direct children are scanned, and only the first UIBehaviour on each is
                // checked. A state component placed after another UIBehaviour on the same object
                // is therefore not listed.
                IStateChangeable stateChangeable = child.gameObject.GetComponent<UIBehaviour>() as IStateChangeable;
                if (stateChangeable != null)
                {
                    stateChangeableChildren.Add(stateChangeable);
                }
            }
            return stateChangeableChildren;
        }


        public static string RemoveNumber(string key)
        {
            // Removes every digit; for example, "item12_a3" becomes "item_a".
            return Regex.Replace(key, @"\d", "");
            
        } 
    }
}
