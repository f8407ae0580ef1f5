/*
 * Hands the AudioMng type and null to the a.S base constructor.
 */
namespace B
{
    public class R : global::a.S
    {
        public R() : base(typeof(SOLVATOR.AudioMng), null)
        {
        }
    }
}
