/*
 * Subclass of a.S whose constructor passes typeof(SOLVATOR.IDamage) and null.
 */
namespace b
{
    public class F : global::a.S
    {
        public F() : base(typeof(SOLVATOR.IDamage), null)
        {
        }
    }
}
