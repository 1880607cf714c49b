/*
 * Keeps shared default properties and builds per-call property maps with a caller's values laid
 * over them.
 */
using System.Collections.Generic;

namespace IXRIRIX.Common.Analytics
{
    public static class Analyst
    {
        // Filled by the library's caller; merged into every event and error.
        public static readonly IDictionary<string, string> DefaultProps = new Dictionary<string, string>();

        public static IDictionary<string, string> MergedWithDefaultProps(IDictionary<string, string> props)
        {
            // Copying leaves DefaultProps unchanged; null props yield only the defaults, and on a
            // shared key the caller's value wins.
            var merged = new Dictionary<string, string>(DefaultProps);
            if (props != null)
                foreach (var p in props)
                    merged[p.Key] = p.Value;
            return merged;
        }
    }
}
