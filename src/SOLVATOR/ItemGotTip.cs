/*
 * Builds one entry of a list of received items: an item slot, the name and the quantity. For
 * equipment, an equip button replaces the quantity, and an up arrow appears when the piece would
 * raise the local player's power. dynamicCreate clones the prefab, then calls setParent and
 * setData, then stores the object that receives the fixed onClickEquip message.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemGotTip")]
    public class ItemGotTip : MonoBehaviour
    {
        public Item item;

        public Transform cacheTrans;
        public UISprite bg;
        /// <summary>
        /// A nested ItemSlot; setParent re-layers it, and setData fills it with a one-count copy of
        /// the item.
        /// </summary>
        public ItemSlot slotView;
        public UILabel labelName;
        public UILabel labelNum;
        public UIButton btnEquip;
        public UISprite btnEquipImg;
        public UILabel btnEquipTxt;

        /// <summary>
        /// Set only by dynamicCreate; a row built any other way sends no equip message.
        /// </summary>
        protected GameObject callbackObj;

        public static ItemGotTip dynamicCreate(Item item, int depthBase, bool drag, Transform parent, GameObject callbackObj)
        {
            var obj = IBaseUIShareData.cloneUIPrefab("ItemGotTip").GetComponent<ItemGotTip>();
            obj.setParent(depthBase, drag, parent, Vector3.zero, Vector3.one);
            obj.setData(item);
            obj.callbackObj = callbackObj;
            return obj;
        }

        void Awake()
        {
            // Starts hidden; setData shows it only for a non-null item.
            gameObject.SetActive(false);
        }

        public void setParent(int depthBase, bool drag, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            bg.depth = depthBase + 1;
            // The slot keeps the local position and scale it already has, but is re-parented under
            // this row and given depth base + 3, so it draws above the background.
            slotView.setParent(depthBase + 3, drag, cacheTrans, slotView.cacheTrans.localPosition, slotView.cacheTrans.localScale);
            labelName.depth = depthBase + 3;
            labelNum.depth = depthBase + 3;
            btnEquipImg.depth = depthBase + 3;
            btnEquipTxt.depth = depthBase + 4;

            {
                UIDragScrollView scroll = gameObject.GetComponent<UIDragScrollView>();
                // Clearing any old drag component first keeps repeated setParent calls from
                // leaving two on the object.
                if (scroll != null) GameObject.Destroy(scroll);
            }

            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;

            if (drag) gameObject.AddComponent<UIDragScrollView>();
        }

        public void setData(Item item)
        {
            this.item = item;
            if (item == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            // The slot gets a copy whose count is 1, so it shows a single item while labelNum
            // shows the real count. The original item is not changed.
            Item item2 = item.clone();
            item2.curCount = 1;
            slotView.setData(item2);

            labelName.text = item.name;
            labelNum.text = string.Format("x{0}", item.curCount);

            // The type is read from the slot's own table row after setData, not from the passed
            // item.
            if (slotView.itemBase.type == ItemType.Equip)
            {
                // 对比战力
                if (LocalMng.Instance.m_roleInfo.compareEquipPower(slotView.item) > 0)
                {
                    slotView.flag1.gameObject.SetActive(true);
                    slotView.flag1.spriteName = "up";
                    slotView.flag1.MakePixelPerfect();
                }

                labelNum.gameObject.SetActive(false);
                btnEquip.gameObject.SetActive(true);
                // The button appears for every equipment item but is enabled only when the player
                // is allowed to use it.
                btnEquip.isEnabled = LocalMng.Instance.m_roleInfo.isCanUse(item);
            }
            else
            {
                labelNum.gameObject.SetActive(true);
                btnEquip.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The message name is fixed to onClickEquip, so the receiver needs a method of that name
        /// that takes an ItemGotTip.
        /// </summary>
        public void onClickEquip()
        {
            if (callbackObj != null)
            {
                callbackObj.SendMessage("onClickEquip", this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
