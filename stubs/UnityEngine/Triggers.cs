// Stand-in for Unity's trigger events (part of the engine stand-in): Collider.isTrigger and, each frame, OnTriggerEnter/Stay/Exit.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Triggers
	{
		static readonly List<Collider> s_triggers = new List<Collider>();
		static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

		extension(Collider c)
		{
			public bool isTrigger
			{
				get => s_triggers.Contains(c);
				set { s_triggers.Remove(c); if (value) s_triggers.Add(c); }
			}
		}

		// A trigger and another enabled, active collider whose bounds overlap: Enter the first frame, Stay while they do,
		// Exit when they no longer do (not when one is gone or off); each message goes to both objects' behaviours.
		internal static void Step()
		{
			s_triggers.RemoveAll(t => t == null);
			if (s_triggers.Count == 0 && s_touching.Count == 0) return;
			List<Collider> all = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) if (((Collider)o).enabled) all.Add((Collider)o);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider t in s_triggers)
				foreach (Collider c in all)
					if (c != t && all.Contains(t) && !now.Contains((c, t)) && Overlap(t.bounds, c.bounds)) now.Add((t, c));
			foreach ((Collider a, Collider b) p in now) Send(p.a, p.b, s_touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach ((Collider a, Collider b) p in s_touching) if (!now.Contains(p) && all.Contains(p.a) && all.Contains(p.b)) Send(p.a, p.b, "OnTriggerExit");
			s_touching = now;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			for (int i = 0; i < 3; i++) if (a.min[i] > b.max[i] || b.min[i] > a.max[i]) return false;
			return true;
		}

		static void Send(Collider a, Collider b, string message)
		{
			Engine.Send(a.gameObject, message, b);
			Engine.Send(b.gameObject, message, a);
		}
	}
}
