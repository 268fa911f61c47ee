/*
 * A KScrollbar that sets its direction to top to bottom.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class KVScrollbar : KScrollbar
    {
        protected override void SetDirection()
        {
            direction = Direction.TopToBottom;
        }
    }
}
