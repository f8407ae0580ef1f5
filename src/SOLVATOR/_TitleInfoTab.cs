/*
 * Holds one title table row with attribute bonuses, gain condition and icon.
 */
using GameNet.Protocol;

namespace SOLVATOR
{
    public class TitleInfoTab
    {
        public int id;
        public string name;
        public CommonFlagData[] attrUps;//加属性
        public string gainCond;
        public string icon;
    }
}
