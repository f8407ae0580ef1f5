/*
 * Shows one row of a guild boss damage ranking: rank, player name, damage and the reward that rank
 * earns. dynamicCreate clones the prefab, layers depths and parents it in setParent, then fills it
 * in setData, which hides the row for null data.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemBossDamage")]
    public class ItemBossDamage : MonoBehaviour
    {
        //define member
        public Transform cacheTrans;
        public UISprite bg;
        public UILabel rank;
        public UILabel labelName;
        public UILabel labelDamage;
        public UILabel labelReward;
        public UISprite imgRewardType;


        //function
        public static ItemBossDamage dynamicCreate(GuildBossDamage bossDamage, int depth, bool hasDrag
            , Transform parent)
        {
            ItemBossDamage itemBossDamage = IBaseUIShareData.cloneUIPrefab("ItemBossDamage").GetComponent<ItemBossDamage>();
            itemBossDamage.setParent(depth, hasDrag, parent, Vector3.zero, Vector3.one);
            itemBossDamage.setData(bossDamage);
            return itemBossDamage;
        }

        protected void Awake()
        {
            this.gameObject.SetActive(false);
        }

        public void setParent(int depth, bool hasDrag, Transform trans, Vector3 localPosition, Vector3 localScale)
        {
            // Depths rise from bg at depth+1 to the reward icon at depth+6, so each widget draws
            // over the one set before it.
            bg.depth = depth + 1;
            rank.depth = depth + 2;
            labelDamage.depth = depth + 3;
            labelReward.depth = depth + 4;
            labelName.depth = depth + 5;
            imgRewardType.depth = depth + 6;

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

        public void setData(GuildBossDamage bossDamage)
        {
            if (bossDamage == null)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);

                rank.text = string.Format("第{0}名", bossDamage.rank);
                // The local player's own entry, matched by role name, gets a green tag; every
                // other name is dark grey.
                labelName.text = string.Format("{0}{1}"
                    , (bossDamage.name != LocalMng.Instance.m_roleInfo.name) ? "[404040]" : "[00aa00]"
                    , bossDamage.name);
                labelDamage.text = bossDamage.damage.ToString();

                // The reward amount is looked up by rank through getFitTotalReward and wrapped as
                // a guildBossReward flag, which supplies both the icon and the count shown.
                CommonFlagData commonFlagData = new CommonFlagData(CommonFlag.guildBossReward, LocalMng.Instance.getFitTotalReward(bossDamage.rank));
                imgRewardType.spriteName = commonFlagData.BaseIcon;
                labelReward.text = commonFlagData.Count.ToString();
            }
        }
    }
}
