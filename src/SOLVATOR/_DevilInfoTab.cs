/*
 * Holds one devil table row and derives values from it. Per-star attributes are scaled by stage,
 * and linked IDs are fixed offsets from id. Quality and summon progress are read through the star
 * item.
 */
using GameNet.Protocol;

namespace SOLVATOR
{
    public class DevilInfoTab
    {
        public int id;
        public string name;
        public string image;
        public int modelID;
        public int startStar;
        public int endStar;
        public int[] skillIDs;
        public CommonFlagData[] selfAttrs;
        public CommonFlagData[] roleAttrs;
        public int startStage = 1;
        public int endStage = 99;

        /// <summary>
        /// stars is 1-based: stars 2 reads selfAttrs[1]. With stages 3 the Count of the value from
        /// clone() is tripled; stages of 0 or less leave it as in the table.
        /// </summary>
        public CommonFlagData getSelfAttr(int stars, int stages)
        {
            CommonFlagData cft = selfAttrs[stars - 1].clone();
            if (stages > 0)
            {
                cft.Count *= stages;
            }
            return cft;
        }

        public CommonFlagData getRoleAttr(int stars, int stages)
        {
            CommonFlagData cft = roleAttrs[stars - 1].clone();
            if (stages > 0)
            {
                cft.Count *= stages;
            }
            return cft;
        }

        public int scriptUnitIndex
        {
            get { return 1400 + id; }
        }

        public int starStuffID
        {
            // id 12 gives star item 800012, which quality and summonProcess both use.
            get { return 800000 + id; }
        }

        public ItemQuality quality
        {
            get
            {
                ItemInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(starStuffID);
                return tab.quality;
            }
        }

        public float summonProcess
        {
            get
            {
                int count = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(starStuffID);
                // Owned star items divided by the star cost for startStar, through
                // ConfigUtility.safeDivide, plus float.Epsilon.
                int cost = MonoSingleton<LocalMng>.Instance.getDevilStarCost(startStar);
                return ConfigUtility.safeDivide(count, cost) + float.Epsilon;
            }
        }

        public int superSkillID
        {
            get
            {
                // Scans from the end, so the last nonzero entry wins: {101, 102, 0} gives 102; all
                // zeros or an empty array give 0.
                for (int i = skillIDs.Length - 1; i >= 0; i--)
                {
                    if (skillIDs[i] != 0)
                        return skillIDs[i];
                }
                return 0;
            }
        }
    }
}
