/*
 * Holds one store table row and derives values from it for the client. These are the buy limit
 * after the VIP bonus, a one-count preview item, and lookups in a semicolon-separated key=value
 * parameter string.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class StoreInfoTab
    {
        public int id;
        public int itemID;

        public StoreType storeType;
        public int buyCount;
        public CommonFlagData singlePrice;
        public int needVip;
        public ItemQuality equipQuality;

        public string simpleName;
        public string simpleDesc;
        public string rebateDesc;

        public string param;

        public int buyCountWithVIP
        {
            get
            {
                // Only Normal store entries get a VIP bonus; every other store type returns the
                // table count unchanged.
                if (storeType != StoreType.Normal)
                    return buyCount;
                else
                {
                    // A non-positive count yields 0 with no bonus. Otherwise the current base
                    // VIP's bonus is added, so 5 plus a bonus of 3 gives 8.
                    if (buyCount > 0)
                    {
                        //公会商店:钻石商店;奇遇商店;VIP商店:基础购买次数
                        VipInfoTab vipTab = MonoSingleton<LocalMng>.Instance.getCurBaseVip();
                        return buyCount + vipTab.storeNormalBuyCount;
                    }
                    else
                        return 0;
                }
            }
        }

        public Item TempItem
        {
            get
            {
                // Builds a new Item on each read, with a count of 1 and the row's item ID.
                Item curItem = new Item();
                curItem.curCount = 1;
                curItem.baseID = this.itemID;
                ItemInfoTab baseTab = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(curItem.baseID);
                // Only equipment takes its generated quality from the row. Other item types keep
                // the Item's default quality.
                if (baseTab.type == ItemType.Equip)
                {
                    curItem.genQuality = (uint)equipQuality;
                }
                return curItem;
            }
        }

        public string GetParamByKey(string key)
        {
            // For example, the param "a=1;b=2" with key "b" returns "2". The first match wins, the
            // key match is case-sensitive, and entries without exactly one '=' are skipped.
            string[] keyValueList = param.Split(';');
            foreach (string keyValue in keyValueList)
            {
                string[] values = keyValue.Split('=');
                if (values.Length == 2 && values[0] == key)
                {
                    return values[1];
                }
            }

            // When the key is not found, a warning is logged and an empty string is returned
            // instead of null.
            UnityEngine.Debug.LogWarning("store id=" + id + " param=" + param + " dont has key: " + key);
            return string.Empty;
        }
    }
}
