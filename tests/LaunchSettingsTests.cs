/*
 * Checks the static launch-settings manager: that Init stores every argument under the public
 * field named like its parameter, and that SetLoginId later changes only the login id while the
 * server addresses resolve with IPv4 preferred. The tests read and write static state, so each one
 * calls Init before asserting.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using client_main_interface;
using Xunit;

// The engine stand-in keeps one scene, as Unity does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    public class LaunchSettingsTests
    {
        /// <summary>
        /// Passes the first address pair with port 8001, then the second pair with 8002; the second
        /// test reads these back as the resource and login servers.
        /// </summary>
        private static void Init(string loginId, string ipv4, string ipv6)
        {
            GameInitParamManager.Init(loginId, 1f, false, false, false, false, 0, false, false, false, false, false, false, false,
                false, false, false, false, 0, ipv6, ipv4, 8001, ipv6, ipv4, 8002, false, false, false, false, false, false, false, 4, 2, 2);
        }

        [Fact]
        public void InitKeepsEachValueUnderItsOwnName()
        {
            MethodInfo init = typeof(GameInitParamManager).GetMethod("Init");
            ParameterInfo[] parameters = init.GetParameters();
            // One parameter at a time gets a value of its own, so a value landing in another
            // field shows.
            for (int marked = 0; marked < parameters.Length; marked++)
            {
                // For marked = 3, argument 3 gets ValueOf(type, 4) and every other argument the
                // zero value; using i + 1 keeps index 0 distinct from the zero default.
                object[] args = parameters.Select((p, i) => ValueOf(p.ParameterType, i == marked ? i + 1 : 0)).ToArray();
                init.Invoke(null, args);

                Assert.Equal(args[0], GameInitParamManager.LoginId);
                for (int i = 1; i < parameters.Length; i++)
                {
                    // Parameter names must match public instance field names, case aside; a
                    // missing field gives null and the GetValue call then throws.
                    FieldInfo field = typeof(GameInitParams).GetField(parameters[i].Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    Assert.Equal(args[i], field.GetValue(GameInitParamManager.GameInitParams));
                }
            }
        }

        private static object ValueOf(Type type, int n)
        {
            if (type == typeof(bool))
            {
                return n > 0;
            }
            return type == typeof(string) ? "value" + n : Convert.ChangeType(n, type);
        }

        [Fact]
        public void SetLoginIdLeavesTheSettingsAndAddressesPreferIpv4()
        {
            Init("first", "127.0.0.1", "::1");
            GameInitParams settings = GameInitParamManager.GameInitParams;

            GameInitParamManager.SetLoginId("second");

            Assert.Equal("second", GameInitParamManager.LoginId);
            Assert.Same(settings, GameInitParamManager.GameInitParams);
            // The expected address falls back from IPv4 to IPv6 to empty, by what the host
            // supports.
            string expected = Socket.OSSupportsIPv4 ? "127.0.0.1" : Socket.OSSupportsIPv6 ? "::1" : "";
            Assert.Equal(expected, GameInitParamManager.ResourceServerIP);
            Assert.Equal(expected, GameInitParamManager.LoginServerIP);
            Assert.Equal(8001, GameInitParamManager.ResourceServerPort);
            Assert.Equal(8002, GameInitParamManager.LoginServerPort);
        }
    }
}
