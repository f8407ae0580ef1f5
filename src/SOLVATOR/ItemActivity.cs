/*
 * Renders one activity or gift-mission row and lets the player act on it. dynamicCreate clones the
 * prefab, setParent stacks the widgets' draw depths on a base depth and attaches the row to a
 * parent, and setData stores the server mission plus its table row, fills the reward slots and
 * picks one of three label layouts by mission type. Button and flag state come from IsFinish
 * checked first and IsComplete second. Online gifts instead use resetByOnlineGift, called from
 * setData and again from Update while LocalMng's m_ifMissionUpdate is set. OnClickOK buys, opens
 * the VIP screen or requests the reward, then notifies the callback object.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemActivity")]
    public class ItemActivity : MonoBehaviour
    {
        //define member
        public Mission mission;
        /// <summary>
        /// Table row for the mission; its type selects the layout and the branch in every state
        /// check, and for eVipGift its needComplete is used as a store table id. The mission field
        /// above is the player's progress record and may be null, in which case every non-VIP state
        /// check reports false.
        /// </summary>
        public MissionInfoTab missionBase;

        /// <summary>
        /// Root transform that setParent re-parents and positions; it is also the parent handed to
        /// each reward slot.
        /// </summary>
        public Transform cacheTrans;

        public UISprite bg;
        public UILabel labelModel1;
        public UILabel labelModel2;
        public UILabel labelModel2_2;
        public UILabel labelModel3;
        public UILabel labelModel3_2;
        public UISprite imgModel3;
        /// <summary>
        /// Fixed set of slots; setData fills as many as the mission has rewards and clears the
        /// rest.
        /// </summary>
        public ItemSlot[] rewardSlots;
        public UIButton btnOK;    //if is vip, goto store; if if active is complete, goto reward; 
        public UISprite imgOK;
        public UILabel labelOK;
        public UISprite flag;

        /// <summary>
        /// Receiver of callBackFun, which OnClickOK sends with this row as the argument after every
        /// click; a null object skips the callback.
        /// </summary>
        public GameObject callBackObj;
        public string callBackFun;

        //define property
        public bool IsComplete
        {
            // True when the reward can be taken now. For eVipGift it compares the role's vip level
            // with the needVip of the store row whose id is needComplete, and a missing row or a
            // null vip gives false. For other types it needs a mission record whose complete count
            // reaches needComplete and a table row with IsOpenByClient set; e.g. needComplete 5
            // with complete 5 gives true, complete 4 gives false.
            get
            {
                if (missionBase == null)
                {
                    return false;
                }
                else if(missionBase.type == MissionType.eVipGift)
                {
                    StoreInfoTab storeBase = ResTableMng.Instance.getInfo<StoreInfoTab>(missionBase.needComplete);
                    if (storeBase != null)
                    {
                        uint? maxVip = LocalMng.Instance.m_roleInfo.vip;
                        if (maxVip != null && maxVip.Value >= storeBase.needVip)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    if (mission == null)
                    {
                        return false;
                    }
                    else
                    {
                        if (mission.complete < missionBase.needComplete)
                        {
                            return false;
                        }
                        else if (!missionBase.IsOpenByClient)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the reward is already used up: for eVipGift, when the local store item with id
        /// needComplete exists and its remainCount is 0; for other types, the mission's own
        /// isFinish flag. A missing table row or mission record gives false.
        /// </summary>
        public bool IsFinish
        {
            get
            {
                if (missionBase == null)
                {
                    return false;
                }
                else if (missionBase.type == MissionType.eVipGift)
                {
                    StoreItem storeItem = LocalMng.Instance.getStoreItem(missionBase.needComplete);
                    if (storeItem != null && storeItem.remainCount == 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    if (mission == null)
                    {
                        return false;
                    }
                    else
                    {
                        return mission.isFinish;
                    }
                }

            }
        }


        /// <summary>
        /// setParent runs before setData, so depths and parent are already in place when setData
        /// activates the row.
        /// </summary>
        public static ItemActivity dynamicCreate(Mission mission, MissionInfoTab missionInfo, int depth, bool hasDrag
            , Transform parent, GameObject callBackObj, string callBackFun)
        {
            ItemActivity itemActivity = IBaseUIShareData.cloneUIPrefab("ItemActivity").GetComponent<ItemActivity>();
            itemActivity.setParent(depth, hasDrag, parent, Vector3.zero, Vector3.one);
            itemActivity.setData(mission, missionInfo);
            itemActivity.callBackObj = callBackObj;
            itemActivity.callBackFun = callBackFun;
            return itemActivity;
        }

        /// <summary>
        /// Keeps a fresh clone hidden until setData receives a non-null table row.
        /// </summary>
        protected void Awake()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Draws the widgets above the given base depth; e.g. depth 10 puts bg at 11, the main
        /// labels and button sprite at 12, the sub-labels and button text at 13, and the model-3
        /// icon and flag at 14.
        /// </summary>
        public void setParent(int depth, bool hasDrag, Transform trans, Vector3 localPosition, Vector3 localScale)
        {
            bg.depth = depth + 1;
            labelModel1.depth = depth + 2;
            labelModel2.depth = depth + 2;
            labelModel2_2.depth = depth + 3;
            labelModel3.depth = depth + 2;
            labelModel3_2.depth = depth + 3;
            imgModel3.depth = depth + 4;
            imgOK.depth = depth + 2;
            labelOK.depth = depth + 3;
            flag.depth = depth + 4;
            foreach (ItemSlot itemSlot in rewardSlots)
            {
                // Each slot keeps its own prefab position and scale but is parented under this row
                // at one above the base depth, with the same drag setting.
                itemSlot.setParent(depth + 1, hasDrag, this.cacheTrans, itemSlot.cacheTrans.localPosition, itemSlot.cacheTrans.localScale);
            }

            //drag scroll view
            if (true)
            {
                // Removing any existing UIDragScrollView and adding one back only when hasDrag
                // lets setParent run again without stacking drag components.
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

        /// <summary>
        /// Stores both records, then hides the row when missionBase is null. mission alone may be
        /// null; the non-VIP state checks then report neither complete nor finished.
        /// </summary>
        public void setData(Mission mission, MissionInfoTab missionBase)
        {
            this.mission = mission;
            this.missionBase = missionBase;

            if (this.missionBase == null)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);

                //reward
                int itemCount = ((missionBase.rewards == null) ? 0 : missionBase.rewards.Length);
                // A null rewards array counts as zero. With 2 rewards and 4 slots, slots 0 and 1
                // get rewards and slots 2 and 3 are cleared; rewards beyond the slot count are not
                // shown.
                for (int i = 0, imax = rewardSlots.Length; i < imax; ++i)
                {
                    if (i < itemCount)
                    {
                        rewardSlots[i].setDataEx(missionBase.rewards[i], null, null);
                    }
                    else
                    {
                        rewardSlots[i].setData(null, null, null, null, null);
                    }
                }

                // Each type chooses one of three layouts: model1 shows only the name, model2 the
                // name with a second line, model3 the name with the required amount and an icon. A
                // type matched by no branch gets only its reward slots filled and leaves labels,
                // button and flag as they were.
                if (missionBase.type == MissionType.eStartDayGift)
                {
                    labelModel1.gameObject.SetActive(false);
                    labelModel2.gameObject.SetActive(true);
                    labelModel3.gameObject.SetActive(false);

                    //set model2
                    labelModel2.text = missionBase.name;
                    // [333333] is an NGUI color tag that tints the description dark grey.
                    labelModel2_2.text = "[333333]" + missionBase.desc;

                    //set flag
                    if (IsFinish)
                    {
                        // IsFinish is tested first, so a claimed mission shows the flag sprite
                        // with the button hidden even though IsComplete is also true.
                        btnOK.gameObject.SetActive(false);
                        flag.gameObject.SetActive(true);
                        flag.spriteName = "ylq";
                    }
                    else if (IsComplete)
                    {
                        // Claimable: the caption gets a green color tag and the button is enabled.
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[00ff00]领  取";
                        btnOK.isEnabled = true;
                    }
                    else
                    {
                        // Not reached yet: the same caption in white with the button disabled, so
                        // it is visible but cannot be pressed.
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[ffffff]领  取";
                        btnOK.isEnabled = false;
                    }
                }
                else if (missionBase.type == MissionType.eLevelGift)
                {
                    labelModel1.gameObject.SetActive(true);
                    labelModel2.gameObject.SetActive(false);
                    labelModel3.gameObject.SetActive(false);

                    //set model1
                    labelModel1.text = missionBase.name;

                    //set flag
                    if (IsFinish)
                    {
                        btnOK.gameObject.SetActive(false);
                        flag.gameObject.SetActive(true);
                        flag.spriteName = "ylq";
                    }
                    else if (IsComplete)
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[00ff00]领  取";
                        btnOK.isEnabled = true;
                    }
                    else
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[ffffff]领  取";
                        btnOK.isEnabled = false;
                    }
                }
                else if (missionBase.type == MissionType.eOnlineGift)
                {
                    labelModel1.gameObject.SetActive(false);
                    labelModel2.gameObject.SetActive(true);
                    labelModel3.gameObject.SetActive(false);

                    //set model2
                    labelModel2.text = missionBase.name;

                    // Online gifts skip the shared flag logic; their button, flag and countdown
                    // line come from resetByOnlineGift, which Update calls again later.
                    resetByOnlineGift();
                }
                else if (missionBase.type == MissionType.eVipGift)
                {
                    // Unlike the other types, both unfinished states keep the button enabled,
                    // because OnClickOK either buys or opens the VIP screen.
                    labelModel1.gameObject.SetActive(true);
                    labelModel2.gameObject.SetActive(false);
                    labelModel3.gameObject.SetActive(false);

                    //set model1
                    labelModel1.text = missionBase.name;

                    //set flag
                    if (IsFinish)
                    {
                        btnOK.gameObject.SetActive(false);
                        flag.gameObject.SetActive(true);
                        // A separate flag sprite marks a store item that has no purchases left.
                        flag.spriteName = "ygm";
                    }
                    else if (IsComplete)
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        // Caption for the buy path, matching OnClickOK's quickStoreBuy call when
                        // IsComplete is true.
                        labelOK.text = "[ffffff]前往购买";
                        btnOK.isEnabled = true;
                    }
                    else
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        // Caption for the VIP path; OnClickOK opens UITownVIP while the level is
                        // too low.
                        labelOK.text = "[ffffff]提升VIP";
                        btnOK.isEnabled = true;
                    }
                }
                else if (missionBase.type == MissionType.eSingleChargeGift)
                {
                    labelModel1.gameObject.SetActive(false);
                    labelModel2.gameObject.SetActive(false);
                    labelModel3.gameObject.SetActive(true);

                    //set model3
                    labelModel3.text = missionBase.name;
                    // For charge-type rows needComplete is printed as the required amount next to
                    // the icon.
                    labelModel3_2.text = "[333333]" + missionBase.needComplete.ToString();
                    imgModel3.spriteName = "rmb";


                    //set flag
                    if (IsFinish)
                    {
                        btnOK.gameObject.SetActive(false);
                        flag.gameObject.SetActive(true);
                        flag.spriteName = "ylq";
                    }
                    else if (IsComplete)
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[00ff00]领  取";
                        btnOK.isEnabled = true;
                    }
                    else
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[ffffff]领  取";
                        btnOK.isEnabled = false;
                    }
                }
                else if (missionBase.type == MissionType.eGrowFundGift)
                {
                    labelModel1.gameObject.SetActive(true);
                    labelModel2.gameObject.SetActive(false);
                    labelModel3.gameObject.SetActive(false);

                    //set model1
                    labelModel1.text = missionBase.name;

                    //set flag
                    if (IsFinish)
                    {
                        btnOK.gameObject.SetActive(false);
                        flag.gameObject.SetActive(true);
                        flag.spriteName = "ylq";
                    }
                    else if (IsComplete)
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[00ff00]领  取";
                        btnOK.isEnabled = true;
                    }
                    else
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[ffffff]领  取";
                        btnOK.isEnabled = false;
                    }
                }
                else if (missionBase.type == MissionType.eTotalChargeGift)
                {
                    labelModel1.gameObject.SetActive(false);
                    labelModel2.gameObject.SetActive(false);
                    labelModel3.gameObject.SetActive(true);

                    //set model3
                    labelModel3.text = missionBase.name;
                    labelModel3_2.text = "[333333]" + missionBase.needComplete.ToString();
                    imgModel3.spriteName = "rmb";

                    //set flag
                    if (IsFinish)
                    {
                        btnOK.gameObject.SetActive(false);
                        flag.gameObject.SetActive(true);
                        flag.spriteName = "ylq";
                    }
                    else if (IsComplete)
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[00ff00]领  取";
                        btnOK.isEnabled = true;
                    }
                    else
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[ffffff]领  取";
                        btnOK.isEnabled = false;
                    }
                }
                else if (missionBase.type == MissionType.eTotalCostGift)
                {
                    labelModel1.gameObject.SetActive(false);
                    labelModel2.gameObject.SetActive(false);
                    labelModel3.gameObject.SetActive(true);

                    //set model3
                    labelModel3.text = missionBase.name;
                    labelModel3_2.text = "[333333]" + missionBase.needComplete.ToString();
                    // Same layout as the charge rows, with a different icon next to the amount.
                    imgModel3.spriteName = "xingzuan";

                    //set flag
                    if (IsFinish)
                    {
                        btnOK.gameObject.SetActive(false);
                        flag.gameObject.SetActive(true);
                        flag.spriteName = "ylq";
                    }
                    else if (IsComplete)
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[00ff00]领  取";
                        btnOK.isEnabled = true;
                    }
                    else
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[ffffff]领  取";
                        btnOK.isEnabled = false;
                    }
                }
                else if (missionBase.type == MissionType.eTotalDevilLotteryGift)
                {
                    labelModel1.gameObject.SetActive(true);
                    labelModel2.gameObject.SetActive(false);
                    labelModel3.gameObject.SetActive(false);

                    //set model1
                    labelModel1.text = missionBase.name;

                    //set flag
                    if (IsFinish)
                    {
                        btnOK.gameObject.SetActive(false);
                        flag.gameObject.SetActive(true);
                        flag.spriteName = "ylq";
                    }
                    else if (IsComplete)
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[00ff00]领  取";
                        btnOK.isEnabled = true;
                    }
                    else
                    {
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[ffffff]领  取";
                        btnOK.isEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the online gift's button, flag and countdown text. Only the row whose id equals the
        /// first entry from getMissionOnlineGiftRemainComplete can show a timer or become
        /// claimable; every other unfinished online row shows a disabled button.
        /// </summary>
        private void resetByOnlineGift()
        {
            if (this.IsFinish)
            {
                // A finished gift clears any leftover countdown text before showing the flag.
                labelModel2_2.text = string.Empty;

                btnOK.gameObject.SetActive(false);
                flag.gameObject.SetActive(true);
                flag.spriteName = "ylq";
            }
            else
            {
                int[] remainInfo = LocalMng.Instance.getMissionOnlineGiftRemainComplete();
                if (remainInfo[0] == missionBase.id)
                {
                    // Seconds left for this mission; zero or below means the wait is over and the
                    // button becomes claimable.
                    int remain = LocalMng.Instance.getMissionRemainComplete(missionBase.id);
                    if (remain > 0)
                    {
                        // Splits seconds into hours, minutes and seconds; e.g. 3725 gives 1, 2 and
                        // 5, shown as 01:02:05 in green. {0:00} pads to two digits, so 100 hours
                        // or more print with more digits.
                        int hour = remain / 3600;
                        int minute = (remain % 3600) / 60;
                        int second = remain % 60;

                        labelModel2_2.text = string.Format("[00aa00]{0:00}:{1:00}:{2:00}", hour, minute, second);

                        // While counting down, the button stays visible but disabled.
                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[ffffff]领  取";
                        btnOK.isEnabled = false;
                    }
                    else
                    {
                        labelModel2_2.text = string.Empty;

                        btnOK.gameObject.SetActive(true);
                        flag.gameObject.SetActive(false);
                        labelOK.text = "[00ff00]领  取";
                        btnOK.isEnabled = true;
                    }
                }
                else
                {
                    // Online gifts other than the one named by remainInfo[0] cannot be claimed yet
                    // and show no timer.
                    labelModel2_2.text = string.Empty;

                    btnOK.gameObject.SetActive(true);
                    flag.gameObject.SetActive(false);
                    labelOK.text = "[ffffff]领  取";
                    btnOK.isEnabled = false;
                }
            }
        }

        /// <summary>
        /// Refreshes the countdown every frame, but only for online-gift rows and only while
        /// LocalMng.m_ifMissionUpdate is true.
        /// </summary>
        void Update()
        {
            if (missionBase.type == MissionType.eOnlineGift && LocalMng.Instance.m_ifMissionUpdate)
            {
                resetByOnlineGift();
            }
        }

        #region button
        /// <summary>
        /// Handler for btnOK. For eVipGift, a reached VIP level buys the store item with id
        /// needComplete and otherwise the VIP screen opens. Other types send GetMissionReward only
        /// when IsComplete holds, carrying a new Mission with just baseID set to the table id.
        /// </summary>
        public void OnClickOK()
        {
            if (missionBase.type == MissionType.eVipGift)
            {
                if (IsComplete)
                {
                    LocalMng.Instance.quickStoreBuy(missionBase.needComplete);
                }
                else
                {
                    IBaseUI<UITownVIP>.simpleShow();
                }
            }
            else
            {
                if (IsComplete)
                {
                    Mission sendMission = new Mission();
                    sendMission.baseID = missionBase.id;

                    NetMng.Instance.SendProto(CmdEnum.GetMissionReward, sendMission);
                }
            }

            // The callback is sent on every click whichever branch ran; DontRequireReceiver means
            // a receiver lacking callBackFun raises no error.
            if (callBackObj != null)
            {
                callBackObj.SendMessage(callBackFun, this, SendMessageOptions.DontRequireReceiver);
            }
        }
        #endregion
    }
}
