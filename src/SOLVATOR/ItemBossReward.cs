/*
 * Shows one entry of a guild boss reward table: a player count and a reward percentage.
 * dynamicCreate creates it, re-parents it at zero position and unit scale and fills it; null data
 * leaves it hidden.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemBossReward")]
    public class ItemBossReward : MonoBehaviour
    {
        //define member
        public Transform cacheTrans;
        public UILabel txtPersonNum;
        public UILabel txtPercentReward;
        public UISprite imgReardType;


        //function
        public static ItemBossReward dynamicCreate(GuildBossTotalReward totalReward, Transform parent)
        {
            ItemBossReward itemBossReward = IBaseUIShareData.cloneUIPrefab("ItemBossReward").GetComponent<ItemBossReward>();
            itemBossReward.setParent(parent, Vector3.zero, Vector3.one);
            itemBossReward.setData(totalReward);
            return itemBossReward;
        }

        protected void Awake()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// No depth or drag handling here; only parent, position and scale change.
        /// </summary>
        public void setParent(Transform trans, Vector3 localPosition, Vector3 localScale)
        {
            cacheTrans.parent = trans;
            cacheTrans.localPosition = localPosition;
            cacheTrans.localScale = localScale;
        }

        public void setData(GuildBossTotalReward totalReward)
        {
            if (totalReward == null)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);

                txtPersonNum.text = totalReward.personNum.ToString();
                // E.g. rewardPercent 15 displays as 15%.
                txtPercentReward.text = totalReward.rewardPercent.ToString() + "%";
                // The reward-type icon is hidden whenever data is set.
                imgReardType.gameObject.SetActive(false);
            }
        }
    }
}
