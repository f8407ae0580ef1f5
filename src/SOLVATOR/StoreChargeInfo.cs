/*
 * Describes one store purchase order and derives display and payment strings from it. Its four
 * protobuf members are the store ID, two order strings and a result string. The name, desc, param
 * and singleRmbFen getters look up the StoreInfoTab row for storeID on every call. For name and
 * desc, the linked ItemInfoTab text comes first, then the row's simple text, then a fixed
 * placeholder. The two cp strings combine storeID, the order ID and the account in NetMng's
 * current login info, so they need that login info to be set.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

#region 域访问

namespace SOLVATOR
{
    [ProtoContract()]
    public class StoreChargeInfo
    {
        #region 属性

        [ProtoMember(1)]
        public int storeID { get; set; }

        [ProtoMember(2)]
        public string cpOrderID { get; set; }

        [ProtoMember(3)]
        public string payPrivate { get; set; }

        [ProtoMember(4)]
        public string payResult { get; set; }

        #endregion


        public string name
        {
            get
            {
                StoreInfoTab storeInfo = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeID);
                if(storeInfo != null)
                {
                    ItemInfoTab itemInfo = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(storeInfo.itemID);
                    // An item name that is null or empty falls through to the store row's
                    // simpleName, and the placeholder below is returned only when both are empty
                    // or the row is missing.
                    if(itemInfo != null && !string.IsNullOrEmpty(itemInfo.name))
                    {
                        return itemInfo.name;
                    }
                    if (!string.IsNullOrEmpty(storeInfo.simpleName))
                    {
                        return storeInfo.simpleName;
                    }
                }
                return "未知商品名称";
            }
        }

        public string desc
        {
            get
            {
                StoreInfoTab storeInfo = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeID);
                if(storeInfo != null)
                {
                    ItemInfoTab itemInfo = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(storeInfo.itemID);
                    if (itemInfo != null && !string.IsNullOrEmpty(itemInfo.desc))
                    {
                        return itemInfo.desc;
                    }
                    if (!string.IsNullOrEmpty(storeInfo.simpleDesc))
                    {
                        return storeInfo.simpleDesc;
                    }
                }
                return "未知商品描述";
            }
        }

        public string param
        {
            get
            {
                StoreInfoTab storeInfo = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeID);
                if (storeInfo != null)
                {
                    return storeInfo.param;
                }
                return string.Empty;
            }
        }

        public int singleRmbFen
        {
            get
            {
                StoreInfoTab storeInfo = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeID);
                if (storeInfo != null)
                {
                    // Returns the Count of the row's singlePrice, and 0 when storeID has no
                    // StoreInfoTab row.
                    return storeInfo.singlePrice.Count;
                }
                return 0;
            }
        }

        public string cpJsonStr
        {
            get
            {
                // Writes the keys storeID, orderID and account into a dictionary and serializes it
                // with MiniJSON, e.g. {"storeID":7,"orderID":"A1","account":"u"}.
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("storeID", storeID);
                dict.Add("orderID", cpOrderID);
                dict.Add("account", MonoSingleton<NetMng>.Instance.m_curLoginInfo.account);
                return MiniJSON.Json.Serialize(dict);
            }
        }

        public string cpLinkStr
        {
            get
            {
                // Joins the same three values as cpJsonStr with '=', e.g. storeID 7, order A1 and
                // account u give 7=A1=u.
                return storeID + "=" + cpOrderID + "=" + MonoSingleton<NetMng>.Instance.m_curLoginInfo.account;
            }
        }
    }
}
#endregion
