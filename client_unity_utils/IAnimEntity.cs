/*
 * Contract for an animation controller bound to a GameObject: playing actions by id, pausing,
 * speed control, frame progress and swapping the animator controller.
 */
using UnityEngine;
namespace client_unity_utils
{
    public interface IAnimEntity
    {
        void Init(GameObject animObject);
        void Play(int actionId);
        void SetTimeScale(float timeScale);
        AnimationClip GetCurrentClipInfo();
        int CurFrame { get; }
        int TotalFrames { get; }
        void Stop();
        bool IsLoop { get; }
        float NormalizeTime { get; }
        void SetAnimatorController(RuntimeAnimatorController controller);
    }
}
