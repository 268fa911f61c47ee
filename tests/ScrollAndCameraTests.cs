/*
 * Drives the list, paged scroll and scroll-view components and two camera controllers through
 * their public calls and pointer handlers, then checks positions, events and visibility against
 * worked numbers. Objects are built with SceneHelpers in the layout a prefab would have, and
 * frames are stepped by hand, so animation results depend on the delta times passed. Drag gives
 * the content's stretched position mid-drag, and Lit reads which pager dot is shown.
 */
using System.Collections.Generic;
using System.Linq;
using Game.ExtendUI;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Client.Tests.SceneHelpers;

namespace Client.Tests
{
    public class ScrollAndCameraTests
    {
        private static void AssertAt(float x, float y, KList.KListItemBase item)
        {
            Assert.Equal(new Vector2(x, y), Rect(item.gameObject).anchoredPosition);
        }

        [Fact]
        public void KListLaysOutRenumbersRemovesAndSelects()
        {
            // Under a half-scale canvas, items keep the template's own scale.
            GameObject canvas = Node("list canvas");
            GameObject listGo = Node("list", canvas);
            Node("item", listGo, 50, 20);
            canvas.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            KList list = listGo.AddComponent<KList>();
            list.SetGap(5, 4);
            list.SetPadding(1, 2, 3, 6);
            list.SetDirection(KList.KListDirection.Column, 2);

            KList.KListItem a = list.AddItem<KList.KListItem>("a");
            list.SetDataList<KList.KListItem>(new List<object> { "b", "c" });
            KList.KListItem first = list.AddItemAt<KList.KListItem>("first", 0);
            // AddItemAt 0 goes before a, and SetDataList appends b and c after it.
            Assert.Equal(new object[] { "first", "a", "b", "c" }, list.ItemList.Select(item => item.Data));
            // Two columns: x = 6 + column * (50 + 5) and y = -(1 + row * (20 + 4)), so index 1
            // sits at (61, -1) and index 3 at (61, -25).
            AssertAt(6, -1, first);
            AssertAt(61, -1, a);
            AssertAt(61, -25, list[3]);
            // Item names follow their index, so a is renamed item_1 once first takes index 0.
            Assert.Equal("item_1", a.name);
            Assert.Equal(new Vector3(1, 1, 1), list[2].transform.localScale);

            GameObject removed = a.gameObject;
            list.RemoveItem(a);
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // not see.
            Assert.True(removed == null);
            // Four children: the template plus the three remaining items.
            Assert.Equal(4, listGo.transform.childCount);
            Assert.Equal(new[] { 0, 1, 2 }, list.ItemList.Select(item => item.Index));
            AssertAt(61, -1, list[1]);

            list.SetDirection(KList.KListDirection.Row, 1);
            list.AddItem<KList.KListItem>("d");
            // One row: 6 + 3 * 55 = 171.
            AssertAt(171, -1, list[3]);
            // The row ends at 171 + 50 + 2 = 223 wide: three 100-wide pages.
            Assert.Equal(3, list.CalculateTotalPage(new Vector2(100, 50)));
            // Without d the row shrinks to 116 + 50 + 2 = 168 wide: two pages.
            list.RemoveItem(3);
            Assert.Equal(2, list.CalculateTotalPage(new Vector2(100, 50)));

            List<int> selected = new List<int>();
            list.onSelectedIndexChanged.AddListener(selected.Add);
            // The repeated click on item 2 raises no second event.
            list[2].OnPointerClick(new PointerEventData());
            list[2].OnPointerClick(new PointerEventData());
            list[0].OnPointerClick(new PointerEventData());
            Assert.Equal(new[] { 2, 0 }, selected);
            Assert.True(list[0].IsSelected);
            Assert.False(list[2].IsSelected);
        }

