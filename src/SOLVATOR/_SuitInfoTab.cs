using GameNet.Protocol;

namespace SOLVATOR
{
    /// <summary>
    /// Row tying equips, attribute bonuses and a quality to one suit.
    /// </summary>
    public class SuitInfoTab//套装
    {
        public int id; //id
        public int[] equips;//4个id等于返回在固定部位 weapon  1 armor 2 pants 3 helmet 4
        public string name;
        public CommonThreeFlag[] attrUps;//属性加成
        public ItemQuality itemQuality;
    }
}
