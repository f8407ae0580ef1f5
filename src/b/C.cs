/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.Debug) and null.
 */
namespace b
{
    public class C : global::a.S
    {
        public C() : base(typeof(UnityEngine.Debug), null)
        {
        }
    }
}
