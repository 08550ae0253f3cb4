// Replacement for the maker's library Maximinus (MyMath), written from its callers in src/.
using Microsoft.Xna.Framework;

namespace Maximinus
{
    public static class MyMath
    {
        public static Vector3 Vector3OrthY(Vector3 v)
        {
            return new Vector3(v.Z, 0f, -v.X);
        }
    }
}
