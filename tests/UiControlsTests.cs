/*
 * Checks the state-driven UI controls: state holders that show one child per state, buttons and
 * toggles that push pointer states to them, a toggle group, a slider and scrollbars that size
 * their handles, percent bars, an image rotator and a shared-material effect. States builds a
 * holder whose children are named after its states, and Shown requires exactly one of them to be
 * active, so every state assertion also checks that the others are hidden. Components get their
 * settings before they run, or in an inactive object activated afterwards, so their setup runs as
 * it would for a loaded prefab.
 */
using System.Linq;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Client.Tests.SceneHelpers;

namespace Client.Tests
{
    public class UiControlsTests
    {
        /// <summary>
        /// One event, shared by every call that needs no position.
        /// </summary>
        private static readonly PointerEventData Pointer = new PointerEventData();

        /// <summary>
        /// A state holder 20x10 with one 20x10 child per state, each with an ImageResizer.
        /// </summary>
        private static T States<T>(string name, GameObject parent, params string[] states) where T : StateChangeable
        {
            GameObject holder = Node(name, parent, 20, 10);
            T changeable = holder.AddComponent<T>();
            // Set before any child exists; each child is then named after its state.
            changeable.stateList = states;
            foreach (string state in states)
            {
                Node(state, holder, 20, 10).AddComponent<ImageResizer>();
            }
            return changeable;
        }

        private static GameObject Shown(StateChangeable changeable)
        {
            // Single throws if no child or more than one is active.
            return Enumerable.Range(0, changeable.transform.childCount).Select(i => changeable.transform.GetChild(i).gameObject).Single(go => go.activeSelf);
        }

        private static Vector2 ShownSize(StateChangeable changeable)
        {
            return Rect(Shown(changeable)).sizeDelta;
        }

        [Fact]
        public void StateTextAndStateImageShowOneStateAndScaleTheShownOne()
        {
            StateText text = States<StateText>("label", null, "normal", "over");

            text.State = "normal";
            Assert.Equal("normal", Shown(text).name);
            // StateText scales by localScale, and the scale reaches the state shown after it was
            // set.
            text.ScaleX = 2;
            text.State = "over";
            Assert.Equal("over", Shown(text).name);
            Assert.Equal(new Vector3(2, 1, 1), Shown(text).transform.localScale);
            text.State = "pressed";
            // Setting a state not in the list leaves the current one.
            Assert.Equal("over", text.State);

            StateImage image = States<StateImage>("icon", null, "normal", "over");
            image.State = "over";
            image.ScaleX = 0.5f;
            // StateImage scales the shown child's size instead: 20 * 0.5 = 10, while the hidden
            // normal child keeps 20.
            Assert.Equal(new Vector2(10, 10), ShownSize(image));
            Assert.Equal(new Vector2(20, 10), Rect(image.transform.Find("normal").gameObject).sizeDelta);
        }

        [Fact]
        public void KButtonPushesPointerStatesToItsChildren()
        {
            GameObject go = Node("button");
            StateImage background = States<StateImage>("bg", go, "normal", "over", "down", "disable");
            StateText label = States<StateText>("label", go, "normal", "over", "down", "disable");
            go.AddComponent<KButtonStateBunch>();
            KButton button = go.AddComponent<KButton>();
            // One frame lets the button set itself up before the checks.
            Frames(1);
            Assert.Equal(Selectable.Transition.None, button.transition);
            Assert.Equal("normal", label.State);

            button.OnPointerEnter(Pointer);
            Assert.Equal("over", background.State);
            button.OnPointerDown(Pointer);
            Assert.Equal("down", Shown(background).name);
            button.OnPointerUp(Pointer);
            // Pointer up goes back to normal, not over, though enter came before it.
            Assert.Equal("normal", label.State);

            button.interactable = false;
            button.OnPointerEnter(Pointer);
            // When not interactable, even a pointer enter shows disable on both children.
            Assert.Equal("disable", background.State);
            Assert.Equal("disable", label.State);
            button.interactable = true;
            // Making it interactable again goes straight to normal.
            Assert.Equal("normal", background.State);

            // A state set while the button is hidden shows once it is shown again.
            go.SetActive(false);
            button.interactable = false;
            go.SetActive(true);
            Assert.Equal("disable", label.State);
        }

