/*
 * Holds one wing table row. The required vocation is packed into the ID's thousands digit.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class WingInfoTab
    {
        public int id; //id
        public int boneID;
        public int needVipLv;
        public string name;
        public CommonFlagData[] attrUPs;//加成属性
        public CommonThreeFlag[] buyCosts;
        public string icon;
        public ItemQuality iq;

        public Vocation needVocation
        {
            get
            {
                // For example, ID 12345 gives 2345 / 1000 = 2, which is cast to Vocation.
                return (Vocation)((id % 10000) / 1000);
            }
        }
    }
}
