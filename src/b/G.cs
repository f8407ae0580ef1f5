/*
 * Subclass of a.S whose constructor passes typeof(SOLVATOR.ISkill) and null.
 */
namespace b
{
    public class G : global::a.S
    {
        public G() : base(typeof(SOLVATOR.ISkill), null)
        {
        }
    }
}
