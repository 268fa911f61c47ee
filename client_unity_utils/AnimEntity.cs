/*
 * Wraps the Animator on a GameObject to play trigger-driven actions and report progress on layer
 * 0. Init must run first to bind the Animator. Play then caches the clip reported for layer 0, and
 * TotalFrames, CurFrame and IsLoop read that cached clip, so they depend on an earlier Play. Stop
 * and SetTimeScale both write the Animator speed; Stop uses a saved speed to switch between paused
 * and running.
 */
using UnityEngine;

namespace client_unity_utils
{
    public class AnimEntity : IAnimEntity
    {
        private GameObject animObj;
        private Animator animatorOnObj;
        private AnimationClip currentAnimation;
        private float lastSpeed;

        public void Init(GameObject animObject)
        {
            animObj = animObject;
            animatorOnObj = animObj.GetComponent<Animator>();
        }

        public void Play(int actionId)
        {
            // Only positive ids fire a trigger, and the trigger name is the id's decimal text, so
            // 3 fires "3". Zero or negative ids only refresh the cached clip.
            if (actionId > 0)
            {
                this.animatorOnObj.SetTrigger(actionId.ToString());
            }

            // With no clip playing on layer 0, the cached clip stays as it was.
            if(this.animatorOnObj.GetCurrentAnimatorClipInfo(0).Length < 1) { return; }
            currentAnimation = this.animatorOnObj.GetCurrentAnimatorClipInfo(0)[0].clip;
        }

        public void SetTimeScale(float timeScale)
        {
            animatorOnObj.speed = timeScale;
        }

        public int CurFrame
        {
            get
            {
                // Turns progress into a frame count and rounds up: normalizedTime 0.5 with 45
                // total frames gives ceil(22.5) = 23.
                return (int)System.Math.Ceiling(this.animatorOnObj.GetCurrentAnimatorStateInfo(0).normalizedTime * this.TotalFrames);
            }
        }

        public float NormalizeTime
        {
            get
            {
                return this.animatorOnObj.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }
        }

        public int TotalFrames
        {
            get
            {
                // Clip length in seconds times Application.targetFrameRate, rounded up: a 1.5 s
                // clip at 30 gives 45.
                return (int)System.Math.Ceiling(this.currentAnimation.length * Application.targetFrameRate);
            }
        }

        public void Stop()
        {
            // A speed of 0 counts as paused, so this call restores the speed saved when the
            // Animator was last paused here.
            if (animatorOnObj.speed == 0)
            {
                this.animatorOnObj.speed = lastSpeed;
                return;
            }

            lastSpeed = animatorOnObj.speed;
            animatorOnObj.speed = 0;
        }

        public bool IsLoop
        {
            get
            {
                return this.currentAnimation.isLooping;
            }
        }

        public AnimationClip GetCurrentClipInfo()
        {
            return currentAnimation;
        }

        public void SetAnimatorController(RuntimeAnimatorController controller)
        {
            if(this.animObj != null && this.animatorOnObj != null)
            {
                this.animatorOnObj.runtimeAnimatorController = controller;
            }
        }
    }
}
