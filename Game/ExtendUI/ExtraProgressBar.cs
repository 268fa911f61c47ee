/*
 * Drives two stacked UI progress bars with DOTween by setting each bar's width to a fraction of
 * one shared full size. SetBarInit must run first, since it caches the bars and records that full
 * size. SetPrograssPercent moves either bar to a percent, eased or at once. SetBarToFull plays a
 * chain on the extra bar: a first leg to full or empty, then repeated legs, then a last leg to a
 * target percent. Chains and direct updates share fullTweener and the stored fractions, and every
 * direct update pauses a running chain. A base-bar tween can be held paused until the next
 * extra-bar update or the end of a chain.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Game.ExtendUI
{
    public class ExtraProgressBar : MonoBehaviour
    {
        /// <summary>
        /// Seconds for a direct change and for the first leg of SetBarToFull; BarChangeTimeFast is
        /// used for every repeat leg and for the final leg.
        /// </summary>
        private const float BarChangeTimeSlow = 0.5f;
        private const float BarChangeTimeFast = 0.3f;
        /// <summary>
        /// Pause in seconds before the stepped repeat fills and before the final fill, applied only
        /// when the chain is filling, never when it drains.
        /// </summary>
        private const float PartnerUI_Level_Up_Multi_Level_Delay = 0.2f;

        private RectTransform baseBar;
        private RectTransform extraBar;
        private Image extraBarImage;

        /// <summary>
        /// Full width and height shared by every ExtraProgressBar instance; the first SetBarInit
        /// that finds x still zero takes it from its base bar, and every width is a fraction times
        /// this x.
        /// </summary>
        private static Vector2 baseBarScale;
        private Tweener tweenerColor = null;
        private Tweener barTweener = null;
        private Tweener extraBarTweener = null;
        /// <summary>
        /// Last requested fraction (0 to 1) for each bar, used as the start of that bar's next
        /// eased change; it is stored when the change begins, not when its tween ends.
        /// </summary>
        private float barPercent = 0.0f;
        private float extraBarPercent = 0.0f;
        /// <summary>
        /// Eased base-bar tween held paused until the next extra-bar update or the end of a
        /// SetBarToFull chain plays it.
        /// </summary>
        private Tweener delayBaseBarTweener = null;

        private Tweener fullTweener = null;
        private bool isAddProgress = false;
        /// <summary>
        /// Repeat legs still to run in a SetBarToFull chain; the stun path counts it down one leg
        /// at a time, while the no-stun path hands the whole count to SetLoops.
        /// </summary>
        private int addTimes = 0;
        /// <summary>
        /// Final percent (0 to 100) where a SetBarToFull chain stops.
        /// </summary>
        private float progressEndPercent = 1;
        private bool needStun = false;

        #region public api ------------------------------------------------------------------------
        /// <summary>
        /// 释放时调用
        /// </summary>
        public void Dispose()
        {
            baseBar = null;
            extraBar = null;
            extraBarImage = null;

            // Every tweener is killed, so none keeps writing to the released bars; Kill does
            // nothing on one that never ran.
            tweenerColor.Kill();
            tweenerColor = null;

            barTweener.Kill();
            barTweener = null;

            extraBarTweener.Kill();
            extraBarTweener = null;

            fullTweener.Kill();
            fullTweener = null;
        }

        /// <summary>
        /// 初始化
        /// 主动进度条和被动进度条都要调用一遍
        /// </summary>
        /// <param name="baseBarObj"></param>
        /// <param name="extraBarObj"></param>
        public void SetBarInit(GameObject baseBarObj, GameObject extraBarObj)
        {
            if (baseBarObj != null)
            {
                baseBar = baseBarObj.GetComponent<RectTransform>();
            }
            if (extraBarObj != null)
            {
                extraBar = extraBarObj.GetComponent<RectTransform>();
                extraBarImage = extraBarObj.GetComponent<Image>();
            }
            // Only the first call on any instance records the size; later calls, including those
            // for other bars, reuse it, so every bar is drawn against that one full size.
            if (baseBarScale.x == 0)
            {
                baseBarScale = new Vector2(baseBar.sizeDelta.x, baseBar.sizeDelta.y);
            }
            baseBarObj.SetActive(false);
        }

        /// <summary>
        /// 设置进度条初始状态
        /// </summary>
        public void SetBarOriginal()
        {
            // Both bars go back to full width, but barPercent and extraBarPercent are left
            // unchanged, so the next eased change starts from the old fraction rather than from
            // full.
            baseBar.sizeDelta = baseBarScale;
            extraBar.sizeDelta = baseBarScale;
        }

        /// <summary>
        /// 执行进度条闪烁动画
        /// </summary>
        /// <param name="isBlink"></param>
        public void SetExBarBlink(bool isBlink)
        {
            if (isBlink)
            {
                if (tweenerColor == null)
                {
                    // Built once on first use: alpha eases to 0.5 over 0.5 s and back forever
                    // (Yoyo, -1 loops); later calls only resume it.
                    tweenerColor = DOTween.ToAlpha(
                        () => extraBarImage.color,
                        x => extraBarImage.color = x, 0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                }

                tweenerColor.Play();
            }
            else
            {
                if (tweenerColor != null)
                {
                    tweenerColor.Pause();
                    // Resetting to opaque white also replaces any tint the image had.
                    extraBarImage.color = new Color(1, 1, 1, 1);
                }
            }
        }

        private void ChangeColor(float value)
        {
            extraBarImage.color = new Color(1, 1, 1, value);
        }

        /// <summary>
        /// 设置进度条的百分比
        /// </summary>
        /// <param name="percent"></param>
        /// <param name="isBase">是否主动进度条</param>
        /// <param name="isExtra">是否被动进度条</param>
        public void SetPrograssPercent(float percent, bool isBase, bool isExtra, bool needEase = true)
        {
            if (isBase)
            {
                // Percent is 0 to 100; for example, 40 on a bar whose full width is 200 ends at
                // width 80.
                UpdateBarScale(baseBar, percent / 100.0f, needEase);
            }
            if (isExtra)
            {
                // The extra bar is set after the base bar, and only an extra-bar update releases a
                // pending delayed base-bar tween.
                UpdateBarScale(extraBar, percent / 100.0f, needEase);
                //主动进度条价钱，需要执行延迟动画
                TryTriggerDelayBarTween();
            }
        }

        private void TryTriggerDelayBarTween()
        {
            if (delayBaseBarTweener != null)
            {
                // Plays the held tween and clears the field when it finishes, so one held tween
                // runs once.
                delayBaseBarTweener.Play().OnComplete(() => delayBaseBarTweener = null);
            }
        }

        private void UpdateBarScale(RectTransform bar, float percent, bool isEasing = true, bool needDelay = false)
        {
            // Any running fill/overflow sequence is paused first so it cannot keep overwriting the
            // width being set now; fullTweener must already exist.
            fullTweener.Pause();

            // Picks the tween slot and stored fraction of whichever bar was passed; any bar that
            // is not baseBar is handled as the extra bar.
            Tweener tweener;
            float currPercent;
            if (bar == baseBar)
            {
                tweener = barTweener;
                currPercent = barPercent;
                barPercent = percent;
            }
            else
            {
                tweener = extraBarTweener;
                currPercent = extraBarPercent;
                extraBarPercent = percent;
            }
            if (tweener != null)
            {
                // The old tween is paused before being replaced, so it stops moving the bar before
                // the new one starts.
                tweener.Pause();
            }

            if (isEasing)
            {
                // Eases the width from the previously stored fraction to the new one over
                // BarChangeTimeSlow; for example, 0.2 to 0.6 on a bar of full width 200 goes from
                // 40 to 120.
                tweener = DOTween.To((value) =>
                {
                    bar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                },
                currPercent, percent, BarChangeTimeSlow).Play();

                if (bar == baseBar)
                {
                    barTweener = tweener;
                }
                else
                {
                    extraBarTweener = tweener;
                }

                if (needDelay)
                {
                    // With needDelay, the new tween is paused right after it starts and kept for
                    // TryTriggerDelayBarTween.
                    delayBaseBarTweener = tweener.Pause();
                }
            }
            else
            {
                // Without easing, the width jumps at once; the stored fraction was already updated
                // above.
                bar.sizeDelta = new Vector2(percent * baseBarScale.x, baseBarScale.y);
            }
        }

        /// <summary>
        /// 设置进度条动画
        /// </summary>
        /// <param name="endPercent"></param>
        /// <param name="isAdd"></param>
        /// <param name="times"></param>
        /// <param name="isStun"></param>
        public void SetBarToFull(float endPercent, bool isAdd, int times, bool isStun = true)
        {
            // Starts a chain: a first leg from the current extra fraction to full (isAdd) or to
            // empty, then repeat legs, then OnRepeatEnd's leg to endPercent, then AfterRepeatEnd.
            isAddProgress = isAdd;
            needStun = isStun;

            //处理动画的执行次数
            if (times != 0)
            {
                addTimes = times - 1;
            }
            else
            {
                addTimes = times;
            }

            progressEndPercent = endPercent;

            // Stops any chain already running before the new first leg replaces it.
            fullTweener.Pause();
            if (isStun)
            {
                if (isAdd)
                {
                    //先将进度条加满，然后等待溢出的补充，再次填满
                    fullTweener = DOTween.To((value) =>
                    {
                        extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                    },
                    extraBarPercent, 1, BarChangeTimeSlow).SetEase(Ease.InQuart).OnComplete(RepeatToFullWithStun).Play();
                }
                else
                {
                    //hp经验条掉血至0，等待血瓶的恢复，血量归零
                    fullTweener = DOTween.To((value) =>
                    {
                        extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                    },
                    extraBarPercent, 0, BarChangeTimeSlow).SetEase(Ease.InQuart).OnComplete(RepeatToFullWithStun).Play();
                }
            }
            else
            {
                //不停顿
                if (isAdd)
                {
                    fullTweener = DOTween.To((value) =>
                    {
                        extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                    },
                    extraBarPercent, 1, BarChangeTimeSlow).SetEase(Ease.InQuart).OnComplete(RepeatToFullNoStun).Play();
                }
                else
                {
                    fullTweener = DOTween.To((value) =>
                    {
                        extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                    },
                    extraBarPercent, 0, BarChangeTimeSlow).SetEase(Ease.InQuart).OnComplete(RepeatToFullNoStun).Play();
                }
            }
        }

        /// <summary>
        /// 进度条动画有停顿
        /// </summary>
        private void RepeatToFullWithStun()
        {
            fullTweener.Pause();
            // Each call runs one repeat leg and chains to itself, counting addTimes down to zero;
            // at zero it moves on to the final leg.
            if (addTimes == 0)
            {
                OnRepeatEnd();
                return;
            }
            --addTimes;

            if (isAddProgress)
            {
                //先将进度条加满，然后等待溢出的补充，再次填满
                fullTweener = DOTween.To((value) =>
                {
                    extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                },
                0, 1, BarChangeTimeFast).SetEase(Ease.InQuart)
                    .SetDelay(PartnerUI_Level_Up_Multi_Level_Delay)
                    .OnComplete(RepeatToFullWithStun).Play();
            }
            else
            {
                //hp经验条掉血至0，等待血瓶的恢复，血量归零
                fullTweener = DOTween.To((value) =>
                {
                    extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                },
                1, 0, BarChangeTimeFast).SetEase(Ease.InQuart).OnComplete(RepeatToFullWithStun).Play();
            }
        }
        /// <summary>
        /// 进度条动画没有停顿
        /// </summary>
        private void RepeatToFullNoStun()
        {
            fullTweener.Pause();
            // Unlike the stun path, addTimes is not decremented here; the remaining legs run as
            // one tween looped addTimes times back to back, and its completion goes to
            // OnRepeatEnd.
            if (addTimes == 0)
            {
                OnRepeatEnd();
                return;
            }
            if (isAddProgress)
            {
                //先将进度条加满，然后等待溢出的补充，再次填满
                fullTweener = DOTween.To((value) =>
                {
                    extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                },
                0, 1, BarChangeTimeFast).SetEase(Ease.InQuart).SetLoops(addTimes, LoopType.Restart)
                    .OnComplete(OnRepeatEnd).Play();
            }
            else
            {
                //hp经验条掉血至0，等待血瓶的恢复，血量归零
                fullTweener = DOTween.To((value) =>
                {
                    extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                },
                1, 0, BarChangeTimeFast).SetEase(Ease.InQuart).SetLoops(addTimes, LoopType.Restart)
                    .OnComplete(OnRepeatEnd).Play();
            }
        }

        /// <summary>
        /// 执行完重复动画的后续操作（填满进度条）
        /// </summary>
        private void OnRepeatEnd()
        {
            fullTweener.Pause();

            // The final leg starts from empty (filling) or from full (draining), not from the
            // current width, and ends at progressEndPercent / 100; for example, 35 stops at 0.35
            // of full width.
            if (isAddProgress)
            {
                fullTweener = DOTween.To((value) =>
                {
                    extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                },
                0, progressEndPercent / 100.0f, BarChangeTimeFast).SetEase(Ease.InQuart).SetDelay(PartnerUI_Level_Up_Multi_Level_Delay)
                    .OnComplete(AfterRepeatEnd).Play();
            }
            else
            {
                fullTweener = DOTween.To((value) =>
                {
                    extraBar.sizeDelta = new Vector2(value * baseBarScale.x, baseBarScale.y);
                },
                1, progressEndPercent / 100.0f, BarChangeTimeFast).SetEase(Ease.InQuart)
                    .OnComplete(AfterRepeatEnd).Play();
            }
        }

        /// <summary>
        /// 重复动画完全播放完之后
        /// </summary>
        private void AfterRepeatEnd()
        {
            // Only at this point is the extra fraction stored, so a later eased update starts
            // where the chain stopped; until now the chain has left extraBarPercent at its old
            // value.
            extraBarPercent = progressEndPercent / 100.0f;
            TryTriggerDelayBarTween();
        }
        #endregion
    }
}
