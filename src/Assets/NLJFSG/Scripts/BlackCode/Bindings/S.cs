/*
 * Hands the UnityEngine.Behaviour type and null to the a.S base constructor.
 */
namespace B
{
    public class S : global::a.S
    {
        public S() : base(typeof(UnityEngine.Behaviour), null)
        {
        }
    }
}
