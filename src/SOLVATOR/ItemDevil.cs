/*
 * Draws one devil card in a list, either for an owned devil described by DevilInfo or for a table
 * entry the player does not have yet. dynamicCreate clones the prefab, stacks depths and parents
 * it in setParent, fills it in setData and stores the click callback. The owned record is also
 * handed to the drag-drop component as user data, and a click forwards this card to the callback
 * object.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemDevil")]
    public class ItemDevil : MonoBehaviour
    {
        //define member
        public DevilInfo devilInfo;
        /// <summary>
        /// Table row; setData hides the card when it is null. devilInfo may be null for an unowned
        /// devil.
        /// </summary>
        public DevilInfoTab devilBase;

        public Transform cacheTrans;
        public UISprite bg;
        public UISprite iconBg;
        public UISprite icon;
        public UISprite quality;
        public UILabel title;
        public UISprite flag;
        public UISprite flag2;
        public UISprite[] stars;
        /// <summary>
        /// Receives devilInfo as userData in setData, which is null for unowned entries.
        /// </summary>
        public ItemDragDrop dragDrop;

        public GameObject callBackObj;
        public string callBackFun;


        //function
        public static ItemDevil dynamicCreate(DevilInfo devilInfo, DevilInfoTab devilInfoTab, int depth, bool hasDrag
            , Transform parent, GameObject callBackObj, string callBackFun)
        {
            ItemDevil itemDevil = IBaseUIShareData.cloneUIPrefab("ItemDevil").GetComponent<ItemDevil>();
            itemDevil.setParent(depth, hasDrag, parent, Vector3.zero, Vector3.one);
            itemDevil.setData(devilInfo, devilInfoTab);
            itemDevil.callBackObj = callBackObj;
            itemDevil.callBackFun = callBackFun;
            return itemDevil;
        }

        protected void Awake()
        {
            this.gameObject.SetActive(false);
        }

        public void setParent(int depth, bool hasDrag, Transform trans, Vector3 localPosition, Vector3 localScale)
        {
            // E.g. depth 10 puts bg at 11, the icon background at 12, icon and title at 13, the
            // quality frame at 14, and both flags and every star at 15.
            bg.depth = depth + 1;
            iconBg.depth = depth + 2;
            icon.depth = depth + 3;
            quality.depth = depth + 4;
            title.depth = depth + 3;
            flag.depth = depth + 5;
            flag2.depth = depth + 5;
            foreach (UISprite star in stars)
            {
                star.depth = depth + 5;
            }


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

        public void setData(DevilInfo devilInfo, DevilInfoTab devilInfoTab)
        {
            this.devilInfo = devilInfo;
            this.devilBase = devilInfoTab;
            // Assigned before the null check, so even a card that ends up hidden gets its drag
            // payload updated.
            this.dragDrop.userData = devilInfo;

            if (this.devilBase == null)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);

                // The stage picks the quality frame and, for owned devils, the title color;
                // unowned entries use the table's startStage.
                int curStage = (devilInfo == null) ? (devilInfoTab.startStage) : (devilInfo.stage);

                icon.spriteName = devilInfoTab.image;
                quality.spriteName = Quality.iconDevil(curStage);
                // Unowned: grey title without shadow, the empty flag sprite, and the second flag
                // shown once summonProcess reaches 1.
                if (devilInfo == null)
                {
                    title.effectStyle = UILabel.Effect.None;
                    title.text = "[666666]" + devilInfoTab.name;
                    flag.spriteName = "empty";
                    flag2.gameObject.SetActive((devilInfoTab.summonProcess >= 1.0f));
                    for(int i = 0, imax = stars.Length; i < imax; ++i)
                    {
                        // Shows the first startStar stars; e.g. startStar 3 with 5 sprites shows
                        // stars 0 to 2 and hides 3 and 4.
                        stars[i].gameObject.SetActive(devilInfoTab.startStar > i);
                    }
                }
                else
                {
                    title.effectStyle = UILabel.Effect.Shadow;
                    // Owned titles carry the stage color tag and the level, e.g. the name followed
                    // by " Lv.12".
                    title.text = Quality.colorDevil(curStage) + devilInfoTab.name + " Lv." + devilInfo.level;
                    // A fightOrder above zero picks one flag sprite; zero or below picks the
                    // other.
                    if (devilInfo.fightOrder > 0)
                    {
                        flag.spriteName = "ysz";
                    }
                    else
                    {
                        flag.spriteName = "yzh";
                    }
                    // The second flag appears when any of the star, stage or level progress values
                    // reaches 1.
                    flag2.gameObject.SetActive(devilInfo.starUpProcess >= 1.0f || devilInfo.stageUpProcess >= 1.0f || devilInfo.levelUpProcess >= 1.0f);

                    //set star
                    for(int i = 0, imax = stars.Length; i < imax; ++i)
                    {
                        stars[i].gameObject.SetActive(devilInfo.star > i);
                    }
                }
            }
        }


        #region button
        /// <summary>
        /// NGUI calls OnClick on this object when the card is clicked; the card itself is passed to
        /// callBackFun.
        /// </summary>
        void OnClick()
        {
            if (callBackObj != null)
            {
                callBackObj.SendMessage(callBackFun, this, SendMessageOptions.DontRequireReceiver);
            }
        }
        #endregion
    }
}
