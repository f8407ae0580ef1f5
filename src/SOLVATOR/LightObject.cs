using System.Collections.Generic;
using System.Reflection;

namespace SOLVATOR
{
	// a script class instance as the game gets it: its member values by name (ro)
	public class LightObject
	{
		public Dictionary<string, global::A.A.tb> ro = new Dictionary<string, global::A.A.tb>();
		
		public LightObject(object obj)
		{
			foreach(FieldInfo f in obj.GetType().GetFields())
				ro[f.Name] = new global::A.A.tb { type = f.FieldType, value = f.GetValue(obj) };
		}
	}
}
