/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.NavMesh) and null.
 */
namespace b
{
    public class J : global::a.S
    {
        public J() : base(typeof(UnityEngine.NavMesh), null)
        {
        }
    }
}