        /// <summary>
        /// A page view: a 400-wide mask holding the content, a pager of dots, and arrows.
        /// </summary>
        private static KScrollPage PageView(out GameObject pager, out GameObject arrow)
        {
            // Pages are 400 wide, the mask's width, so page n settles at x = -400 * n.
            GameObject go = Node("pages");
            GameObject mask = Node("mask", go, 400, 300);
            Rect(mask).pivot = new Vector2(0, 1);
            Node("content", mask);
            pager = Node("pager", go);
            // The pager's dot template; Lit reads its Image_spotlight child to tell which page is
            // current.
            Node("Image_spotlight", Node("item", pager, 10, 10));
            pager.AddComponent<ScrollPageDisplay>();
            arrow = Node("arrow", go);
            Node("Image_arrowPrev", arrow);
            Node("Image_arrowNext", arrow);
            arrow.AddComponent<ScrollPageArrow>();
            return go.AddComponent<KScrollPage>();
        }

        /// <summary>
        /// Drags, lets go and runs three seconds of frames; gives the content's x before letting go.
        /// </summary>
        private static float Drag(KScrollPage page, float fromX, float toX)
        {
            page.OnBeginDrag(new PointerEventData { position = new Vector2(fromX, -100) });
            page.OnDrag(new PointerEventData { position = new Vector2(toX, -100) });
            // Read before OnEndDrag, so this is the stretched position, not the settled one.
            float dragged = Rect(page.GetChild("mask/content")).anchoredPosition.x;
            page.OnEndDrag(new PointerEventData { position = new Vector2(toX, -100) });
            // 90 frames of 1/30 s give the settle animation three seconds.
            Frames(90, 1 / 30f);
            return dragged;
        }

        private static bool[] Lit(GameObject pager)
        {
            return pager.GetComponent<KList>().ItemList.Select(dot => dot.GetChild("Image_spotlight").activeSelf).ToArray();
        }

        [Fact]
        public void KScrollPageSettlesOnTheNextPageAfterAFlingAndSpringsBackAtTheFirst()
        {
            GameObject pager, arrow;
            KScrollPage page = PageView(out pager, out arrow);
            RectTransform content = Rect(page.GetChild("mask/content"));
            List<int> changes = new List<int>();
            page.onCurrentPageChanged.AddListener(changes.Add);

            // Setting the total builds one dot per page and lights the first.
            page.TotalPage = 3;
            Assert.Equal(new[] { true, false, false }, Lit(pager));

            // A 100 px drag to the left moves forward one page.
            Drag(page, 300, 200);
            Assert.Equal(new[] { 1 }, changes);
            Assert.Equal(-400, content.anchoredPosition.x, 0);
            Assert.Equal(new[] { false, true, false }, Lit(pager));
            Assert.True(arrow.transform.Find("Image_arrowPrev").gameObject.activeSelf);
            Assert.True(arrow.transform.Find("Image_arrowNext").gameObject.activeSelf);

            page.SetCurrentPage(0);
            page.SetCurrentPage(3);
            page.SetCurrentPage(-1);
            // Only the change to 0 is raised; 3 and -1 add nothing.
            Assert.Equal(new[] { 1, 0 }, changes);
            Assert.False(arrow.transform.Find("Image_arrowPrev").gameObject.activeSelf);

            // Past the first page the content stretches less than the pointer moved:
            // (1 - 1 / (100 * 0.55 / 400 + 1)) * 400 = 48.352.
            Assert.Equal(48.352f, Drag(page, 200, 300), 2);
            Assert.Equal(new[] { 1, 0 }, changes);
            // No page change is raised, and the content springs back to page 0's x.
            Assert.Equal(0, content.anchoredPosition.x, 0);

            // From a page that was set, a drag past the last page stretches from it and springs back.
            page.SetCurrentPage(2);
            // Page 2's x, -800, less the same 48.352 stretch as at the first page.
            Assert.Equal(-848.352f, Drag(page, 300, 200), 2);
            // SetCurrentPage raises the change to 2; the overshooting drag raises none.
            Assert.Equal(new[] { 1, 0, 2 }, changes);
            Assert.Equal(-800, content.anchoredPosition.x, 0);

            // A new total from the last page goes back to the first, with its dot and arrows.
            page.TotalPage = 2;
            Assert.Equal(new[] { true, false }, Lit(pager));
            Assert.False(arrow.transform.Find("Image_arrowPrev").gameObject.activeSelf);
            Assert.True(arrow.transform.Find("Image_arrowNext").gameObject.activeSelf);
        }

