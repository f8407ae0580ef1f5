/*
 * Hands the UnityEngine.Component type and null to the a.S base constructor.
 */
namespace B
{
    public class X : global::a.S
    {
        public X() : base(typeof(UnityEngine.Component), null)
        {
        }
    }
}
