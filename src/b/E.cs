/*
 * Subclass of a.S whose constructor passes typeof(UnityEngine.GameObject) and null.
 */
namespace b
{
    public class E : global::a.S
    {
        public E() : base(typeof(UnityEngine.GameObject), null)
        {
        }
    }
}
