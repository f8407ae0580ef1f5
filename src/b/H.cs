/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.Mathf) and null.
 */
namespace b
{
    public class H : global::a.S
    {
        public H() : base(typeof(UnityEngine.Mathf), null)
        {
        }
    }
}
