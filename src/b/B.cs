/*
 * Subclass of a.S whose constructor passes typeof(SOLVATOR.DamageSingle) and null.
 */
namespace b
{
    public class B : global::a.S
    {
        public B() : base(typeof(SOLVATOR.DamageSingle), null)
        {
        }
    }
}
