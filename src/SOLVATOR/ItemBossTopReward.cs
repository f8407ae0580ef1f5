/*
 * Shows one row of the guild boss top-rank rewards: rank, base reward and total reward with their
 * icons. dynamicCreate clones the prefab, sets depths and parent, then fills it; null data leaves
 * the row hidden.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemBossReward")]
    public class ItemBossTopReward : MonoBehaviour
    {
        //define member
        public Transform cacheTrans;
        public UISprite bg;
        public UILabel txtRank;
        public UILabel txtBaseReward;
        public UISprite imgPercentRewardType;
        public UILabel txtTotalReward;
        public UISprite imgGongxian;


        //function
        public static ItemBossTopReward dynamicCreate(GuildBossTopReward topReward, int depth, bool hasDrag
            , Transform parent)
        {
            ItemBossTopReward itemBossTopReward = IBaseUIShareData.cloneUIPrefab("ItemBossTopReward").GetComponent<ItemBossTopReward>();
            itemBossTopReward.setParent(depth, hasDrag, parent, Vector3.zero, Vector3.one);
            itemBossTopReward.setData(topReward);
            return itemBossTopReward;
        }

        protected void Awake()
        {
            this.gameObject.SetActive(false);
        }

        public void setParent(int depth, bool hasDrag, Transform trans, Vector3 localPosition, Vector3 localScale)
        {
            // bg sits exactly at depth and every other widget at depth+1, so the text and icons
            // share one depth above the background.
            bg.depth = depth;
            txtRank.depth = depth + 1;
            txtBaseReward.depth = depth + 1;
            imgPercentRewardType.depth = depth + 1;
            txtTotalReward.depth = depth + 1;
            imgGongxian.depth = depth + 1;

            //drag scroll view
            if (true)
            {
                // Any existing UIDragScrollView is removed and one is re-added only when hasDrag,
                // so repeated calls do not stack it.
                UIDragScrollView moveablePanel = this.gameObject.GetComponent<UIDragScrollView>();
                if (moveablePanel != null)
                {
                    Object.Destroy(moveablePanel);
                }

                cacheTrans.parent = trans;
                cacheTrans.localPosition = localPosition;
                cacheTrans.localScale = localScale;

                if (hasDrag)
                {
                    this.gameObject.AddComponent<UIDragScrollView>();
                }
            }
        }

        public void setData(GuildBossTopReward topReward)
        {
            if (topReward == null)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);

                txtRank.text = string.Format("第{0}名", topReward.rank);
                txtBaseReward.text = topReward.baseReward.ToString();
                imgPercentRewardType.spriteName = topReward.baseRewardFlagData.BaseIcon;
                // The total comes from LocalMng by rank, not from topReward, so it follows
                // whatever getFitTotalReward returns for that rank.
                txtTotalReward.text = LocalMng.Instance.getFitTotalReward(topReward.rank).ToString();
                // Both icons use the base reward's icon from baseRewardFlagData.
                imgGongxian.spriteName = topReward.baseRewardFlagData.BaseIcon;
            }
        }
    }
}