        [Fact]
        public void KScrollViewHandsOnItsMaskAndContent()
        {
            GameObject go = Node("view");
            GameObject mask = Node("mask", go);
            Mask maskComponent = mask.AddComponent<Mask>();
            ScrollRect scrollRect = mask.AddComponent<ScrollRect>();
            GameObject content = Node("content", mask);
            KScrollView view = go.AddComponent<KScrollView>();

            view.RefreshContent();

            Assert.Same(content, view.Content);
            Assert.Same(maskComponent, view.Mask);
            Assert.Same(scrollRect, view.ScrollRect);
            Assert.Same(content.transform, scrollRect.content);
        }

        [Fact]
        public void Camera3DInUIControllerPlacesTheCameraAroundItsTarget()
        {
            Camera3DInUIController controller = Node("ui camera").AddComponent<Camera3DInUIController>();
            controller.Target = Node("model");
            controller.Target.transform.position = new Vector3(1, 2, 3);
            controller.Rotation = new Vector3(0, 90, 0);
            controller.Distance = 5;
            controller.PosX = 1;
            controller.PosY = 2;
            controller.SelfRotation = new Vector3(10, 20, 0);

            controller.UpdateCamera();

            // (1, 2, -5) turned 90 degrees about Y is (-5, 2, -1).
            Vector3 position = controller.transform.position;
            // Adding the target (1, 2, 3) to (-5, 2, -1) gives (-4, 4, 2).
            Assert.Equal(-4, position.x, 4);
            Assert.Equal(4, position.y, 4);
            Assert.Equal(2, position.z, 4);
            // The camera's own yaw is SelfRotation's 20, not Rotation's 90.
            Assert.Equal(20, controller.transform.localEulerAngles.y, 3);
        }

        [Fact]
        public void CameraRotationMoveTurnsWithADragThenOnItsOwnAndClampsThePitch()
        {
            // A camera pitched a little up (eulerAngles.x reads 350) keeps that pitch.
            CameraRotationMove orbit = Node("orbit camera").AddComponent<CameraRotationMove>();
            orbit.transform.rotation = Quaternion.Euler(-10, 40, 10);
            orbit.target = Node("orbit target").transform;
            // After one frame, y holds the starting pitch signed, as -10.
            Frames(1);
            Assert.Equal(41, orbit.x, 4);
            Assert.Equal(-10, orbit.y, 3);
            Assert.Equal(350, orbit.transform.eulerAngles.x, 3);

            // After this call the test expects a distance of 12.5 from the target and a pitch of
            // 30.
            orbit.SetCameraParam(12500, 30000, 500000, 0, 500);
            // A moved touch with Mouse X at 2 counts as a drag for one frame, taking x from 41 to
            // 31.
            Input.SetTouches(new Touch { phase = TouchPhase.Moved });
            Input.SetAxis("Mouse X", 2);
            Frames(1);
            Input.SetTouches();
            Input.SetAxis("Mouse X", 0);
            Assert.Equal(31, orbit.x, 4);
            Assert.Equal(31, orbit.transform.eulerAngles.y, 2);
            Assert.Equal(30, orbit.transform.eulerAngles.x, 2);
            Assert.Equal(12.5f, Vector3Length(orbit.transform.position - orbit.target.position), 3);

            // With no input, x holds for four frames and is turning on its own by six frames
            // later.
            Frames(4);
            Assert.Equal(31, orbit.x, 4);
            Frames(6);
            Assert.True(orbit.x > 31);

            orbit.SetCameraParam(0, 100000, 0, 0, 0);
            Frames(1);
            // The large pitch argument ends clamped at 80.
            Assert.Equal(80, orbit.y);
        }

        private static float Vector3Length(Vector3 v)
        {
            // Euclidean length, used for the camera's distance from its target.
            return Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        }
    }
}
