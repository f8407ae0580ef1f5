/*
 * Subclass of a.S whose constructor passes the UnityEngine.SphereCollider type and null to the
 * base constructor.
 */
namespace b
{
    public class N : global::a.S
    {
        public N() : base(typeof(UnityEngine.SphereCollider), null)
        {
        }
    }
}
