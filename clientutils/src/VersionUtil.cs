using System;
using System.Globalization;

namespace client_utils
{
    /// <summary>
    /// A version is "A.B.C": A.B is the app version, C the bundle version.
    /// </summary>
    public static class VersionUtil
    {
        public enum MobileOSType
        {
            Unknown,
            Android,
            IOS,
        }

        /// <summary>
        /// Negative, 0 or positive as a is older than, equal to or newer than b.
        /// </summary>
        public static int CompareVersion(string a, string b)
        {
            int appCode, bundleCode;
            CompareVersion(a, b, out appCode, out bundleCode);
            return appCode != 0 ? appCode : bundleCode;
        }

        /// <summary>
        /// The same sign as above, apart for the app part A.B and for the bundle part C; throws
        /// FormatException when either is not of the form A.B.C.
        /// </summary>
        public static void CompareVersion(string a, string b, out int appCode, out int bundleCode)
        {
            int[] older = Parse(a);
            int[] newer = Parse(b);
            appCode = older[0] != newer[0] ? older[0].CompareTo(newer[0]) : older[1].CompareTo(newer[1]);
            bundleCode = older[2].CompareTo(newer[2]);
        }

        /// <summary>
        /// A higher A in b always needs a new install; a higher B only on IOS, since the other
        /// platforms take that change through bundles.
        /// </summary>
        public static bool NeedToReinstall(string a, string b, MobileOSType os)
        {
            int[] current = Parse(a);
            int[] remote = Parse(b);
            if (remote[0] != current[0])
            {
                return remote[0] > current[0];
            }
            return remote[1] > current[1] && os == MobileOSType.IOS;
        }

        private static int[] Parse(string version)
        {
            string[] parts = (version ?? string.Empty).Split('.');
            if (parts.Length != 3)
            {
                throw new FormatException(string.Format("Version is not of the form A.B.C. Version={0}", version));
            }

            int[] numbers = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                numbers[i] = int.Parse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture);
            }
            return numbers;
        }
    }
}
