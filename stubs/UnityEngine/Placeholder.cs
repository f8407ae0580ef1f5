// Stand-in for the Unity engine (UnityEngine.dll): called members only.
namespace UnityEngine { }
