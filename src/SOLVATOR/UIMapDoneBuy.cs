/*
 * Offers buy rewards after a map in rounds, reading buyStoreItems as consecutive groups of three,
 * one group per round, shown on the card slots. In each round the player may buy one item, which
 * opens the UIInputNum quantity dialog and on confirm sends a StoreBuy request, or may skip with
 * Quit. Both actions advance m_chooseCount and refill the cards. When no rounds remain the tip
 * turns red and only OK is left, which hides the panel in town and loads the town scene anywhere
 * else. reset also plays a deal animation, which resetChoose cuts short if the player acts first.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIMapDoneBuy")]
    public class UIMapDoneBuy : IBaseUI<UIMapDoneBuy>
    {
        public UISprite[] m_imgBGs;
        public UISprite[] m_imgFronts;
        public UILabel[] m_labelNames;
        public ItemSlot[] m_slots;
        public UISprite[] m_imgNeedMoneys;
        public UILabel[] m_labelNeedMoneys;
        public UILabel m_labelTip;
        public UIButton m_btnOK;

        public UIButton m_btnQuit;
        public UIButton m_btnQuitAll;

        protected MapDoneReward m_mapDoneReward = null;

        /// <summary>
        /// Layout positions saved so that every refill and every deal puts the cards back in place.
        /// </summary>
        protected Vector3[] m_imgBGOriPoss = null;

        /// <summary>
        /// Rounds already used; MaxCount and RemainCount derive from it.
        /// </summary>
        protected int m_chooseCount = 0;

        /// <summary>
        /// Number of rounds: 9 store items over 3 cards gives 3, and the integer division drops any
        /// partial group.
        /// </summary>
        protected int MaxCount { get { return m_mapDoneReward.buyStoreItems.Count / m_imgBGs.Length; } }

        protected int RemainCount { get { return MaxCount - m_chooseCount; } }

        protected override void Awake()
        {
            base.Awake();
            int len = m_imgBGs.Length;
            m_imgBGOriPoss = new Vector3[len];
            for (int i = 0; i < len; ++i)
            {
                m_imgBGOriPoss[i] = m_imgBGs[i].cachedTransform.localPosition;
            }

            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object param1, object param2, object param3)
        {
            //base方法不能删
            base.reset(param1, param2, param3);
            m_mapDoneReward = (MapDoneReward)param1;
            // resetChoose(0) first stops a deal still running from an earlier show. The coroutine
            // is started by name because Unity's StopCoroutine by name only stops coroutines
            // started that way.
            resetChoose(0);
            StartCoroutine("runAnimation1");
        }

        private void resetChoose(int chooseCount)
        {
            StopCoroutine("runAnimation1");
            m_chooseCount = chooseCount;
            // While rounds remain, the tip shows the count with Quit and Quit All; otherwise only
            // OK is offered.
            if (RemainCount > 0)
            {
                m_labelTip.text = string.Format("你还有[00ff00]{0}[-]次购买机会，购买一次自动刷新物品", RemainCount);
                m_btnOK.gameObject.SetActive(false);
                m_btnQuit.gameObject.SetActive(true);
                m_btnQuitAll.gameObject.SetActive(true);
            }
            else
            {
                m_labelTip.text = "[ff0000]购买次数已经用完";
                m_btnOK.gameObject.SetActive(true);
                m_btnQuit.gameObject.SetActive(false);
                m_btnQuitAll.gameObject.SetActive(false);
            }
            // Every card is filled even when no rounds remain, in which case getCurStoreItem shows
            // the last round again. The price icon and colored count come from the store table's
            // singlePrice.
            for (int i = 0, iMax = m_imgBGs.Length; i < iMax; ++i)
            {
                StoreItem storeItem = getCurStoreItem(i);
                StoreInfoTab storeInfoTab = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeItem.baseID);
                ItemInfoTab itemInfo = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(storeInfoTab.itemID);
                m_imgBGs[i].gameObject.SetActive(true);
                m_imgBGs[i].spriteName = "empty";
                m_imgBGs[i].cachedTransform.localPosition = m_imgBGOriPoss[i];
                m_imgBGs[i].cachedTransform.localRotation = Quaternion.Euler(0, 180, 0);
                m_imgBGs[i].cachedTransform.localScale = Vector3.one;
                m_labelNames[i].text = itemInfo.formatName;
                m_slots[i].setData(storeItem.TempItem, itemInfo, null, null, null);

                //购买消耗
                m_imgNeedMoneys[i].spriteName = storeInfoTab.singlePrice.BaseIcon;
                m_labelNeedMoneys[i].text = storeInfoTab.singlePrice.ColorCode + storeInfoTab.singlePrice.Count;
            }
        }

        private StoreItem getCurStoreItem(int subIndex)
        {
            // Clamps to the last round so a spent count still indexes inside the list. With
            // MaxCount 3 and m_chooseCount 3, curIndex is 2, and subIndex 0..2 reads items 6 to 8;
            // the stride 3 matches the three OnChoose handlers.
            int curIndex = Mathf.Min(m_chooseCount, MaxCount - 1);
            return m_mapDoneReward.buyStoreItems[curIndex * 3 + subIndex];
        }

        private IEnumerator runAnimation1()
        {
            // Buttons stay hidden during the deal; the closing resetChoose shows the ones that fit
            // the remaining count.
            m_btnOK.gameObject.SetActive(false);
            m_btnQuit.gameObject.SetActive(false);
            m_btnQuitAll.gameObject.SetActive(false);
            int len = m_imgBGs.Length;
            for (int i = 0; i < len; ++i)
            {
                m_imgBGs[i].spriteName = "empty";
                m_imgBGs[i].cachedTransform.localPosition = m_imgBGOriPoss[i];
                m_imgBGs[i].cachedTransform.localRotation = Quaternion.Euler(0, 180, 0);
                m_imgBGs[i].cachedTransform.localScale = Vector3.one;
                m_imgBGs[i].gameObject.SetActive(false);
            }
            float scaleTime = 0.2f;
            for (int i = 0; i < len; ++i)
            {
                m_imgBGs[i].gameObject.SetActive(true);
                m_imgBGs[i].cachedTransform.localScale = new Vector3(2, 2, 1);
                iTween.ScaleTo(m_imgBGs[i].gameObject, iTween.Hash("islocal", true, "scale", Vector3.one, "time", scaleTime, "easetype", iTween.EaseType.easeInOutSineBack));
                MonoSingleton<AudioMng>.Instance.playUISE("pai_1");
                yield return new WaitForSeconds(scaleTime);
            }

            resetChoose(m_chooseCount);
        }

        /// <summary>
        /// OnChoose1 to OnChoose3 map to slots 0 to 2 and do nothing once the rounds are spent.
        /// </summary>
        public void OnChoose1()
        {
            if (RemainCount <= 0)
                return;
            buyStoreItem(0);
        }

        public void OnChoose2()
        {
            if (RemainCount <= 0)
                return;
            buyStoreItem(1);
        }

        public void OnChoose3()
        {
            if (RemainCount <= 0)
                return;
            buyStoreItem(2);
        }

        private void buyStoreItem(int subIndex)
        {
            StoreItem storeItem = getCurStoreItem(subIndex);
            StoreInfoTab storeInfoTab = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeItem.baseID);
            // The dialog options are static and shared, so they are reset first. The dialog later
            // calls onBuyOK on this object by name, handing back storeItem as its parameter, and
            // it opens at the item's full remaining count.
            UIInputNum.option.reset();
            UIInputNum.option.strTitle = "购买商品";
            UIInputNum.option.callbackObj = this.gameObject;
            UIInputNum.option.callbackFun = "onBuyOK";
            UIInputNum.option.callbackParam = storeItem;
            UIInputNum.option.viewItem = storeItem.TempItem;
            UIInputNum.option.maxNum = storeItem.remainCount;
            UIInputNum.option.curNum = UIInputNum.option.maxNum;
            UIInputNum.option.singlePrice = storeInfoTab.singlePrice;
            UIInputNum.option.compareMoney = true;
            UIInputNum.simpleShow(0, 0, 0);
        }

        private void onBuyOK(object[] args)
        {
            // args[1] is read as the chosen quantity and args[2] as the callbackParam set in
            // buyStoreItem. Only baseID and buyCount go to the server, and the round advances
            // without waiting for a reply.
            int buyCount = (int)args[1];
            StoreItem sI = (StoreItem)args[2];
            StoreItem sendStoreItem = new StoreItem();
            sendStoreItem.baseID = sI.baseID;
            sendStoreItem.buyCount = (uint)buyCount;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreBuy, sendStoreItem);
            resetChoose(m_chooseCount + 1);
        }

        public void OnClickOK()
        {
            // In town the panel is only hidden; anywhere else the town scene is loaded.
            if (MonoSingleton<SceneMng>.Instance.isTownScene)
            {
                hide();
                return;
            }
            //直接进入小镇
            MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID);
        }

        public void OnClickQuit()
        {
            // Skipping a round uses it up just as a purchase does.
            resetChoose(m_chooseCount + 1);
        }

        public void OnClickQuitAll()
        {
            OnClickOK();
        }
    }
}
