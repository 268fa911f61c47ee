using UnityEngine;

namespace Client.Tests
{
    /// <summary>
    /// Builds objects as a loaded prefab would hold them, and runs frames as the engine would.
    /// </summary>
    internal static class SceneHelpers
    {
        public static GameObject Node(string name, GameObject parent = null, float width = 0, float height = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform);
            }
            Rect(go).sizeDelta = new Vector2(width, height);
            return go;
        }

        public static RectTransform Rect(GameObject go)
        {
            return (RectTransform)go.transform;
        }

        public static void Frames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoop.Frame(deltaTime);
            }
        }
    }
}
