/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.MonoBehaviour) and null.
 */
namespace b
{
    public class I : global::a.S
    {
        public I() : base(typeof(UnityEngine.MonoBehaviour), null)
        {
        }
    }
}
