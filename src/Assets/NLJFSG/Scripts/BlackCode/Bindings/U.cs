/*
 * Hands the UnityEngine.BoxCollider type and null to the a.S base constructor.
 */
namespace B
{
    public class U : global::a.S
    {
        public U() : base(typeof(UnityEngine.BoxCollider), null)
        {
        }
    }
}
