/*
 * Hands the DamageMulti type and null to the a.S base constructor.
 */
namespace B
{
    public class Z : global::a.S
    {
        public Z() : base(typeof(SOLVATOR.DamageMulti), null)
        {
        }
    }
}
