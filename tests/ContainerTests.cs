/*
 * Builds a window with nested, inactive and stateful children, then checks through a KContainer on
 * it: lookups by path and by shorter names, a component lookup and the state-changeable list.
 */
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Client.Tests.SceneHelpers;

namespace Client.Tests
{
    public class ContainerTests
    {
        [Fact]
        public void KContainerFindsByPathThenByNameAndListsStateChangeableChildren()
        {
            GameObject window = Node("window");
            Node("title", window).AddComponent<Text>();
            GameObject body = Node("body", window);
            GameObject icon = Node("icon_12", body);
            // Inactive, yet expected to be found both by path and by the shorter name.
            icon.SetActive(false);
            StateImage stateful = Node("stateful", window).AddComponent<StateImage>();
            GameObject plain = Node("plain", window);
            plain.AddComponent<Image>();
            Node("nested", plain).AddComponent<StateText>();
            KContainer container = window.AddComponent<KContainer>();

            Assert.Same(icon, container.GetChild("body/icon_12"));
            Assert.Same(icon, container.GetChild("icon"));
            Assert.Same(window, container.GetChild("wind"));
            Assert.Null(container.GetChild("missing"));
            Assert.Same(window.transform.GetChild(0).GetComponent<Text>(), container.GetChildComponent<Text>("title"));
            // Only stateful is expected; the StateText nested under plain is left out.
            Assert.Equal(new IStateChangeable[] { stateful }, container.GetStateChangeableChildren());
            // Every digit is removed, not only the trailing ones: slot12a3 gives slota.
            Assert.Equal("slota", KComponentUtil.RemoveNumber("slot12a3"));
        }
    }
}
