/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.Time) and null.
 */
namespace b
{
    public class O : global::a.S
    {
        public O() : base(typeof(UnityEngine.Time), null)
        {
        }
    }
}
