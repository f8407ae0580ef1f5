/*
 * Runs the client side of stage battles, stage chests, equipment merging, missions, two separate
 * arena flows and lookups of other players. Getters return cached server data at once and, when it
 * is missing or old, send a request limited by a timer; the recv handlers store the decoded reply
 * and broadcast a local CmdEnum update through sendMsg so open screens can re-read. Win and lose
 * calls stop the UITime clock and report the result with waitSendProto. The server's MapDoneReward
 * reply is kept in m_lastFightReward and shown by a coroutine two seconds later. That screen
 * choice relies on m_lastFightMap and m_lastSFightScore, which earlier calls set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR
{
	public partial class LocalMng : MonoSingleton<LocalMng>
	{
		/// <summary>
		/// 单挑成功
		/// </summary>
		/// <param name="pCost">消耗时间</param>
		/// <param name="pScore">评分</param>
		/// <param name="pAllowDropItems">掉落物种ID表</param>
		/// <param name="pArmsDBIDs">武器dbid表</param>
		public void winSFightMap(int pCost, int pScore, List<Item> pAllowDropItems, List<uint> pArmsDBIDs)
		{
			UITime.Instance.stop();
			m_lastWinCostTime = pCost;
			// Clearing the stage gives one star, and each of the two lowest decimal digits of
			// pScore adds a star when it is non-zero. The hundreds digit and above are ignored.
			// Examples: 110 has tens 1 and units 0, so 2 stars; 101 gives 2 stars; 111 gives 3;
			// 100 gives 1.
			int aStarCount;
			aStarCount = 1;
			if (((pScore % 100) / 10) > 0)
			{
				aStarCount++;
			}
			if ((pScore % 10) > 0)
			{
				aStarCount++;
			}
			// A positive stored score later makes delayUIWin pick UISFightWin over the plain
			// UIWin.
			m_lastSFightScore = pScore;
			m_lastWinStarCount = aStarCount;
			// The descriptions are taken from the current scene before the scene changes, so the
			// result screen can list condition 1 (the clear goal) and conditions 2 and 3.
			m_lastScore1Desc = getMapScoreDesc(SceneMng.Instance.m_curSceneID, 1);
			m_lastScore2Desc = getMapScoreDesc(SceneMng.Instance.m_curSceneID, 2);
			m_lastScore3Desc = getMapScoreDesc(SceneMng.Instance.m_curSceneID, 3);
			Map aMap;
			aMap = new Map();
			aMap.baseID = SceneMng.Instance.m_curSceneID;
			aMap.starCount = aStarCount;
			aMap.allowDropItems = pAllowDropItems;
			aMap.armsDbids = pArmsDBIDs;
			// The server's MapDoneReward answer is what recvMapBattleFinish turns into the delayed
			// win screen.
			NetMng.Instance.waitSendProto(CmdEnum.BattleFinish, aMap);
		}
		/// <summary>
		/// 取得地图评分描述
		/// </summary>
		/// <param name="pBaseID">关卡BaseID</param>
		/// <param name="pScoreIndex">评分序号[1-3]（1是通关）</param>
		/// <returns></returns>
		public string getMapScoreDesc(int pBaseID, int pScoreIndex)
		{
			int aIndex;
			string aDesc;
			// Out-of-range indices are pulled into 1..3, so 0 reads the clear goal and 5 reads
			// condition 3.
			aIndex = Mathf.Clamp(pScoreIndex, 1, 3);
			// This fallback text is kept when the table's target text is empty, when the
			// sceneScore entry is null, or when the flag matches no case below.
			aDesc = "杀光所有敌人";
			SceneInfoTab aTab;
			aTab = ResTableMng.Instance.getInfo<SceneInfoTab>(pBaseID);
			if (aIndex == 1)
			{
				if (string.IsNullOrEmpty(aTab.sceneTargetDesc) == false)
				{
					aDesc = aTab.sceneTargetDesc;
				}
			}
			else
			{
				CommonFlagData aData;
				// Score index 2 reads sceneScore[0] and index 3 reads sceneScore[1]. Index 1 never
				// reaches this branch.
				aData = aTab.sceneScore[aIndex - 2];
				if (aData != null)
				{
					// Count is read as a number of surviving characters for eMember, as seconds
					// for eTime, and as a percentage for eTargetHP. eBoss and eTreasure ignore it.
					switch (aData.Flag)
					{
						case CommonFlag.eMember:
							{
								aDesc = string.Format("至少存活{0}个角色", aData.Count);
								break;
							}
						case CommonFlag.eBoss:
							{
								aDesc = string.Format("击杀Boss");
								break;
							}
						case CommonFlag.eTime:
							{
								aDesc = string.Format("{0}秒内通关", aData.Count);
								break;
							}
						case CommonFlag.eTargetHP:
							{
								aDesc = string.Format("目标血量大于{0}%", aData.Count);
								break;
							}
						case CommonFlag.eTreasure:
							{
								aDesc = string.Format("找到所有宝箱");
								break;
							}
					}
				}
			}
			return aDesc;
		}
		/// <summary>
		/// 单挑失败
		/// </summary>
		public void loseMap()
		{
			// losePVP and losePVP2 end here as well, so arena losses share the delayed lose
			// screen.
			UITime.Instance.stop();
			StartCoroutine(delayUILose());
		}
		/// <summary>
		/// 延迟显示失败的界面
		/// </summary>
		/// <returns></returns>
		private IEnumerator delayUILose()
		{
			// WaitForSeconds runs on scaled game time, so a changed Time.timeScale stretches or
			// shortens this pause.
			yield return new WaitForSeconds(2f);
			IBaseUI<UILose>.simpleShow(0, 0, 0);
		}
		/// <summary>
		/// 根据难度和章节取得地图宝箱列表
		/// </summary>
		/// <returns></returns>
		public MapChest[] getMapChestList(int pDifficulty, int pSection)
		{
			// Builds the three chest slots of one chapter. Slot j (1..3) is taken from the
			// server's opened list when an entry with that pos exists. Otherwise it gets the table
			// row's id and isOpen false. The slot's needStar always comes from the table row with
			// that pos.
			List<MapChest> aOpenedChest;
			List<MapChestInfoTab> aAllChest;
			MapChest[] aResults;
			aOpenedChest = new List<MapChest>();
			aAllChest = new List<MapChestInfoTab>();
			// The result always has three entries, indexed pos - 1. A slot with neither an opened
			// entry nor a table row stays a freshly constructed MapChest.
			aResults = new MapChest[3];
			int i, iMax;
			if (m_openedMapChests != null)
			{
				for (i = 0, iMax = m_openedMapChests.Count; i < iMax; i++)
				{
					if ((m_openedMapChests[i].difficulty == pDifficulty) && (m_openedMapChests[i].section == pSection))
					{
						aOpenedChest.Add(m_openedMapChests[i]);
					}
				}
			}
			Dictionary<int, MapChestInfoTab> aCheck;
			aCheck = ResTableMng.Instance.getTable<MapChestInfoTab>();
			foreach (MapChestInfoTab aValue in aCheck.Values)
			{
				if ((aValue.difficulty == pDifficulty)
					&& (aValue.section == pSection))
				{
					aAllChest.Add(aValue);
				}
			}
			int j;
			for (j = 1; j < 4; j++)
			{
				MapChest aSetData;
				aSetData = new MapChest();
				if (aOpenedChest != null)
				{
					for (i = 0, iMax = aOpenedChest.Count; i < iMax; i++)
					{
						if (aOpenedChest[i].pos == j)
						{
							// This is the same object held in m_openedMapChests, so the needStar
							// assignment below also writes into the cached entry.
							aSetData = aOpenedChest[i];
							break;
						}
					}
				}
				for (i = 0, iMax = aAllChest.Count; i < iMax; i++)
				{
					if (aAllChest[i].pos == j)
					{
						// A baseID of 0 means no opened chest filled this slot, so the table row
						// supplies the id.
						if (aSetData.baseID == 0)
						{
							aSetData.baseID = aAllChest[i].id;
							aSetData.isOpen = false;
						}
						aSetData.needStar = aAllChest[i].needStar;
						break;
					}
				}
				aResults[j - 1] = aSetData;
			}
			return aResults;
		}
		/// <summary>
		/// 地图宝箱
		/// </summary>
		/// <returns></returns>
		public MapChest getMapChestByID(int pBaseID)
		{
			// Only baseID and isOpen are filled. isOpen is true when the id appears in the opened
			// list; other fields such as needStar stay at their defaults.
			MapChest aResult;
			aResult = new MapChest();
			aResult.baseID = pBaseID;
			aResult.isOpen = false;
			int i, iMax;
			if (m_openedMapChests != null)
			{
				for (i = 0, iMax = m_openedMapChests.Count; i < iMax; i++)
				{
					if (m_openedMapChests[i].baseID == pBaseID)
					{
						aResult.isOpen = true;
						break;
					}
				}
			}
			return aResult;
		}
		/// <summary>
		/// 指定的章节是否有星数满足宝箱要求的宝箱待开，-1表示木有，否则表示有位置（0,1,2分别表示1,2,3号宝箱）
		/// </summary>
		/// <param name="pDifficulty"></param>
		/// <param name="pSection"></param>
		/// <returns></returns>
		public int hasMapChestCanGet(int pDifficulty, int pSection)
		{
			// The chapter's star total comes from its MapList, or 0 before that list has arrived.
			// The first unopened slot whose needStar is within the total wins. Example: 12 stars
			// and slots (6, opened), (12, closed), (18, closed) give 1.
			MapList aMapList = this.getMapList(pDifficulty, pSection);
			int aStarCount = (aMapList != null) ? aMapList.sectionStar : 0;
			MapChest[] aChestDataList = this.getMapChestList(pDifficulty, pSection);
			for (int i = 0, iMax = aChestDataList.Length; i < iMax; i++)
			{
				MapChest aChestData = aChestDataList[i];
				if (aChestData.isOpen == false && aStarCount >= aChestData.needStar)
				{//没开，且满足需求的
					return i;
				}
			}
			return -1;
		}
        /// <summary>
        /// 地图战斗结束
        /// </summary>
        /// <param name="pDoneReward"></param>
		public void processMapDoneReward(MapDoneReward pDoneReward)
		{
            // Only one follow-up is shown, in this priority: lottery, buff choice, store purchase,
            // lottery purchase. When none applies, the player is sent back to town unless already
            // there.
            if (pDoneReward.lotteryViewItems != null && pDoneReward.lotteryViewItems.Count > 0)
            {
                IBaseUI<UILottery>.simpleShow(pDoneReward);
                return;
            }
            else if (pDoneReward.chooseBuffSets != null && pDoneReward.chooseBuffSets.Count > 0)
            {
                IBaseUI<UIChooseBuff>.simpleShow(pDoneReward);
            }
            else if (pDoneReward.buyStoreItems != null && pDoneReward.buyStoreItems.Count > 0)
            {
                IBaseUI<UIMapDoneBuy>.simpleShow(pDoneReward);
            }
            else if (pDoneReward.buyLotteryItems != null && pDoneReward.buyLotteryItems.Count > 0)
            {
                IBaseUI<UIMapDoneBuyLottery>.simpleShow(pDoneReward);
            }
            else if (SceneMng.Instance.isTownScene == false)
            {
                SceneMng.Instance.loadSceneAsync(SceneMng.TownSceneID);
            }
		}
		/// <summary>
		/// 处理
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvMapList(CMessage pRmiObj)
		{
			// Keeps at most one MapList per (difficulty, section). A reply for a known pair
			// replaces the stored object, and a new pair is appended. The per-difficulty
			// last-finished ids are then overwritten with the server's values, even if they are
			// lower, before listeners hear lMapUpdate.
			MapList aList;
			aList = pRmiObj.GetProtoObj(typeof(MapList)) as MapList;
			bool aMatch;
			aMatch = false;
			int i, iMax;
			for (i = 0, iMax = m_mapDatasList.Count; i < iMax; i++)
			{
				MapList aSetValue;
				aSetValue = m_mapDatasList[i];
				if ((aSetValue.difficulty == aList.difficulty) && (aSetValue.section == aList.section))
				{
					m_mapDatasList[i] = aList;
					aMatch = true;
					break;
				}
			}
			if (aMatch == false)
			{
				m_mapDatasList.Add(aList);
			}
			m_lastFinishMapBaseIDs[aList.difficulty] = aList.lastFinishMapBaseID;
			m_lastHistoryFinishMapBaseIDs[aList.difficulty] = aList.lastHistoryFinishMapBaseID;

			sendMsg(new CMessage(CmdEnum.lMapUpdate));
		}
		/// <summary>
		/// 处理
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvMapBattleStart(CMessage pRmiObj)
		{
			// The started map is kept so delayUIWin can later check its baseID for the
			// wave-dungeon screen.
			m_lastFightMap = (Map)pRmiObj.GetProtoObj(typeof(Map));
			SceneMng.Instance.loadSceneAsync(m_lastFightMap.baseID, 0);
		}
		/// <summary>
		/// 处理
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvMapBattleFinish(CMessage pRmiObj)
		{
			// m_lastFightReward is shared with both arena finish handlers; whichever finish
			// arrived last owns it.
			m_lastFightReward = (MapDoneReward)pRmiObj.GetProtoObj(typeof(MapDoneReward));
			StartCoroutine(delayUIWin(m_lastFightReward));
		}
		/// <summary>
		/// 延迟显示胜利的界面
		/// </summary>
		/// <param name="pMapDoneReward"></param>
		/// <returns></returns>
		private IEnumerator delayUIWin(MapDoneReward pMapDoneReward)
		{
			yield return new WaitForSeconds(2f);
			// the fight was left meanwhile (its screens went with it): no result over the next scene
			if (!IBaseUI<UITime>.HasInstance)
			{
				yield break;
			}
			// the wave dungeon's result, a map scored by its conditions (winSFightMap), else the stars and times
			if (getEmzcWavesByMapID(m_lastFightMap.baseID) > 0)
			{
				IBaseUI<UIWinEmzc>.simpleShow(pMapDoneReward);
			}
			else if (m_lastSFightScore > 0)
			{
				IBaseUI<UISFightWin>.simpleShow(pMapDoneReward);
			}
			else
			{
				IBaseUI<UIWin>.simpleShow(pMapDoneReward);
			}
		}
		/// <summary>
		/// 处理关卡数据的通知
		/// </summary>
		/// <param name="pMap"></param>
		private void recvMapUpdate(Map pMap)
		{
			// Difficulty and section come from the scene table so the owning chapter list can be
			// found. If that chapter's MapList has not been received yet, the update is dropped.
			SceneInfoTab aTab = ResTableMng.Instance.getInfo<SceneInfoTab>(pMap.baseID);
			int aDifficulty = aTab.difficulty;
			int aSection = aTab.section;
			MapList aMapList = getMapList(aDifficulty, aSection);
			if (aMapList == null)
			{
				return;
			}
			if (aMapList.maps == null)
			{
				aMapList.maps = new List<Map>();
				aMapList.maps.Add(pMap);
			}
			else
			{
				bool aMatch = false;
				for (int i = 0, iMax = aMapList.maps.Count; i < iMax; ++i)
				{
					if (aMapList.maps[i].baseID == pMap.baseID)
					{
						aMatch = true;
						// An existing entry is merged in place rather than replaced, so references
						// held elsewhere stay current.
						aMapList.maps[i].mergeUpdate(pMap);
						break;
					}
				}
				if (aMatch == false)
				{
					aMapList.maps.Add(pMap);
				}
			}

			// These ids only move upward. Example: a stored 1005 stays when 1003 arrives and
			// becomes 1007 when 1007 arrives. They are indexed by pMap.difficulty, whereas the
			// lookup above used the table's difficulty.
			if (pMap.baseID > m_lastFinishMapBaseIDs[pMap.difficulty])
			{
				m_lastFinishMapBaseIDs[pMap.difficulty] = pMap.baseID;
			}
			if (pMap.baseID > m_lastHistoryFinishMapBaseIDs[pMap.difficulty])
			{
				m_lastHistoryFinishMapBaseIDs[pMap.difficulty] = pMap.baseID;
			}
			sendMsg(new CMessage(CmdEnum.lMapUpdate));
		}
		/// <summary>
		/// 处理宝箱
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvMapChestList(CMessage pRmiObj)
		{
			MapChestList aList;
			aList = pRmiObj.GetProtoObj(typeof(MapChestList)) as MapChestList;
			// The whole opened-chest list is replaced, and the original message is forwarded to
			// listeners unchanged.
			m_openedMapChests = aList.chests;
			sendMsg(pRmiObj);
		}
		/// <summary>
		/// 开宝箱
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvMapChest(CMessage pRmiObj)
		{
			MapChest aList;
			aList = pRmiObj.GetProtoObj(typeof(MapChest)) as MapChest;
			// A chest whose baseID is already listed is not added again, and the existing entry is
			// left as it was. The list is created on the first opened chest if no full list has
			// arrived.
			if (m_openedMapChests != null)
			{
				bool aMatch;
				aMatch = false;
				int i, iMax;
				for (i = 0, iMax = m_openedMapChests.Count; i < iMax; i++)
				{
					if (m_openedMapChests[i].baseID == aList.baseID)
					{
						aMatch = true;
						break;
					}
				}
				if (aMatch == false)
				{
					m_openedMapChests.Add(aList);
				}
			}
			else
			{
				m_openedMapChests = new List<MapChest>();
				m_openedMapChests.Add(aList);
			}
			sendMsg(pRmiObj);
		}
		/// <summary>
		/// 清除合成数据
		/// </summary>
		public void clearMerge()
		{
			// Setting the cache to null makes the next getMergeSuits or matchSuitMergeCostEnough
			// rebuild it from the current m_roleInfo vocations.
			m_allSuits = null;
		}
		/// <summary>
		/// 初始化合成数据
		/// </summary>
		protected void initMerge()
		{
			// Bucket 0 holds equipment for the main vocation, bucket 1 for the second vocation,
			// and bucket 2 for every other vocation. m_roleInfo must be set before this runs.
			m_allSuits = new List<Dictionary<int, List<Item>>>();
			m_allSuits.Add(new Dictionary<int, List<Item>>());
			m_allSuits.Add(new Dictionary<int, List<Item>>());
			m_allSuits.Add(new Dictionary<int, List<Item>>());
			Dictionary<int, ExchangeInfoTab> aExchangeTabs;
			aExchangeTabs = ResTableMng.Instance.getTable<ExchangeInfoTab>();
			foreach (KeyValuePair<int, ExchangeInfoTab> aExchangeKV in aExchangeTabs)
			{
				ItemInfoTab aGoodsInfo;
				// The exchange table key is also used as the item id of the merge result.
				aGoodsInfo = ResTableMng.Instance.getInfo<ItemInfoTab>(aExchangeKV.Key);
				if (aGoodsInfo.type == ItemType.Equip)
				{
					Dictionary<int, List<Item>> aLocalT;
					if (aGoodsInfo.needVocation == m_roleInfo.mainVocation)
					{
						aLocalT = m_allSuits[0];
					}
					else if (aGoodsInfo.needVocation == m_roleInfo.secondVocation)
					{
						aLocalT = m_allSuits[1];
					}
					else
					{
						aLocalT = m_allSuits[2];
					}
					List<Item> aSuitDatas;
					// Items are grouped by the item table's index field. Each group lists one Item
					// per exchange row, with count 1 and genQuality 4.
					if (aLocalT.TryGetValue(aGoodsInfo.index, out aSuitDatas) == false)
					{
						aSuitDatas = new List<Item>();
						aLocalT[aGoodsInfo.index] = aSuitDatas;
					}
					Item aItemData;
					aItemData = new Item();
					aItemData.baseID = aExchangeKV.Key;
					aItemData.curCount = 1;
					aItemData.genQuality = 4;
					aSuitDatas.Add(aItemData);
				}
			}
		}
		/// <summary>
		/// 取得合成套装数据
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, List<Item>> getMergeSuits(int pType)
		{
			if (m_allSuits == null)
			{
				initMerge();
			}
			// pType must be 0, 1 or 2; any other value is outside the three-bucket list and makes
			// the List indexer throw.
			return m_allSuits[pType];
		}
		/// <summary>
		/// 是否有合成可以完成
		/// </summary>
		/// <returns></returns>
		public bool hasMergeEnable()
		{
			// The buckets are tried in order and the search stops at the first hit; the position
			// outputs are discarded.
			int aOutIndex;
			int aOutItemIndex;
			if (matchSuitMergeCostEnough(0, out aOutIndex, out aOutItemIndex))
			{
				return true;
			}
			if (matchSuitMergeCostEnough(1, out aOutIndex, out aOutItemIndex))
			{
				return true;
			}
			if (matchSuitMergeCostEnough(2, out aOutIndex, out aOutItemIndex))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// 判定套装合成是否需要的材料满足
		/// </summary>
		/// <param name="pVocationIndex">职业索引</param>
		/// <param name="pOutIndex">套装索引</param>
		/// <param name="pOutItemIndex">套装材料子部件索引</param>
		/// <returns></returns>
		public bool matchSuitMergeCostEnough(int pVocationIndex, out int pOutIndex, out int pOutItemIndex)
		{
			// Returns true at the first item whose exchange row has costEnough set, or whose row
			// lists at least two costs with any one eItem cost covered by owned copies plus
			// universal fragments. Example: 3 owned plus 4 universal against a need of 6 gives 7 ≥
			// 6, so true. The outputs count positions in dictionary and list enumeration order.
			if (m_allSuits == null)
			{
				initMerge();
			}
			pOutIndex = 0;
			pOutItemIndex = 0;
			Dictionary<int, List<Item>> aMergeDict;
			aMergeDict = m_allSuits[pVocationIndex];
			foreach (KeyValuePair<int, List<Item>> aValue in aMergeDict)
			{
				List<Item> aSuitList;
				aSuitList = aValue.Value;
				pOutItemIndex = 0;
				foreach (Item aItem in aSuitList)
				{
					ExchangeInfoTab aMerge;
					aMerge = ResTableMng.Instance.getInfo<ExchangeInfoTab>(aItem.baseID);
					if (aMerge.costEnough)
					{
						return true;
					}
					// The universal fragment id comes from a script call, repeated for every item
					// checked.
					int universalFragmentID = (int)CSLightMng.Instance.callScriptStaticFun("CSVipCfg", "getUniversalFragmentID");
					int universalFragmentCount = LocalMng.Instance.getBagItemCountByID(universalFragmentID);
					int ownCount;
					// Rows with fewer than two cost entries never pass this check and fall through
					// to the next item.
					if (aMerge.costs != null && aMerge.costs.Length >= 2)
					{
						foreach (CommonFlagData aCostData in aMerge.costs)
						{
							if (aCostData.Flag == CommonFlag.eItem)
							{
								ownCount = getBagItemCountByID(aCostData.ID);
								if ((ownCount + universalFragmentCount) >= aCostData.Count)
								{
									return true;
								}
							}
						}
					}
					// On a false result the outputs end as the number of suits and the item count
					// of the last suit, not a valid hit.
					pOutItemIndex++;
				}
				pOutIndex++;
			}
			return false;
		}
		/// <summary>
		/// 清除任务数据
		/// </summary>
		private void clearMission()
		{
			m_missionList = null;
			// -999 makes the next getMissionList request pass the 10-second check at once, since
			// Time.time is never negative.
			m_lastRequestMissionTime = -999f;
		}
		/// <summary>
		/// 取得任务
		/// </summary>
		/// <param name="pBaseID"></param>
		public Mission getMission(int pBaseID)
		{
			MissionList aList;
			// While the list is not loaded this returns null, and getMissionList may send a
			// request as a side effect.
			aList = getMissionList();
			if ((aList != null) && (aList.missions != null))
			{
				int i, iMax;
				i = 0;
				iMax = aList.missions.Count;
				for (; i < iMax; i++)
				{
					if (aList.missions[i].baseID == pBaseID)
					{
						return aList.missions[i];
					}
				}
			}
			return null;
		}
		/// <summary>
		/// 取得任务管理器
		/// </summary>
		/// <returns></returns>
		public MissionList getMissionList()
		{
			// Until recvMissionList stores the list, callers get null and must wait for
			// lMissionUpdate. At most one request goes out per 10 seconds of Time.time.
			if (m_missionList != null)
			{
				return m_missionList;
			}
			if ((Time.time - m_lastRequestMissionTime) > 10f)
			{
				m_lastRequestMissionTime = Time.time;
				NetMng.Instance.SendProto(CmdEnum.GetMissionList);
			}
			return null;
		}
		/// <summary>
		/// 取得指定类型的ba任务数据
		/// </summary>
		/// <param name="pType"></param>
		/// <returns></returns>
		public List<MissionInfoTab> getMissionBaseListByType(MissionType pType)
		{
			List<MissionInfoTab> aResults;
			aResults = new List<MissionInfoTab>();
			Dictionary<int, MissionInfoTab> aCheck;
			aCheck = ResTableMng.Instance.getTable<MissionInfoTab>();
			foreach (KeyValuePair<int, MissionInfoTab> aMissionKV in aCheck)
			{
				if (aMissionKV.Value.type == pType)
				{
					aResults.Add(aMissionKV.Value);
				}
			}
			return aResults;
		}
        public bool hasCompleteMission(MissionType type)
        {
            if (type == MissionType.eGiftCode)
            {
                return false;
            }
            if (getMissionRemainDaysByType(type) == 0)
            {
                return false;
            }
            if (type == MissionType.eDevilLottery)
            {
                return hasFreeTownLotteryDevil();
            }
            if (type == MissionType.eMonthVIP)
            {
                return false;
            }
            if (type == MissionType.eAllLifeVIP)
            {
                return false;
            }

            Dictionary<int, MissionInfoTab> tbmi = ResTableMng.Instance.getTable<MissionInfoTab>();
            foreach (var item in tbmi)
            {
                MissionInfoTab mIT = item.Value;
                if (mIT.type != type)//任务类型
                {
                    continue;
                }
                if (mIT.needLevel > this.m_roleInfo.level)
                {
                    continue;
                }
                if (mIT.IsOpenByClient == false)
                {
                    continue;
                }
                Mission mission = LocalMng.Instance.getMission(mIT.id);
				if (mission == null) //服务器会传可供完成的任务
				{
                    continue;
                }
				if(mission.isFinish) //已经做完
				{
					continue;
				}
				if(mission.IsOpenByServer == false) //服务器说现在没开
				{
					continue;
				}
                if (mission.complete < mIT.needComplete)//我的完成数<需要的完成数
                {
                    // For online gifts, the first unmet gift in table enumeration order ends the
                    // search with false, so later gifts are never checked.
                    if (type == MissionType.eOnlineGift)
					{
						return false;
					}
                    continue;
                }
                return true;
            }
            return false;
        }
		/// <summary>
		/// 指定类型下所有任务都完成了
		/// </summary>
		/// <param name="pType"></param>
		/// <returns></returns>
		public bool isFinishAllMission(MissionType pType)
		{
			// Zero remaining days counts as all done, and a type with no table rows also returns
			// true. Every listed mission must be present and finished; any missing or unfinished
			// one returns false.
			if (pType == MissionType.eGiftCode)
			{
				return false;
			}
			if (getMissionRemainDaysByType(pType) == 0)
			{
				return true;
			}
			if (pType == MissionType.eMonthVIP)
			{
				// The VIP types count as finished only when the mission table has no row with key
				// 16 (17 below).
				bool result = !MonoSingleton<ResTableMng>.Instance.hasKey<MissionInfoTab>(16);
				return result;
			}
			if (pType == MissionType.eAllLifeVIP)
			{
				bool result = !MonoSingleton<ResTableMng>.Instance.hasKey<MissionInfoTab>(17);
				return result;
			}
			Dictionary<int, MissionInfoTab> aCheck;
			aCheck = ResTableMng.Instance.getTable<MissionInfoTab>();
			foreach (KeyValuePair<int, MissionInfoTab> aMissionKV in aCheck)
			{
				MissionInfoTab aInfo;
				aInfo = aMissionKV.Value;
				if (aInfo.type != pType)
				{
					continue;
				}
				// For eVipGift rows, needComplete is used as a store item id. The row counts as
				// done only when that store item exists with remainCount 0.
				if (aInfo.type == MissionType.eVipGift)
				{
					StoreItem aItemData;
					aItemData = LocalMng.Instance.getStoreItem(aInfo.needComplete);
					if (aItemData == null)
					{
						return false;
					}
					if (aItemData.remainCount != 0)
					{
						return false;
					}
				}
				else
				{
					Mission aData;
					aData = LocalMng.Instance.getMission(aInfo.id);
					if (aData == null)
					{
						return false;
					}
					if (aData.isFinish == false)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// 指定类型任务时间是几天
		/// </summary>
		/// <param name="pType"></param>
		/// <returns></returns>
		public int getMissionRemainDaysByType(MissionType pType)
		{
			// For the two VIP types this returns 0 when mission 16 or 17 exists with non-zero
			// RemainDays, and -1 otherwise. So 0 here means the opposite of what it means for
			// other types, and hasCompleteMission returns false for both VIP outcomes anyway.
			Mission mission;
			if (pType == MissionType.eMonthVIP)
			{
				mission = LocalMng.Instance.getMission(16);
				if (mission != null && mission.RemainDays != 0)
				{
					return 0;
				}
				return -1;
			}
			if (pType == MissionType.eAllLifeVIP)
			{
				mission = LocalMng.Instance.getMission(17);
				if (mission != null && mission.RemainDays != 0)
				{
					return 0;
				}
				return -1;
			}
			Dictionary<int, MissionInfoTab> aCheck;
			aCheck = ResTableMng.Instance.getTable<MissionInfoTab>();
			// Only the first table row of the type in enumeration order is consulted. If that
			// mission has no server data, the result is 0 even when other missions of the type
			// have data.
			foreach (KeyValuePair<int, MissionInfoTab> aMissionKV in aCheck)
			{
				if (aMissionKV.Value.type == pType)
				{
					Mission aData;
					aData = getMission(aMissionKV.Key);
					if (aData != null)
					{
						return aData.RemainDays;
					}
					else
					{
						return 0;
					}
				}
			}
			return 0;
		}
		/// <summary>
		/// 任务剩余时间
		/// </summary>
		/// <param name="pType"></param>
		/// <returns></returns>
		public string getMissionTimeDescByType(MissionType pType)
		{
			// As with remaining days, only the first matching table row is used. Missing data or
			// an unknown type gives the expired text with its color prefix.
			Dictionary<int, MissionInfoTab> aCheck;
			aCheck = ResTableMng.Instance.getTable<MissionInfoTab>();
			foreach (KeyValuePair<int, MissionInfoTab> aMissionKV in aCheck)
			{
				if (aMissionKV.Value.type == pType)
				{
					Mission aData;
					aData = getMission(aMissionKV.Key);
					if (aData != null)
					{
						return aData.TimeDesc;
					}
					else
					{
						return "[ff0000]已过期";
					}
				}
			}
			return "[ff0000]已过期";
		}
		/// <summary>
		/// 任务剩余量
		/// </summary>
		/// <param name="pID"></param>
		/// <returns></returns>
		public int getMissionRemainComplete(int pID)
		{
			// Example: needComplete 10 and complete 7 give 3, while complete 12 gives 0. Without
			// mission data the full needComplete is returned. The table row is read without a null
			// check, so pID must exist there.
			MissionInfoTab aInfo;
			aInfo = ResTableMng.Instance.getInfo<MissionInfoTab>(pID);
			Mission aData;
			aData = getMission(pID);
			if (aData != null)
			{
				if (aInfo.needComplete > aData.complete)
				{
					return aInfo.needComplete - aData.complete;
				}
				else
				{
					return 0;
				}
			}
			return aInfo.needComplete;
		}
		/// <summary>
		/// 取得在线礼包奖励时间剩余
		/// </summary>
		/// <returns></returns>
		public int[] getMissionOnlineGiftRemainComplete()
		{
			// Returns {id, remaining progress} for the first unfinished online gift in table
			// order. If a gift mission has no data, or every gift is finished, it returns {0, 0}.
			Dictionary<int, MissionInfoTab> aCheck;
			aCheck = ResTableMng.Instance.getTable<MissionInfoTab>();
			foreach (KeyValuePair<int, MissionInfoTab> aMissionKV in aCheck)
			{
				MissionInfoTab aInfo;
				aInfo = aMissionKV.Value;
				if (aInfo.type == MissionType.eOnlineGift)
				{
					Mission aData;
					aData = getMission(aInfo.id);
					if (aData != null)
					{
						if (aData.isFinish == false)
						{
							return new int[2] { aInfo.id, aInfo.needComplete - aData.complete };
						}
					}
					else
					{
						return new int[2];
					}
				}
			}
			return new int[2];
		}
		/// <summary>
		/// 处理任务管理器的通知
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvMissionList(CMessage pRmiObj)
		{
			// The full list replaces the cache wholesale; single updates are handled by
			// recvMissionUpdate.
			m_missionList = (MissionList)pRmiObj.GetProtoObj(typeof(MissionList));
			sendMsg(new CMessage(CmdEnum.lMissionUpdate));
		}
		/// <summary>
		/// 处理单个任务数据的通知
		/// </summary>
		/// <param name="pMissionList"></param>
		private void recvMissionUpdate(MissionList pMissionList)
		{
			// Single updates are ignored until the full list has arrived, and that check may
			// itself send a throttled request.
			MissionList aList;
			aList = getMissionList();
			if ((aList == null) || (aList.missions == null))
			{
				return;
			}
			if (pMissionList.missions == null)
			{
				return;
			}
			foreach (Mission aUpdate in pMissionList.missions)
			{
				for (int i = 0, iMax = aList.missions.Count; i < iMax; ++i)
				{
					if (aList.missions[i].baseID == aUpdate.baseID)
					{
						// Removing and re-adding moves each updated mission to the end of the
						// list, so list order is not stable.
						aList.missions.RemoveAt(i);
						break;
					}
				}
				aList.missions.Add(aUpdate);
			}
			sendMsg(new CMessage(CmdEnum.lMissionUpdate));
		}
		/// <summary>
		/// 清除竞技场数据
		/// </summary>
		private void clearPVP()
		{
			m_pvpTargetData = null;
			m_pvpRecordList = null;
			m_lastPVPTargetTopInfosRequestTime = -999f;
			m_lastPVPRecordListRequestTime = -999f;
		}
		/// <summary>
		/// 取得对手数据
		/// </summary>
		/// <returns></returns>
		public TopPage getPVPTargetTopInfos(bool pIsForce = false)
		{
			// The cached page, possibly null or stale, is returned at once. A refresh goes out at
			// most every 10 seconds unless pIsForce is set. New data arrives through
			// recvPVPRefreshTargets, which raises lTopUpdate.
			if (pIsForce || (Time.time - m_lastPVPTargetTopInfosRequestTime) > 10f)
			{
				m_lastPVPTargetTopInfosRequestTime = Time.time;
				(NetMng.Instance).SendProto(CmdEnum.PVPRefreshTargets);
			}
			return m_pvpTargetTopInfos;
		}
		/// <summary>
		/// 取得竞技场记录列表
		/// </summary>
		/// <returns></returns>
		public PVPRecordList getPVPRecordList()
		{
			// Same 10-second limit as the target page; the records arrive through recvPVPRecords.
			if ((Time.time - m_lastPVPRecordListRequestTime) > 10f)
			{
				m_lastPVPRecordListRequestTime = Time.time;
				NetMng.Instance.SendProto(CmdEnum.PVPGetRecords);
			}
			return m_pvpRecordList;
		}
		/// <summary>
		/// 竞技场胜利
		/// </summary>
		public void winPVP()
		{
			UITime.Instance.stop();
			PVPRecord aRecord;
			aRecord = new PVPRecord();
			aRecord.isWin = true;
			// No local screen is shown on a win; the win screen waits for the server's reply in
			// recvPVPFinish.
			NetMng.Instance.waitSendProto(CmdEnum.PVPFinish, aRecord);
		}
		/// <summary>
		/// 竞技场失败
		/// </summary>
		public void losePVP()
		{
			UITime.Instance.stop();
			PVPRecord aRecord;
			aRecord = new PVPRecord();
			aRecord.isWin = false;
			NetMng.Instance.waitSendProto(CmdEnum.PVPFinish, aRecord);
			// The lose screen appears after two seconds without waiting for the server, and
			// loseMap stops the timer a second time.
			loseMap();
		}
		/// <summary>
		/// 开始竞技
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvPVPStart(CMessage pRmiObj)
		{
			m_pvpTargetData = (RoleInfo)pRmiObj.GetProtoObj(typeof(RoleInfo));
			// Vocation data is rebuilt before the arena scene loads so the opponent is ready when
			// the scene starts.
			m_pvpTargetData.updateVocationData();
			SceneMng.Instance.loadSceneAsync(SceneMng.PVPSceneID);
		}
		/// <summary>
		/// 竞技战斗结束
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvPVPFinish(CMessage pRmiObj)
		{
			m_lastFightReward = (MapDoneReward)pRmiObj.GetProtoObj(typeof(MapDoneReward));
			StartCoroutine(delayUIWinPVP(m_lastFightReward));
		}
		/// <summary>
		/// 延迟显示胜利的界面
		/// </summary>
		/// <param name="pDoneReward"></param>
		/// <returns></returns>
		private IEnumerator delayUIWinPVP(MapDoneReward pDoneReward)
		{
			yield return new WaitForSeconds(2f);
			IBaseUI<UIWinPVP>.simpleShow(pDoneReward);
		}
		/// <summary>
		/// 处理竞技场列表的通知
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvPVPRecords(CMessage pRmiObj)
		{
			m_pvpRecordList = (PVPRecordList)pRmiObj.GetProtoObj(typeof(PVPRecordList));
			// Records and target refreshes raise the same lTopUpdate, so listeners cannot tell
			// which arrived and re-read through the getters.
			sendMsg(new CMessage(CmdEnum.lTopUpdate));
		}
		/// <summary>
		/// 处理竞技场刷新的通知
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvPVPRefreshTargets(CMessage pRmiObj)
		{
			m_pvpTargetTopInfos = (TopPage)pRmiObj.GetProtoObj(typeof(TopPage));
			sendMsg(new CMessage(CmdEnum.lTopUpdate));
		}
		/// <summary>
		/// 清除竞技场数据（结算2）
		/// </summary>
		private void clearPVP2()
		{
			// The second arena keeps fully separate fields, timers, commands and scene, but it
			// shares m_lastFightReward, UIWinPVP and loseMap with the first.
			m_pvpTargetData2 = null;
			m_pvpRecordList2 = null;
			m_lastPVPTargetTopInfosRequestTime2 = -999f;
			m_lastPVPRecordListRequestTime2 = -999f;
		}
		/// <summary>
		/// 取得对手数据（结算2）
		/// </summary>
		/// <returns></returns>
		public TopPage getPVPTargetTopInfos2(bool pIsForce = false)
		{
			// Uses the same 10-second throttle and force flag as the first arena, with its own
			// timestamp.
			if (pIsForce || (Time.time - m_lastPVPTargetTopInfosRequestTime2) > 10f)
			{
				m_lastPVPTargetTopInfosRequestTime2 = Time.time;
				(NetMng.Instance).SendProto(CmdEnum.PVPRefreshTargets2);
			}
			return m_pvpTargetTopInfos2;
		}
		/// <summary>
		/// 取得竞技场记录列表（结算2）
		/// </summary>
		/// <returns></returns>
		public PVPRecordList getPVPRecordList2()
		{
			if ((Time.time - m_lastPVPRecordListRequestTime2) > 10f)
			{
				m_lastPVPRecordListRequestTime2 = Time.time;
				NetMng.Instance.SendProto(CmdEnum.PVPGetRecords2);
			}
			return m_pvpRecordList2;
		}
		/// <summary>
		/// 竞技场胜利（结算2）
		/// </summary>
		public void winPVP2()
		{
			UITime.Instance.stop();
			PVPRecord aRecord;
			aRecord = new PVPRecord();
			aRecord.isWin = true;
			// As in winPVP, the win screen waits for the server's reply in recvPVPFinish2.
			NetMng.Instance.waitSendProto(CmdEnum.PVPFinish2, aRecord);
		}
		/// <summary>
		/// 竞技场失败（结算2）
		/// </summary>
		public void losePVP2()
		{
			UITime.Instance.stop();
			PVPRecord aRecord;
			aRecord = new PVPRecord();
			aRecord.isWin = false;
			NetMng.Instance.waitSendProto(CmdEnum.PVPFinish2, aRecord);
			loseMap();
		}
		/// <summary>
		/// 开始竞技（结算2）
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvPVPStart2(CMessage pRmiObj)
		{
			m_pvpTargetData2 = (RoleInfo)pRmiObj.GetProtoObj(typeof(RoleInfo));
			m_pvpTargetData2.updateVocationData();
			// The opponent is prepared before the second arena scene loads, as in recvPVPStart.
			SceneMng.Instance.loadSceneAsync(SceneMng.PVPSceneID2);
		}
		/// <summary>
		/// 竞技战斗结束（结算2）
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvPVPFinish2(CMessage pRmiObj)
		{
			m_lastFightReward = (MapDoneReward)pRmiObj.GetProtoObj(typeof(MapDoneReward));
			StartCoroutine(delayUIWinPVP2(m_lastFightReward));
		}
		/// <summary>
		/// 延迟显示胜利的界面（结算2）
		/// </summary>
		/// <param name="pDoneReward"></param>
		/// <returns></returns>
		private IEnumerator delayUIWinPVP2(MapDoneReward pDoneReward)
		{
			yield return new WaitForSeconds(2f);
			IBaseUI<UIWinPVP>.simpleShow(pDoneReward);
		}
		/// <summary>
		/// 处理竞技场列表的通知（结算2）
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvPVPRecords2(CMessage pRmiObj)
		{
			m_pvpRecordList2 = (PVPRecordList)pRmiObj.GetProtoObj(typeof(PVPRecordList));
			sendMsg(new CMessage(CmdEnum.lTopUpdate));
		}
		/// <summary>
		/// 处理竞技场刷新的通知（结算2）
		/// </summary>
		/// <param name="pRmiObj"></param>
		private void recvPVPRefreshTargets2(CMessage pRmiObj)
		{
			m_pvpTargetTopInfos2 = (TopPage)pRmiObj.GetProtoObj(typeof(TopPage));
			sendMsg(new CMessage(CmdEnum.lTopUpdate));
		}
		/// <summary>
		/// 清除角色数据
		/// </summary>
		private void clearRole()
		{
			m_roleInfo = null;
			// The other-player cache is emptied in place rather than set to null, so
			// getOtherRoleInfo can keep using it afterwards.
			m_otherRoleInfoList.Clear();
		}
		/// <summary>
		/// 根据索引取得职业数据
		/// </summary>
		/// <param name="pIndex"></param>
		/// <returns></returns>
		public VocationData getVocDataByIndex(int pIndex)
		{
			// Returns null when no role is loaded or pIndex is past the end; pIndex must not be
			// negative.
			if ((m_roleInfo != null) && (m_roleInfo.vocations.Count > pIndex))
			{
				return m_roleInfo.vocations[pIndex];
			}
			return null;
		}
		/// <summary>
		/// 取得指定的其他玩家信息
		/// </summary>
		/// <returns></returns>
		public RoleInfo getOtherRoleInfo(uint pDBID, string pName = null, bool pIsAutoDoRequest = true)
		{
			// Every queried dbid gets a cached entry. On first use it is a placeholder holding
			// only dbid and the given name, so callers always receive an object.
			RoleInfo aResult = null;
			for (int i = 0, iMax = m_otherRoleInfoList.Count; i < iMax; i++)
			{
				if (m_otherRoleInfoList[i].dbid == pDBID)
				{
					aResult = m_otherRoleInfoList[i];
					break;
				}
			}
			if (aResult == null)
			{
				aResult = new RoleInfo();
				aResult.dbid = pDBID;
				aResult.name = pName;
				m_otherRoleInfoList.Add(aResult);
			}
			if (aResult.isComplete == false)
			{
				if (pIsAutoDoRequest)
				{
					// While the entry is incomplete, each dbid is requested at most once per 5
					// seconds of real time. This clock ignores timeScale, unlike the Time.time
					// throttles above.
					if (Time.realtimeSinceStartup - aResult.lastRequestTime < 5f)
					{
						return aResult;
					}
					aResult.lastRequestTime = Time.realtimeSinceStartup;
					RoleInfo aRequestData;
					aRequestData = new RoleInfo();
					aRequestData.dbid = pDBID;
					NetMng.Instance.SendProto(CmdEnum.OtherRoleInfo, aRequestData);
				}
			}
			return aResult;
		}
	}
}
