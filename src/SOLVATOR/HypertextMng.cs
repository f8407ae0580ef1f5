/*
 * Builds and handles chat hyperlinks whose payload is a type number, then '@', then one or more
 * data fields. genHypertext wraps the payload and the display text in [url=…][u]…[/u][/url]
 * markup. processHypertext takes a clicked Hypertext's payload, splits it on '@', reads the first
 * field as an HT value and dispatches to the matching UI or action. For example, type value 5 with
 * data "abc" and display "Sword" produces "[url=5@abc][u]Sword[/u][/url]", which splits back into
 * "5" and "abc".
 */
namespace SOLVATOR
{
    using System.Text;
    using UnityEngine;

    ///<summary>
    ///所有超链接文字的处理，使用方式参见Hypertext.cs
    ///</summary>
    [AddComponentMenu("MonoSingletons/HypertextMng")]
    public class HypertextMng : MonoSingleton<HypertextMng> {
        public void processHypertext(Hypertext tag)
        {
            // Splitting on '@' means data fields cannot contain '@'; Base64 item data never does.
            string[] datas = tag.m_curHyperText.Split('@');
            // A payload needs at least a type and one data field.
            if (datas.Length < 2)
            {
                d.DebugLog.Log(d.A.b, "Invalid hypertext: " + tag.m_curHyperText);
                return;
            }
            // Integers that match no handled HT case fall through to the default branch and are
            // logged.
            HT link = (HT)ConfigUtility.ParseInt(datas[0]);
            switch (link)
            {
                case HT.CHAT_LINK_USER_INFO:
                    {
                        //  处理用户信息超链接
                        ConfigUtility.showUserInfo(datas[1]);
                        break;
                    }
                // Recognised, but produces no action.
                case HT.CHAT_LINK_ITEM_INFO:
                    {
                        break;
                    }
                case HT.CHAT_LINK_ITEM_INFO_2:
                    {
                        //  道具弹出，需要分享地图ID
                        Item item = Item.fromBase64String(datas[1]);
                        // The third field carries the map ID that the item is checked against.
                        int mapID = ConfigUtility.ParseInt(datas[2]);
                        item.checkSourceMapID(mapID);
                        break;
                    }
                case HT.CHAT_LINK_ITEM_INFO_NO_MAP:
                    {
                        //  道具弹出，没有地图信息
                        Item item = Item.fromBase64String(datas[1]);
                        IBaseUI<UIShow>.simpleShow(item);
                        break;
                    }
                case HT.CHAT_LINK_ITEM:
                    {
                        int mapID = ConfigUtility.ParseInt(datas[1]);
                        // Only positive IDs are looked up; an entry that is missing or has type
                        // None shows nothing.
                        if (mapID > 0)
                        {
                            //  通过id得到ItemInfoTab信息
                            ItemInfoTab iit = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(mapID);
                            if (iit == null || iit.type == ItemType.None)
                                break;

                            //  根据iit直接弹出ui
                            IBaseUI<UIShow>.simpleShow(null, iit);
                        }
                    }
                    break;
                case HT.CHAT_LINK_USER_INFO_FULL:
                    {
                        // The second field is parsed as an unsigned user ID, and the third is
                        // passed on as text.
                        UIPlayerMenu.showMenu_1((uint)ConfigUtility.ParseInt(datas[1]), datas[2]);
                    }
                    break;
                case HT.CHAT_LINK_SCRIPT:
                    {
                        MonoSingleton<CSLightMng>.Instance.execute(datas[1]);
                    }
                    break;
                case HT.CHANT_LINK_SN:
                    {
                        // Acts only while the account-activation UI is shown.
                        if (IBaseUI<UIAccountActive>.isSimpleShow())
                        {
                            IBaseUI<UIAccountActive>.Instance.getAccountActiveCode();
                        }
                    }
                    break;
                default:
                    d.DebugLog.Log(d.A.b, "Unknown hypertext: " + tag.m_curHyperText);
                    break;
            }
        }

        public string genHypertext(HT type, string data, string display)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[url=");
            // The type is written as its integer so that processHypertext can parse it back with
            // ParseInt.
            sb.AppendFormat("{0}@{1}", ((int)type).ToString(), data);
            sb.Append("][u]");
            sb.Append(display);
            sb.Append("[/u][/url]");

            return sb.ToString();
        }
    }

}
