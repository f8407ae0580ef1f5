/*
 * Subclass of a.S whose constructor passes typeof(SOLVATOR.EffectMng) and null.
 */
namespace b
{
    public class D : global::a.S
    {
        public D() : base(typeof(SOLVATOR.EffectMng), null)
        {
        }
    }
}
