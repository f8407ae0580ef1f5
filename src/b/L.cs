/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.Random) and null.
 */
namespace b
{
    public class L : global::a.S
    {
        public L() : base(typeof(UnityEngine.Random), null)
        {
        }
    }
}
