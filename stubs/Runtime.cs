// Stand-in for the UnityScript and Boo runtime that the Unity engine ships with the scripts: only
// the members the scripts call. No registry serves it.
namespace UnityScript.Lang
{
    public class Array
    {
        private readonly object[] items;

        public Array(object[] items)
        {
            this.items = items;
        }

        public object this[int index] => items[index];
    }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static int UnboxInt32(object value) => System.Convert.ToInt32(value);
    }
}
