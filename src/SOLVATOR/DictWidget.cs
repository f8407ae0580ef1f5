/*
 * Exposes serialized widget references as one value: finalVal returns the first widget or, when
 * isList is set, a new List typed by the name in typeName.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SOLVATOR
{
	[System.Serializable]
	public class DictWidget
	{
		// main
		public bool isList = false;
		public List<MonoBehaviour> widgets = new List<MonoBehaviour>();

		public string fieldName;
		public string typeName;

		public object finalVal
		{
			get
			{
				if (!isList)
				{
					// An empty widgets list throws here, and entries past the first are ignored.
					return widgets[0];
				}

				// Check List type
				if (typeName == "UIWidget") return convert<UIWidget>();
				if (typeName == "UISprite") return convert<UISprite>();
				if (typeName == "UILabel") return convert<UILabel>();
				if (typeName == "UIButton") return convert<UIButton>();
				if (typeName == "UIToggle") return convert<UIToggle>();

				UnityEngine.Debug.LogWarning("DictWidget: unknow list type: " + typeName);
				return null;
			}
		}

		private object convert<T>() where T : UnityEngine.MonoBehaviour
		{
			List<T> list = new List<T>();
			foreach (var item in widgets)
			{
				// Any entry that is not a T throws an invalid cast.
				list.Add((T)item);
			}
			return list;
		}
	}
}
