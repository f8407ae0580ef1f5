/*
 * Hands the Bezier type and null to the a.S base constructor.
 */
namespace B
{
    public class T : global::a.S
    {
        public T() : base(typeof(global::Bezier), null)
        {
        }
    }
}
