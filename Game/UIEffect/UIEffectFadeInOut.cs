/*
 * Sizes an image to its parent's RectTransform size, then fades the image's alpha from start to
 * end over time seconds with DOTween. With isLoop, the alpha swings between the two values
 * forever; otherwise it plays once and RevertColor then tweens it back from end to start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Game.UIEffect
{
    public class UIEffectFadeInOut : MonoBehaviour
    {
        public Image fadeImage;
        public float start;
        public float end;
        public float time;
        public bool isLoop;

        private Tweener fadeTweener;

        void Start()
        {
            fadeImage.rectTransform.sizeDelta = transform.parent.GetComponent<RectTransform>().sizeDelta;
            if (isLoop)
            {
                fadeTweener = DOTween.To((value) =>
                {
                    // Only alpha changes; the image's current RGB is read on each step and kept.
                    fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, value);
                }
                , start, end, time).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                fadeTweener = DOTween.To((value) =>
                {
                    fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, value);
                }
                , start, end, time).OnComplete(RevertColor);
            }
        }

        private void RevertColor()
        {
            // Replaces the stored tween, so StopTween kills whichever leg is currently running.
            fadeTweener = DOTween.To((value) =>
            {
                fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, value);
            }
                , end, start, time);
        }

        public void StopTween()
        {
            fadeTweener.Kill();
        }
    }
}
