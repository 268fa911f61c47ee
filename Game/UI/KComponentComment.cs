/*
 * Holds a free-text note on a UI object and has no behaviour.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace Game.UI
{
    public class KComponentComment : UIBehaviour
    {
        public string comment;
    }
}
