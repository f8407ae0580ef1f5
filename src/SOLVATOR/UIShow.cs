/*
 * Shows an item's detail panel. For equipment, it also shows the piece already worn in the same
 * part beside it for comparison. reset accepts an Item, an ItemInfoTab or both, fills in whichever
 * is missing, then lays out one or two PanelItemShow panels.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR {
	[AddComponentMenu("GUISingletons/UIShow")]
	public class UIShow : IBaseUI<UIShow> {
        public PanelItemShow m_itemShowPanel1 = null;
        public PanelItemShow m_itemShowPanel2 = null;

		protected override void Awake() {
			base.Awake();

			// Both panels start hidden, and reset decides which to show.
			m_itemShowPanel1.gameObject.SetActive(false);
			m_itemShowPanel2.gameObject.SetActive(false);
		}

        public override void reset(object param1, object param2, object param3) {
            base.reset(param1, param2, param3);

            // all change to item data
            Item item = (Item)param1;
            ItemInfoTab itemInfoTab = (ItemInfoTab)param2;
            // The table entry is looked up from item.baseID only when it is not passed in. If
            // neither value is usable, the view hides itself.
            if (itemInfoTab == null && item != null && item.baseID > 0) {
                itemInfoTab = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(item.baseID);
            }
            if (itemInfoTab == null) {
                hide();
                return;
            }

            // real item and compared item
            if (item == null) {
                item = new Item();
                item.baseID = itemInfoTab.id;
                item.curCount = 1;
            }
            Item comparedItem = null;
            if (itemInfoTab.type == ItemType.Equip) {
                VocationData vocationData = MonoSingleton<LocalMng>.Instance.m_roleInfo.getVocData(itemInfoTab.needVocation);
                if (vocationData != null) {
                    // equipPart is one-based, so part 1 reads equips[0].
                    comparedItem = vocationData.equips[(int)itemInfoTab.equipPart - 1];
                }
            }

            // display
            if (comparedItem != null && comparedItem.baseID > 0) {
                m_itemShowPanel1.gameObject.SetActive(true);
                m_itemShowPanel1.m_cacheTrans.localPosition = new Vector3(-165, 0, 0);
                m_itemShowPanel1.m_btnClose.gameObject.SetActive(false);
                m_itemShowPanel1.setData(null, item, false, null);

                m_itemShowPanel2.gameObject.SetActive(true);
                m_itemShowPanel2.m_cacheTrans.localPosition = new Vector3(165, 0, 0);
                m_itemShowPanel2.m_btnClose.gameObject.SetActive(true);
                m_itemShowPanel2.setData(null, comparedItem, true, null);
            }
            else {
                m_itemShowPanel1.gameObject.SetActive(true);
                m_itemShowPanel1.m_cacheTrans.localPosition = new Vector3(0, 0, 0);
                m_itemShowPanel1.m_btnClose.gameObject.SetActive(true);
                m_itemShowPanel1.setData(null, item, false, null);

                m_itemShowPanel2.gameObject.SetActive(false);
            }
        }
	}
}
