/*
 * Shows an item's name and source: its table entry picks a map id for the item's quality and the
 * role's level, and the scene table names that map.
 */
using UnityEngine;

namespace SOLVATOR
{
	// where a recommended item drops: its map, with a button to go there
	[AddComponentMenu("GUIWidgets/PanelItemSource")]
	public class PanelItemSource : MonoBehaviour
	{
		public Transform m_cacheTrans;
		public ItemSlot m_slot;
		public UILabel m_labelName;
		public UILabel m_labelSource;

		public void setData(VocationData vocData, Item item)
		{
			m_slot.setData(item);
			ItemInfoTab itemBase = m_slot.itemBase;
			if (itemBase == null)
			{
				gameObject.SetActive(false);
				return;
			}
			m_labelName.text = item.name;
			int mapID = itemBase.checkSourceMapID(item.quality, MonoSingleton<LocalMng>.Instance.m_roleInfo.level, true);
			// Map id 0 means no source map; then, or when the scene table has no entry, the label
			// shows the item's own description.
			SceneInfoTab mapInfo = mapID == 0 ? null : MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(mapID);
			m_labelSource.text = mapInfo == null ? itemBase.desc : string.Format("获取途径: {0}", mapInfo.name);
		}

		public void onClickGo()
		{
			// Repeats setData's lookup with its last argument false, using the item and role level
			// as they are at the click.
			m_slot.itemBase.checkSourceMapID(m_slot.item.quality, MonoSingleton<LocalMng>.Instance.m_roleInfo.level, false);
		}
	}
}
