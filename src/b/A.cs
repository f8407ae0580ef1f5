/*
 * Subclass of a.S whose constructor passes typeof(SOLVATOR.DamageResult) and null.
 */
namespace b
{
    public class A : global::a.S
    {
        public A() : base(typeof(SOLVATOR.DamageResult), null)
        {
        }
    }
}
