/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.Quaternion) and null.
 */
namespace b
{
    public class K : global::a.S
    {
        public K() : base(typeof(UnityEngine.Quaternion), null)
        {
        }
    }
}