        [Fact]
        public void KToggleFlipsOnClickShowsItsCheckmarkAndRaisesPointerEvents()
        {
            GameObject go = Node("toggle");
            StateImage background = States<StateImage>("bg", go, "normal", "over", "down", "disable");
            GameObject checkmark = Node("checkmark", go);
            KToggle toggle = go.AddComponent<KToggle>();
            Frames(1);
            // isOn starts false, so the checkmark is hidden.
            Assert.False(checkmark.activeSelf);
            string raised = "";
            toggle.OnPointerDownEvent += position => raised += "down" + position.x;
            toggle.OnPointerUpEvent += () => raised += " up";
            toggle.OnPointerClickEvent += () => raised += " click";
            toggle.OnPointerExitEvent += () => raised += " exit";

            // pressPosition.x is handed to OnPointerDownEvent, giving down7.
            toggle.OnPointerDown(new PointerEventData { pressPosition = new Vector2(7, 0) });
            Assert.Equal("down", background.State);
            toggle.OnPointerUp(Pointer);
            toggle.OnPointerClick(Pointer);
            Assert.True(toggle.isOn);
            Assert.True(checkmark.activeSelf);
            toggle.OnPointerEnter(Pointer);
            Assert.Equal("over", background.State);
            toggle.OnPointerExit(Pointer);
            // Each handler raises its event once, in the order called.
            Assert.Equal("down7 up click exit", raised);

            go.SetActive(false);
            Assert.Equal("disable", background.State);
            go.SetActive(true);
            Assert.Equal("normal", background.State);
        }

        [Fact]
        public void KToggleWithFakeDisableSwallowsClicksAndShowsFakeDisable()
        {
            GameObject go = Node("fake toggle");
            StateImage background = States<StateImage>("bg", go, "normal", "over", "down", "fake_disable");
            Node("checkmark", go);
            KToggleWithFakeDisable toggle = go.AddComponent<KToggleWithFakeDisable>();
            Frames(1);

            toggle.FakeDisable = true;
            toggle.OnPointerDown(Pointer);
            toggle.OnPointerClick(Pointer);
            Assert.Equal("fake_disable", background.State);
            Assert.False(toggle.isOn);

            toggle.FakeDisable = false;
            // IsClickValid = false swallows only the next click; the one after flips isOn.
            toggle.IsClickValid = false;
            toggle.OnPointerClick(Pointer);
            Assert.False(toggle.isOn);
            toggle.OnPointerClick(Pointer);
            Assert.True(toggle.isOn);
            // The state goes back to normal once FakeDisable is off and a click lands.
            Assert.Equal("normal", background.State);
        }

        [Fact]
        public void KToggleGroupKeepsOneOnAndReportsTheIndex()
        {
            // A tabs prefab whose tabs are saved in its group, the first one on.
            GameObject prefab = Node("tabs");
            // Inactive while built, so the toggles wake only in the instantiated copy, with their
            // group links carried over to the copy's group.
            prefab.SetActive(false);
            KToggleGroup prefabGroup = prefab.AddComponent<KToggleGroup>();
            for (int i = 0; i < 3; i++)
            {
                GameObject tab = Node("tab" + i, prefab);
                Node("checkmark", tab);
                KToggle tabToggle = tab.AddComponent<KToggle>();
                tabToggle.group = prefabGroup;
                tabToggle.isOn = i == 0;
            }
            GameObject go = Object.Instantiate(prefab);
            go.SetActive(true);
            KToggleGroup group = go.GetComponent<KToggleGroup>();
            // In hierarchy order, tab0 to tab2.
            KToggle[] toggles = go.GetComponentsInChildren<KToggle>();
            // The frame lets the copy's toggles and group finish their start-up.
            Frames(1);
            string raised = "";
            group.onSelectedIndexChanged.AddListener(index => raised += index);

            toggles[2].OnPointerClick(Pointer);
            // Clicking a toggle raises the group's index once.
            Assert.Equal("2", raised);
            Assert.Equal(2, group.SelectIndex);
            Assert.Equal(new[] { false, false, true }, toggles.Select(t => t.isOn));
            Assert.False(toggles[0].transform.Find("checkmark").gameObject.activeSelf);

            group.SetInitIndex(1);
            group.SetInitIndex(1);
            // Setting the same index twice raises only one change.
            Assert.Equal("21", raised);
            Assert.Equal(new[] { false, true, false }, toggles.Select(t => t.isOn));

            group.SelectIndex = -1;
            Assert.Equal(-1, group.SelectIndex);
            // An index of -1 turns every toggle off.
            Assert.DoesNotContain(toggles, t => t.isOn);
            group.SelectIndex = 1;
            Assert.True(toggles[1].isOn);

            group.SetAllToggleFalse();
            Assert.Equal(-1, group.SelectIndex);
            Assert.DoesNotContain(toggles, t => t.isOn);

            group.UnregisterToggle(toggles[0]);
            Assert.Null(toggles[0].group);
            // Unregistering clears the toggle's group and drops it from the list.
            Assert.Equal(new[] { toggles[1], toggles[2] }, group.GetToggleList());
            group.RegisterToggle(toggles[0]);
            // Re-registered, toggles[0] is back in first place, not appended at the end.
            Assert.Equal(toggles, group.GetToggleList());
        }

