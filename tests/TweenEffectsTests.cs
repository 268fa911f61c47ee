/*
 * Checks timed UI effects by stepping frames of fixed length and comparing widths, alpha,
 * positions and angles with hand-worked values. Most tests use Step, so eight frames make one
 * second and a one-second effect reaches its end exactly. The progress-bar test also covers
 * repeated fills, blinking and disposing mid-animation; the rest cover fading, moving, two
 * rotators and the underline copy.
 */
using Game.ExtendUI;
using Game.UIEffect;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Client.Tests.SceneHelpers;

namespace Client.Tests
{
    public class TweenEffectsTests
    {
        /// <summary>
        /// One eighth is exact in binary, so summed frame times land on 0.5 s and 1 s without
        /// drift.
        /// </summary>
        private const float Step = 0.125f;

        /// <summary>
        /// How many fills start over the frames: in add mode the width only drops when one does.
        /// </summary>
        private static int FillsStarted(RectTransform bar, int frames)
        {
            int fills = 0;
            float last = bar.sizeDelta.x;
            for (int i = 0; i < frames; i++)
            {
                PlayerLoop.Frame(0.05f);
                // Only a drop of more than 1 counts; smaller shrinks do not.
                fills += bar.sizeDelta.x < last - 1 ? 1 : 0;
                last = bar.sizeDelta.x;
            }
            return fills;
        }

        [Fact]
        public void ExtraProgressBarSizesEachBarFillsAsOftenAsAskedBlinksAndStops()
        {
            GameObject baseBar = Node("base bar", null, 200, 20);
            GameObject extraBar = Node("extra bar", null, 200, 20);
            Image extraImage = extraBar.AddComponent<Image>();
            ExtraProgressBar bars = Node("bars").AddComponent<ExtraProgressBar>();
            bars.SetBarInit(baseBar, extraBar);
            // SetBarInit leaves the base bar inactive.
            Assert.False(baseBar.activeSelf);

            bars.SetPrograssPercent(40, true, false, false);
            // 40% of 200 is 80; the extra bar stays at its full 200.
            Assert.Equal(new Vector2(80, 20), Rect(baseBar).sizeDelta);
            Assert.Equal(new Vector2(200, 20), Rect(extraBar).sizeDelta);
            bars.SetPrograssPercent(20, true, false);
            Frames(2, Step);
            // Two frames (0.25 s) in, the base bar is halfway from 80 to the 40 that 20% gives.
            Assert.Equal(60, Rect(baseBar).sizeDelta.x, 3);
            bars.SetPrograssPercent(60, false, true);
            Frames(4, Step);
            Assert.Equal(new Vector2(40, 20), Rect(baseBar).sizeDelta);
            // The 60% call leaves the base at 40 and brings the extra bar to 120.
            Assert.Equal(120, Rect(extraBar).sizeDelta.x, 3);

            // Three fills with and without the stun, each ending at 40%.
            bars.SetBarToFull(40, true, 3, false);
            // 60 frames of 0.05 s are three seconds, long enough for all three fills to start.
            Assert.Equal(3, FillsStarted(Rect(extraBar), 60));
            Assert.Equal(80, Rect(extraBar).sizeDelta.x, 3);
            bars.SetBarToFull(40, true, 3);
            Assert.Equal(3, FillsStarted(Rect(extraBar), 60));
            Assert.Equal(80, Rect(extraBar).sizeDelta.x, 3);

            // A tinted bar blinks; once stopped it is white, and blinks white again.
            extraImage.color = new Color(1, 0.5f, 0, 1);
            bars.SetExBarBlink(true);
            Frames(2, Step);
            // Alpha after 0.25 s of blinking; the 0.625 below is after 0.125 s.
            Assert.Equal(0.75f, extraImage.color.a, 3);
            bars.SetExBarBlink(false);
            Frames(2, Step);
            Assert.Equal(1, extraImage.color.a);
            bars.SetExBarBlink(true);
            Frames(1, Step);
            Color blinking = extraImage.color;
            Assert.Equal(new[] { 1f, 1f, 1f, 0.625f }, new[] { blinking.r, blinking.g, blinking.b, blinking.a });
            bars.SetExBarBlink(false);

            // Disposed while a fill runs, the bar stays as it was.
            bars.SetBarToFull(40, true, 3);
            Frames(2, Step);
            bars.SetExBarBlink(true);
            bars.Dispose();
            float width = Rect(extraBar).sizeDelta.x;
            Frames(4, Step);
            // After Dispose, four more frames change neither the width nor the alpha.
            Assert.Equal(width, Rect(extraBar).sizeDelta.x);
            Assert.Equal(1, extraImage.color.a);
        }

