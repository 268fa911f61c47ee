/*
 * xUnit tests pin down how VersionUtil compares three-part version strings part by part and
 * numerically, how it splits a result into an app code and a bundle code, which strings it
 * rejects, and when NeedToReinstall demands a reinstall for each mobile OS.
 */
using System;
using client_utils;
using Xunit;

namespace Client.Tests
{
    public class VersionUtilTests
    {
        [Fact]
        public void CompareVersionGoesNumberByNumber()
        {
            // Parts compare as numbers, not text, so minor 2 < 10 decides this case despite "1.2"
            // sorting after "1.10" as a string.
            Assert.True(VersionUtil.CompareVersion("1.2.10", "1.10.2") < 0);
            Assert.True(VersionUtil.CompareVersion("1.0.10", "1.0.9") > 0);
            Assert.Equal(0, VersionUtil.CompareVersion("2.3.4", "2.3.4"));
        }

        [Fact]
        public void CompareVersionSplitsAppAndBundleParts()
        {
            int appCode, bundleCode;
            // The app code is expected to follow the first two parts (1.2 < 1.3) and the bundle
            // code only the third (9 > 1), so the two signs can disagree.
            VersionUtil.CompareVersion("1.2.9", "1.3.1", out appCode, out bundleCode);
            Assert.True(appCode < 0);
            Assert.True(bundleCode > 0);

            VersionUtil.CompareVersion("2.0.3", "1.9.3", out appCode, out bundleCode);
            Assert.True(appCode > 0);
            Assert.Equal(0, bundleCode);
        }

        /// <summary>
        /// Wrong part counts, non-numeric parts and negative parts must all fail with
        /// FormatException.
        /// </summary>
        [Theory]
        [InlineData("1.0")]
        [InlineData("1.0.0.0")]
        [InlineData("1.0.x")]
        [InlineData("1.-1.0")]
        public void MalformedVersionThrowsFormatException(string malformed)
        {
            int appCode, bundleCode;
            Assert.Throws<FormatException>(() => VersionUtil.CompareVersion("1.0.0", malformed, out appCode, out bundleCode));
        }

        [Fact]
        public void ReinstallForAHigherMajorEverywhereAndAHigherMinorOnIosAlone()
        {
            foreach (VersionUtil.MobileOSType os in Enum.GetValues(typeof(VersionUtil.MobileOSType)))
            {
                Assert.True(VersionUtil.NeedToReinstall("1.5.0", "2.0.0", os));
                // A minor bump (1.5 to 1.6) is expected to force a reinstall only on IOS.
                Assert.Equal(os == VersionUtil.MobileOSType.IOS, VersionUtil.NeedToReinstall("1.5.3", "1.6.0", os));
                Assert.False(VersionUtil.NeedToReinstall("1.5.0", "1.5.9", os));
                Assert.False(VersionUtil.NeedToReinstall("2.0.0", "1.9.0", os));
            }
        }
    }
}
