/*
 * Renders one row of a dungeon sweep result. A row is either a numbered battle showing experience,
 * money and item slots, or a closing row when the result is marked as the end. dynamicCreate
 * clones the prefab, layers and parents it through setParent, then binds data with setData.
 * setData starts a staggered pop-in coroutine for each filled slot.
 */
using UnityEngine;
using System.Collections;

namespace SOLVATOR
{
    /// <summary>
    /// 副本剧情通关物品.
    /// </summary>
    [AddComponentMenu("GUIWidgets/ItemSweepReward")]
    public class ItemSweepReward : MonoBehaviour
    {
        /// <summary>
        /// Result shown by this row; isEnd marks the closing row, which shows no rewards.
        /// </summary>
        public MapDoneReward mapDoneReward;
        /// <summary>
        /// Battle number shown in the title.
        /// </summary>
        public int index;

        // --基础组件
        public Transform cacheTrans;					// Transform

        // --组件
        public UISprite titleFrame;
        public UILabel title;
        public GameObject rewardRoot;
        public UISprite rewardFrame;
        public UISprite expIcon;
        public UILabel exp;
        public UISprite moneyIcon;
        public UILabel money;
        /// <summary>
        /// Fixed set of slots; reward items beyond its length are not displayed.
        /// </summary>
        public ItemSlot[] rewardSlots;

        // -- 动态创建
        public static ItemSweepReward dynamicCreate(MapDoneReward mapDoneReward, int index, int depth, bool isDragable, Transform parent)
        {
            ItemSweepReward itemView = IBaseUIShareData.cloneUIPrefab("ItemSweepReward").GetComponent<ItemSweepReward>();
            itemView.setParent(depth, isDragable, parent, Vector3.zero, Vector3.one);
            itemView.setData(mapDoneReward, index);
            return itemView;
        }

        // -- 生命周期
        void Awake()
        {
            // The row stays hidden until setData receives a non-null result.
            gameObject.SetActive(false);
        }

        // -- 操作
        // 设置为指定的父物体.
        public void setParent(int baseDepth, bool isDragable, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            // 标题
            titleFrame.depth = baseDepth + 1;
            title.depth = baseDepth + 2;
            // 物品数据
            rewardFrame.depth = baseDepth + 1;
            expIcon.depth = baseDepth + 3;
            exp.depth = baseDepth + 4;
            moneyIcon.depth = baseDepth + 3;
            money.depth = baseDepth + 4;
            for (int i = 0, count = rewardSlots.Length; i < count; i++)
            {
                // Each slot is reparented to this row at its existing local position and scale,
                // one depth above the frames.
                rewardSlots[i].setParent(baseDepth + 2, isDragable, cacheTrans, rewardSlots[i].cacheTrans.localPosition, rewardSlots[i].cacheTrans.localScale);
            }

            // 拖动检查
            UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
            // Removing the drag component first and re-adding it only when isDragable is set keeps
            // repeated setParent calls from piling up components.
            if (null != dragScrollView)
            {
                Destroy(dragScrollView);
            }
            // 更改父物体.
            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;
            // 拖动检查
            if (isDragable)
            {
                gameObject.AddComponent<UIDragScrollView>();
            }
        }

        public void setData(MapDoneReward mapDoneReward, int index)
        {
            this.mapDoneReward = mapDoneReward;
            this.index = index;
            if (mapDoneReward == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // The closing row hides the exp, money and slot area and clears every slot.
            if (mapDoneReward.isEnd)
            {

                gameObject.SetActive(true);
                rewardRoot.SetActive(false);

                title.text = "扫荡结束!";

                for (int i = 0, count = rewardSlots.Length; i < count; i++)
                {
                    rewardSlots[i].setData(null);
                }

                // The platform trigger receives this row's object in both the end branch and the
                // battle branch.
                MonoSingleton<PlatformMng>.Instance.gameFinishedTrigger(gameObject);
            }
            else
            {
                gameObject.SetActive(true);
                rewardRoot.SetActive(true);
                MonoSingleton<PlatformMng>.Instance.gameFinishedTrigger(gameObject);
                title.text = string.Format("第{0}战", index);
                exp.text = mapDoneReward.exp.ToString();
                money.text = mapDoneReward.money.ToString();

                // A null item list counts as zero items, so every slot is cleared.
                int itemCount = (mapDoneReward.rewardItems == null ? 0 : mapDoneReward.rewardItems.Count);

                for (int i = 0, count = rewardSlots.Length; i < count; i++)
                {
                    if (i < itemCount)
                    {
                        rewardSlots[i].setData(mapDoneReward.rewardItems[i]);
                        // Animations start 0.3 seconds apart; for example, slot 0 starts at once
                        // and slot 2 after 0.6 seconds.
                        StartCoroutine(runSlotAnimation(rewardSlots[i], i * 0.3f));
                    }
                    else
                    {
                        rewardSlots[i].setData(null);
                    }
                }
            }
        }

        IEnumerator runSlotAnimation(ItemSlot slot, float timeDelay)
        {
            // Zeroing the scale waits for the end of the current frame, and the slot then stays
            // invisible for timeDelay seconds.
            yield return new WaitForEndOfFrame();

            slot.cacheTrans.localScale = Vector3.zero;

            yield return new WaitForSeconds(timeDelay);

            // The slot jumps to double size and tweens back to unit local scale over 0.3 seconds
            // with a bouncing ease, while the pickup sound plays as the tween starts.
            slot.cacheTrans.localScale = new Vector3(2.0f, 2.0f, 2.0f);

            iTween.ScaleTo(slot.gameObject, iTween.Hash("islocal", true,
                                                        "scale", Vector3.one,
                                                        "time", 0.3f,
                                                        "easetype", iTween.EaseType.easeInBounce));
            MonoSingleton<AudioMng>.Instance.playUISE("se_gotItem");
        }
    }
}
