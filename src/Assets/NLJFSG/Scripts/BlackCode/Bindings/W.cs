/*
 * Hands the UnityEngine.Color type and null to the a.S base constructor.
 */
namespace B
{
    public class W : global::a.S
    {
        public W() : base(typeof(UnityEngine.Color), null)
        {
        }
    }
}
