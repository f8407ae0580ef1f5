/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.Vector3) and null.
 */
namespace b
{
    public class W : global::a.S
    {
        public W() : base(typeof(UnityEngine.Vector3), null)
        {
        }
    }
}
