/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.Vector2) and null.
 */
namespace b
{
    public class V : global::a.S
    {
        public V() : base(typeof(UnityEngine.Vector2), null)
        {
        }
    }
}
