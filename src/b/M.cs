/*
 * Subclass of a.S whose constructor passes typeof(SOLVATOR.SceneCamera) and null.
 */
namespace b
{
    public class M : global::a.S
    {
        public M() : base(typeof(SOLVATOR.SceneCamera), null)
        {
        }
    }
}
