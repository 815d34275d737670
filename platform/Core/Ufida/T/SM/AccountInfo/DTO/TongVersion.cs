/*
 * Parses dotted version text into four integers that compare part by part, most significant first,
 * and prints them with minor, build and revision padded to 3, 3 and 4 digits.
 */
using System;

namespace Ufida.T.SM.AccountInfo.DTO
{
    /// <summary>
    /// Platform type (own code): a version number "12.100.000.0000"; a missing or empty part counts as 0,
    /// so default(TongVersion) equals "0.000.000.0000".
    /// </summary>
    [Serializable]
    public struct TongVersion
    {
        private int major, minor, build, revision;

        public TongVersion(string version)
        {
            int[] parts = new int[4];
            string[] items = (version ?? "").Split('.');
            // Parts after the fourth are ignored, and a part that does not parse stays 0:
            // "12.1x.5" gives 12, 0, 5, 0.
            for (int i = 0; i < parts.Length && i < items.Length; i++)
            {
                int.TryParse(items[i], out parts[i]);
            }
            major = parts[0]; minor = parts[1]; build = parts[2]; revision = parts[3];
        }

        public int CompareTo(TongVersion other)
        {
            int result = major.CompareTo(other.major);
            if (result == 0) result = minor.CompareTo(other.minor);
            if (result == 0) result = build.CompareTo(other.build);
            // 12.100 outranks 12.99 because 100 beats 99, though its text sorts lower.
            return result == 0 ? revision.CompareTo(other.revision) : result;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1:000}.{2:000}.{3:0000}", major, minor, build, revision);
        }
    }
}
