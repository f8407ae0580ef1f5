/*
 * Hands the DamageMng type and null to the a.S base constructor.
 */
namespace B
{
    public class Y : global::a.S
    {
        public Y() : base(typeof(SOLVATOR.DamageMng), null)
        {
        }
    }
}