        [Fact]
        public void KSliderFillsByValueAndScrollbarHandlesGrowWithSize()
        {
            GameObject sliderGo = Node("slider");
            StateImage fill = States<StateImage>("fill", Node("fillArea", sliderGo), "normal");
            KSlider slider = sliderGo.AddComponent<KSlider>();

            GameObject horizontalGo = Node("hbar");
            StateImage background = States<StateImage>("bg", horizontalGo, "normal", "over", "down");
            StateImage horizontalHandle = States<StateImage>("handle", Node("handleArea", horizontalGo, 200, 20), "normal");
            // Scrollbar handles are 20x10 inside a 200-long area.
            KHScrollbar horizontal = horizontalGo.AddComponent<KHScrollbar>();

            GameObject verticalGo = Node("vbar");
            StateImage verticalHandle = States<StateImage>("handle", Node("handleArea", verticalGo, 20, 200), "normal");
            KVScrollbar vertical = verticalGo.AddComponent<KVScrollbar>();
            Frames(1);

            slider.value = 0.25f;
            // Fill width is value times 20: 0.25 gives 5.
            Assert.Equal(new Vector2(5, 10), ShownSize(fill));
            slider.value = 3;
            // A value of 3 gives no more than the full 20.
            Assert.Equal(new Vector2(20, 10), ShownSize(fill));

            // The handle grows by the area's length times size: (200 * 0.5 + 20) / 20 = 6.
            horizontal.size = 0.5f;
            horizontal.value = 0.3f;
            Assert.Equal(6, horizontalHandle.ScaleX, 4);
            // The shown handle is 20 * 6 = 120 wide.
            Assert.Equal(new Vector2(120, 10), ShownSize(horizontalHandle));
            vertical.size = 0.5f;
            vertical.value = 0.3f;
            // The vertical bar uses the area's height and the handle's height of 10: (200 * 0.5 +
            // 10) / 10 = 11.
            Assert.Equal(11, verticalHandle.ScaleY, 4);
            Assert.Equal(1, verticalHandle.ScaleX);

            // The background follows the horizontal bar's pointer states.
            Assert.Equal("normal", background.State);
            horizontal.OnPointerDown(Pointer);
            Assert.Equal("down", background.State);
            horizontal.OnPointerEnter(Pointer);
            // Entering after a press shows over.
            Assert.Equal("over", background.State);
        }

