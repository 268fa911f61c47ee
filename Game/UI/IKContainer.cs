/*
 * Declares how UI components that hold children are queried for a child, a component on a child,
 * and their state-driven children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Game.UI
{
    public interface IKContainer
    {
        GameObject GetChild(string childPath);
        T GetChildComponent<T>(string childPath) where T : Component;

        List<IStateChangeable> GetStateChangeableChildren();
    }
}
