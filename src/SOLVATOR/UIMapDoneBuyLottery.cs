/*
 * Shows the lottery items offered after a map and lets the player buy each one. reset takes a
 * MapDoneReward and fills each slot with the matching entry of buyLotteryItems and its store
 * price. A slot click sends StoreBuy for one of that item and blanks the slot. OK hides the screen
 * in town, or loads the town scene otherwise.
 */
using UnityEngine;

namespace SOLVATOR
{
    // after a map: the lottery items the player may buy before going back to town
    [AddComponentMenu("GUISingletons/UIMapDoneBuyLottery")]
    public class UIMapDoneBuyLottery : IBaseUI<UIMapDoneBuyLottery>
    {
        public ItemSlot[] m_slots;
        public UILabel[] m_labelNeedMoneys;

        /// <summary>
        /// Set by reset and read by onClickSlot to find which item a clicked slot stands for.
        /// </summary>
        protected MapDoneReward m_mapDoneReward = null;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            for (int i = 0; i < m_slots.Length; i++)
            {
                UIEventListener.Get(m_slots[i].gameObject).onClick = onClickSlot;
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            m_mapDoneReward = (MapDoneReward)param1;
            for (int i = 0; i < m_slots.Length; i++)
            {
                // Slots beyond the offer count stay empty. For example, 2 offers with 3 slots
                // leave the third slot and its price blank.
                StoreItem storeItem = i < m_mapDoneReward.buyLotteryItems.Count ? m_mapDoneReward.buyLotteryItems[i] : null;
                m_slots[i].setData(storeItem == null ? null : storeItem.TempItem);
                StoreInfoTab storeInfoTab = storeItem == null ? null : MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeItem.baseID);
                // The price shows as the single price's colour code followed by its count, or as
                // empty when there is no store entry.
                m_labelNeedMoneys[i].text = storeInfoTab == null ? string.Empty : storeInfoTab.singlePrice.ColorCode + storeInfoTab.singlePrice.Count;
            }
        }

        void onClickSlot(GameObject go)
        {
            // The slot's position in m_slots is also the index into buyLotteryItems.
            int index = System.Array.IndexOf(m_slots, go.GetComponent<ItemSlot>());
            StoreItem sendStoreItem = new StoreItem();
            sendStoreItem.baseID = m_mapDoneReward.buyLotteryItems[index].baseID;
            sendStoreItem.buyCount = 1;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreBuy, sendStoreItem);
            // The slot and price are cleared right away, without waiting for the server's answer.
            m_slots[index].setData(null);
            m_labelNeedMoneys[index].text = string.Empty;
        }

        public void OnClickOK()
        {
            if (MonoSingleton<SceneMng>.Instance.isTownScene)
            {
                hide();
                return;
            }
            MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID);
        }
    }
}
