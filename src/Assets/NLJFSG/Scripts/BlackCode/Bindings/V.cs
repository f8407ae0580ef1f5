/*
 * Hands the UnityEngine.Collider type and null to the a.S base constructor.
 */
namespace B
{
    public class V : global::a.S
    {
        public V() : base(typeof(UnityEngine.Collider), null)
        {
        }
    }
}