        private static Image Fade(bool isLoop)
        {
            GameObject panel = Node("fade panel", null, 300, 200);
            UIEffectFadeInOut fade = Node("fade", panel).AddComponent<UIEffectFadeInOut>();
            fade.fadeImage = fade.gameObject.AddComponent<Image>();
            fade.start = 0;
            fade.end = 1;
            fade.time = 1;
            fade.isLoop = isLoop;
            return fade.fadeImage;
        }

        [Fact]
        public void FadeInOutGoesAndComesBackOnceOrLoops()
        {
            Image once = Fade(false);
            Image looping = Fade(true);

            Frames(4, Step);
            // The fade image is stretched to its parent's 300x200.
            Assert.Equal(new Vector2(300, 200), once.rectTransform.sizeDelta);
            Assert.Equal(0.5f, once.color.a, 4);
            Frames(4, Step);
            Assert.Equal(1, once.color.a, 4);
            Frames(12, Step);
            // Twenty frames are 2.5 s: the single fade went up over the first second, back down
            // over the second, and stays at 0.
            Assert.Equal(0, once.color.a, 4);
            Assert.Equal(0.5f, looping.color.a, 4);
            Frames(8, Step);
            Assert.Equal(0, once.color.a, 4);
            // The looping fade repeats every 2 s: at 2.5 s it is halfway up and at 3.5 s halfway
            // down, both 0.5.
            Assert.Equal(0.5f, looping.color.a, 4);
        }

        [Fact]
        public void MoveGoesOutAndBackOnce()
        {
            UIEffectMove move = Node("mover").AddComponent<UIEffectMove>();
            move.transform.localPosition = new Vector3(10, 0, 0);
            move.StartPos = new Vector3(5, 0, 0);
            move.EndPos = new Vector3(100, 0, 0);
            move.Time = 1;

            Frames(4, Step);
            // Start and end are offsets from the local x of 10: halfway gives 10 + (5 + 100) / 2 =
            // 62.5.
            Assert.Equal(62.5f, move.transform.localPosition.x, 3);
            Frames(4, Step);
            Assert.Equal(110, move.transform.localPosition.x, 3);
            Frames(12, Step);
            // At 2.5 s it is back at the start, 10 + 5 = 15.
            Assert.Equal(15, move.transform.localPosition.x, 3);
        }

        [Fact]
        public void RotatorsTurnFrameByFrame()
        {
            GameObject wheel = Node("wheel");
            UIEffectRotateImage spinner = Node("spinner").AddComponent<UIEffectRotateImage>();
            spinner.RotationSpeed = 10;
            spinner.Obj2 = wheel.transform;
            RotationImage stepper = Node("stepper").AddComponent<RotationImage>();
            stepper.UpdateDelay = 2;

            Frames(8);

            // 10 degrees per frame over 8 frames; the 0.1 s delta time does not scale it.
            Assert.Equal(80, wheel.transform.localEulerAngles.z, 3);
            // A 30 degree step every UpdateDelay + 2 frames, the first at 0.
            Assert.Equal(30, stepper.transform.localEulerAngles.z, 3);
        }

        [Fact]
        public void UnderLineCopiesItsTextAsUnderscoresWithoutItself()
        {
            GameObject panel = Node("underline panel");
            GameObject link = Node("link", panel, 90, 30);
            link.transform.localScale = new Vector3(2, 2, 1);
            link.AddComponent<Text>().text = "ab\u4e2d";
            UnderLine underLine = link.AddComponent<UnderLine>();

            Frames(2);

            GameObject copy = underLine.GetUnderlineObject();
            Assert.Same(panel.transform, copy.transform.parent);
            Assert.Equal(2, panel.transform.childCount);
            // Three characters become four underscores: the test expects two for the CJK character
            // and one for each Latin letter.
            Assert.Equal("____", copy.GetComponent<Text>().text);
            // The copy carries no UnderLine, so it does not make a copy of itself.
            Assert.Null(copy.GetComponent<UnderLine>());
            Assert.Equal(new Vector2(90, 30), Rect(copy).sizeDelta);
            Assert.Equal(new Vector3(2, 2, 1), copy.transform.localScale);
            Assert.Equal("ab\u4e2d", link.GetComponent<Text>().text);
        }
    }
}
