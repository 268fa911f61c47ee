/*
 * Contract for showing a short floating message for a given time, 1.5 by default.
 */
using UnityEngine;

namespace client_unity_utils
{
    public interface IFloatingMsg
    {
        void ShowFloatingTips(string msg, float time = 1.5f);
    }
}
