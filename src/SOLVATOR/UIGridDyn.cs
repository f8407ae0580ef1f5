/*
 * Builds a vertical list by cloning a named UI prefab once per key and letting the caller's
 * IDynItem set up, show and hide each clone. AddItem places each new clone one cell below the last
 * one. Clear hides and destroys every clone in order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR
{
	// grid whose rows are cloned from one item prefab and filled by their IDynItem
	[AddComponentMenu("GUIWidgets/UIGridDyn")]
	public class UIGridDyn : MonoBehaviour
	{
		public interface IDynItem
		{
			void OnCreate(string key, GameObject obj, Transform parent);
			void OnItemShow(string key, GameObject obj);
			void OnItemHide(string key, GameObject obj);
		}

		public string m_itemPrefabName;
		public float m_cellHeight = 100f;

		/// <summary>
		/// These three lists run in parallel, so index i in each refers to the same row.
		/// </summary>
		private List<string> m_keys = new List<string>();
		private List<IDynItem> m_items = new List<IDynItem>();
		private List<GameObject> m_objs = new List<GameObject>();

		public void AddItem(string key, IDynItem item)
		{
			GameObject obj = IBaseUIShareData.cloneUIPrefab(m_itemPrefabName);
			// OnCreate gets the grid's transform as the parent. The position set just after it
			// overrides whatever OnCreate placed.
			item.OnCreate(key, obj, transform);
			// The row Y is the cell height times the number of existing rows. For example, the
			// third row with a cell height of 100 lands at -200.
			obj.transform.localPosition = new Vector3(0f, -m_cellHeight * m_objs.Count, 0f);
			m_keys.Add(key);
			m_items.Add(item);
			m_objs.Add(obj);
			item.OnItemShow(key, obj);
		}

		public void Clear()
		{
			for (int i = 0; i < m_objs.Count; i++)
			{
				// OnItemHide runs before Destroy, so the item still has its object while it hides.
				m_items[i].OnItemHide(m_keys[i], m_objs[i]);
				Destroy(m_objs[i]);
			}
			m_keys.Clear();
			m_items.Clear();
			m_objs.Clear();
		}
	}
}
