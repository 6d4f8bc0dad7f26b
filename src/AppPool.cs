/*
 * Holds one application pool's name, a display name with a bitness suffix, its bitness, its
 * identity and its raw directory properties.
 */
using System.DirectoryServices;

namespace ValviRix
{
    public class AppPool
    {
        public enum PoolType
        {
            Unknown,
            Bit32,
            Bit64
        };

        public string RealName;
        public string DisplayName;
        public PoolType TypeOfPool;
        public string Identity;
        public PropertyCollection Properties;

        public override string ToString()
        {
            // List controls show the pool by its display name.
            return DisplayName;
        }
    }
}