        [Fact]
        public void PercentBarsFollowPercentAndValueClamped()
        {
            GameObject progressGo = Node("progress");
            StateImage bar = States<StateImage>("bar", progressGo, "normal");
            KProgressBar progress = progressGo.AddComponent<KProgressBar>();
            progress.Percent = 40;
            // 40% of the 20-wide bar is 8.
            Assert.Equal(new Vector2(8, 10), ShownSize(bar));
            progress.Value = 1.5f;
            // Value is a fraction of 1, so 1.5 is held to 100%.
            Assert.Equal(100, progress.Percent);

            GameObject maskGo = Node("mask bar", null, 200, 20);
            GameObject maskFill = Node("fill", maskGo, 200, 20);
            MaskPercentBar mask = maskGo.AddComponent<MaskPercentBar>();
            mask.Value = 0.25f;
            // The fill slides left by the part not shown: -(1 - 0.25) * 200 = -150.
            Assert.Equal(-150, Rect(maskFill).anchoredPosition.x, 4);
            mask.Percent = 150;
            Assert.Equal(0, Rect(maskFill).anchoredPosition.x, 4);
            // A percent above 100 is held to 100, putting the fill at 0.
            Assert.Equal(100, mask.Percent);

            StateImage simpleImage = States<StateImage>("simple bar", null, "normal");
            SimplePercentBar simple = simpleImage.gameObject.AddComponent<SimplePercentBar>();
            // One frame so the bar is set up before its percent is used.
            Frames(1);
            simple.Percent = 50;
            Assert.Equal(new Vector2(10, 10), ShownSize(simpleImage));
            simple.Value = -2;
            // Negative values are held to 0%.
            Assert.Equal(0, simple.Percent);
        }

        [Fact]
        public void ImageRotatorCentresItsPivotAndTurnsByAngleZ()
        {
            GameObject go = Node("arrow", null, 100, 40);
            Rect(go).pivot = new Vector2(0, 1);
            Rect(go).anchoredPosition = new Vector2(10, -20);
            ImageRotator rotator = go.AddComponent<ImageRotator>();
            // The pivot moves to the centre and the position follows, so the image stays in place:
            // (10 + 100 * 0.5, -20 - 40 * 0.5) = (60, -40).
            Assert.Equal(new Vector2(60, -40), Rect(go).anchoredPosition);
            Assert.Equal(new Vector2(0.5f, 0.5f), Rect(go).pivot);

            rotator.angleZ = 370;
            // Angles are wrapped into 0 to 360: 370 reads 10.
            Assert.Equal(10, rotator.angleZ, 4);
            Assert.Equal(10, go.transform.localEulerAngles.z, 3);
            rotator.angleZ = -450;
            // -450 + 720 = 270.
            Assert.Equal(270, go.transform.localEulerAngles.z, 3);
        }

        [Fact]
        public void ImageSolidFillEffectSharesOneMaterialPerSetting()
        {
            // Instantiate makes a separate material object to hand to the effects.
            Material source = Object.Instantiate(Node("source").AddComponent<Image>().material);
            Image first = SolidFill("first", source, 0.5f);
            Image second = SolidFill("second", source, 0.5f);
            Image third = SolidFill("third", source, 0.75f);

            Assert.Equal("Default UI Material", first.material.name);
            Assert.NotSame(source, first.material);
            // The same settings share one material object; a different percentage gets another.
            Assert.Same(first.material, second.material);
            Assert.NotSame(first.material, third.material);

            ImageSolidFillEffect effect = first.GetComponent<ImageSolidFillEffect>();
            effect.percentage = 0.75f;
            effect.SetEffect();
            // After SetEffect, the changed percentage picks up the material already made for 0.75.
            Assert.Same(third.material, first.material);

            // Only the default UI material is replaced on waking.
            GameObject custom = Node("custom");
            custom.SetActive(false);
            Image customImage = custom.AddComponent<Image>();
            customImage.material = source;
            custom.AddComponent<ImageSolidFillEffect>().material = source;
            custom.SetActive(true);
            Assert.Same(source, customImage.material);
        }

        /// <summary>
        /// Its settings are in place before it wakes, as a prefab's serialized values are.
        /// </summary>
        private static Image SolidFill(string name, Material material, float percentage)
        {
            GameObject go = Node(name);
            go.SetActive(false);
            Image image = go.AddComponent<Image>();
            ImageSolidFillEffect effect = go.AddComponent<ImageSolidFillEffect>();
            effect.material = material;
            effect.mode = "solid";
            effect.color = new Color(1, 0, 0, 1);
            effect.percentage = percentage;
            go.SetActive(true);
            return image;
        }
    }
}
