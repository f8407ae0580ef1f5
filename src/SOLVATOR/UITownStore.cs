/*
 * Runs a town store window with three store tabs. It rebuilds the item grid from the store info
 * table when a tab is chosen, or when a mission or store update message arrives while the window
 * is shown. reset settles the store type and lays out the tab toggles. It then filters and sorts
 * the table rows and fills reusable ItemStore cells. On the normal tab it gathers the items that
 * have a rebate, and Update cycles a tip label through them every five seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UITownStore")]
	public class UITownStore : IBaseUI<UITownStore>
	{
		public UIToggle m_toggleNormal;
		public UIToggle m_toggleVipItem;
		public UIToggle m_toggleCharge; 
		public UILabel m_labelTip;
		public UIScrollView m_storeScrollView;
		public UISprite m_storePanelBg;

		/// <summary>
		/// Grid cells are kept across resets and only ever added to; cells with no row left are
		/// given null data instead of being removed.
		/// </summary>
		protected List<ItemStore> m_itemStores = new List<ItemStore>();
		protected StoreType m_curStoreType ;
		

		protected List<StoreItem> m_rebateItems = new List<StoreItem>();				//拥有回扣的条目列表
		/// <summary>
		/// Starts at -1 so the first advance in Update shows item 0; it is not reset when the list
		/// is rebuilt, and the wrap in Update corrects it.
		/// </summary>
		protected int m_rebateTipIndex = -1;
		/// <summary>
		/// -999 makes the elapsed-time check in Update pass at once, so the next Update shows a tip
		/// right away.
		/// </summary>
		protected float m_rebateTipTime = -999;
		
		/// <summary>
		/// Scans the whole table on every read; reset uses a zero count to hide the normal tab.
		/// </summary>
		protected int NormalStoreItemCount {
			get{
				int count = 0;
				Dictionary<int, StoreInfoTab> dict = MonoSingleton<ResTableMng>.Instance.getTable<StoreInfoTab>();
				foreach(KeyValuePair<int, StoreInfoTab> de in dict){
					StoreInfoTab info = de.Value;
					if(info.storeType == StoreType.eNormal){
						count++;
					}
				}
				return count;
			}
		}
		
		/// <summary>
		/// Same scan for charge rows; zero hides the charge tab in reset.
		/// </summary>
		protected int ChargeStoreItemCount {
			get{
				int count = 0;
				Dictionary<int, StoreInfoTab> dict = MonoSingleton<ResTableMng>.Instance.getTable<StoreInfoTab>();
				foreach(KeyValuePair<int, StoreInfoTab> de in dict){
					StoreInfoTab info = de.Value;
					if(info.storeType == StoreType.eCharge){
						count++;
					}
				}
				return count;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			m_labelTip.gameObject.SetActive(false);
			IBaseUIShareData.regeditSceneReleaseUI(this);
			MonoSingleton<LocalMng>.Instance.regeditListener(this.onSendLocalMsg);
		}
		
		protected override void OnDestroy(){
			base.OnDestroy();
			if(MonoSingleton<LocalMng>.HasInstance){
				MonoSingleton<LocalMng>.Instance.releaseListener(this.onSendLocalMsg);
			}
		}

		/// <summary>
		/// param1 is the StoreType. A param3 of 0 or null converts to false and marks a fresh open,
		/// while true marks an in-place refresh.
		/// </summary>
		public override void reset(object param1, object param2, object param3){
			base.reset(param1, param2, param3);
			m_curStoreType = (StoreType)param1;
			bool init = !Convert.ToBoolean(param3);
			
			// Fallbacks chain: a charge request with no charge rows becomes normal, then becomes
			// vip below if there are no normal rows either. An empty tab is parked at 9999.
			if(ChargeStoreItemCount == 0){
				if(m_curStoreType == StoreType.eCharge)
					m_curStoreType = StoreType.eNormal;
				m_toggleCharge.transform.localPosition = new Vector3(9999, 9999, 0);
			}
			else{
				m_toggleCharge.transform.localPosition = new Vector3(0, 0, 0);
			}
			
			if(NormalStoreItemCount == 0){
				if(m_curStoreType == StoreType.eNormal)
					m_curStoreType = StoreType.eVipItem;
				m_toggleNormal.transform.localPosition = new Vector3(9999, 9999, 0);
			}
			else{
				m_toggleNormal.transform.localPosition = new Vector3(0, 0, 0);
			}
	


			// Visible tabs (x below 9998) are packed left to right, 150 apart; with charge hidden,
			// normal sits at 0 and vip at 150.
			Vector3 toggleVec = new Vector3(0, 0, 0);
			if(m_toggleNormal.transform.localPosition.x < 9998){
				m_toggleNormal.transform.localPosition = toggleVec;
				toggleVec.x += 150;
			}
			if(m_toggleVipItem.transform.localPosition.x < 9998){
				m_toggleVipItem.transform.localPosition = toggleVec;
				toggleVec.x += 150;
			}
			if(m_toggleCharge.transform.localPosition.x < 9998){
				m_toggleCharge.transform.localPosition = toggleVec;
				toggleVec.x += 150;
			}

			m_toggleNormal.value = m_curStoreType == StoreType.eNormal;
			m_toggleVipItem.value = m_curStoreType == StoreType.eVipItem;
			m_toggleCharge.value = m_curStoreType == StoreType.eCharge;

			Dictionary<int, StoreInfoTab> dict = MonoSingleton<ResTableMng>.Instance.getTable<StoreInfoTab>();
			List<StoreInfoTab> infos = new List<StoreInfoTab>();
			foreach(KeyValuePair<int, StoreInfoTab> de in dict){
				StoreInfoTab info = de.Value;
				if(info.storeType == m_curStoreType){
					//typeID,1表示巨富排行榜奖励，2表示将相排行榜奖励
					if(info.id == 1) {
						// The reward row stays hidden while this mission exists with days
						// remaining; it shows when the mission is absent or its RemainDays is 0.
						Mission misscityLeader = MonoSingleton<LocalMng>.Instance.getMission(16);
						if( misscityLeader != null && misscityLeader.RemainDays != 0) {
							continue;
						}
					} else if(info.id == 2) {
						Mission missGeneralLeader = MonoSingleton<LocalMng>.Instance.getMission(17);
						if( missGeneralLeader != null && missGeneralLeader.RemainDays != 0) {
							continue;
						}
					}
					infos.Add(de.Value);
				}
			}
			
			//增加回扣优先排序。数值越小排在越前，最差10
			infos.Sort((StoreInfoTab x, StoreInfoTab y)=>{
				StoreItem xitem = MonoSingleton<LocalMng>.Instance.getStoreItem(x.id);
				StoreItem yitem = MonoSingleton<LocalMng>.Instance.getStoreItem(y.id);
				// A missing item or a rebate of 0 counts as 10, so any real rebate sorts first and
				// ties fall back to ascending id. A rebate of 8 on id 5 comes before no rebate on
				// id 1.
				int xr = (int)(xitem == null ? 0 : xitem.rebate) ;
				int yr = (int)(yitem == null ? 0 :yitem.rebate) ;
				if(xr == 0) xr = 10;
				if(yr == 0) yr = 10;
				if(xr < yr)
					return -1;
				if(xr > yr)
					return 1;
				if( x.id < y.id)
					return -1;
				if(x.id > y.id)
					return 1;
				return 0;
			} );
			
			
			int size = infos.Count;
			int count = m_itemStores.Count;
			// Runs to the larger of rows and cells: cells with a row are reused, new ones are
			// created for extra rows, and extra cells are cleared.
			for(int i = 0, imax = Mathf.Max(count, size); i < imax; i++){
				ItemStore store = null;
				if(i < size){
					StoreInfoTab info = infos[i];
					StoreItem infoItem = MonoSingleton<LocalMng>.Instance.getStoreItem(info.id);
					if(i < count){
						store = m_itemStores[i];
						store.setData(infoItem, info, null);
					}
					else{
						store = ItemStore.dynamicCreate(infoItem, info, 
						                                this.m_storePanelBg.depth, true
							, this.m_storeScrollView.panel.cachedTransform);
						// Two columns 410 apart, rows 145 apart; i=3 gives x = -205+410 = 205 and
						// y = 60-145 = -85.
						store.cacheTrans.localPosition = new Vector3(-205 + i % 2 * 410, 60 - 145 * (i/2), 0);
						m_itemStores.Add(store);
					}
				}
				else if(i < count){
					m_itemStores[i].setData(null, null, null);
				}
			}
			
			if(init){
				//当滚动窗口打开的时候，请求刷新边界的滚动区域。
				this.m_storeScrollView.InvalidateBounds();
				// Only a fresh open scrolls back to the top; message refreshes keep the user's
				// position.
				this.m_storeScrollView.SetDragAmount(0,0, false);
			}
			resetScrollTip();
		}

		private void resetScrollTip(){
			if(m_curStoreType == StoreType.eNormal)
			{
				m_rebateItems.Clear();
				for(int i = 0, imax = m_itemStores.Count; i < imax; i++){
					ItemStore store = m_itemStores[i];
					// Only cells whose item has a rebate above zero feed the rotating tip.
					if(store.storeItem != null && store.storeItem.rebate > 0){
						m_rebateItems.Add(store.storeItem);
					}
				}
				m_rebateTipTime = -999;
				// Called directly so the tip updates now instead of on the next frame.
				Update();
			}
		    else
			{
				m_labelTip.gameObject.SetActive(false);
			}
		}
		

		private void onSendLocalMsg(CMessage msg)
		{
			//在窗口没有显示的时候，不做处理
			if(! isShow()){
				return ;
			}
			switch(msg.m_protoBody.cmd) {
			case CmdEnum.lMissionUpdate:
			case CmdEnum.lStoreUpdate:
				// Passing true as param3 keeps the scroll position during the refresh.
				reset(m_curStoreType, 0, true);
				break;
			}
		}
		
		protected override void Update()
		{
			base.Update();
			//回扣
			if(m_curStoreType == StoreType.eNormal){
				if(m_rebateItems.Count > 0 && (Time.realtimeSinceStartup - m_rebateTipTime) > 5){
					m_rebateTipTime = Time.realtimeSinceStartup;
					m_rebateTipIndex ++;
					if(m_rebateTipIndex >= m_rebateItems.Count){
						m_rebateTipIndex = 0;
					}
					if(m_rebateTipIndex >= m_rebateItems.Count){
						m_labelTip.gameObject.SetActive(false);
					}
					else{
						// The tip needs the item name, so the table row's itemID is set on a
						// temporary Item to read its name.
						StoreInfoTab infoTab = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(m_rebateItems[m_rebateTipIndex].baseID);
						Item item = new Item();
						item.baseID = infoTab.itemID;
						m_labelTip.gameObject.SetActive(true);
						m_labelTip.text = string.Format("{0}{1}折特卖!", item.name, m_rebateItems[m_rebateTipIndex].rebate);
					}
				}
			}
		}
		
		
		
		public void onChooseNormal(){
			// Only the toggle turning on acts, so the tab being switched off does not trigger a
			// second reset.
			if(m_toggleNormal.value){
				reset(StoreType.eNormal, 0, 0);
			}
		}
		
		public void onChooseVipItem(){
			if(m_toggleVipItem.value){
				reset(StoreType.eVipItem, 0, 0);
			}
		}
		
		public void onChooseCharge(){
			if(m_toggleCharge.value){
				reset(StoreType.eCharge, 0, 0);
			}
		}
	}
}
