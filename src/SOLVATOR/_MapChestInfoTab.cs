/*
 * Holds one map chest table row. Difficulty, section and position are packed into the ID's decimal
 * digits.
 */
using UnityEngine;

namespace SOLVATOR
{
    public class MapChestInfoTab
    {
        public int id;
        public int needStar;
        public int itemGroupID;

        public int difficulty
        {
            // For example, ID 20315 gives difficulty 2, section 3 and position 15.
            get { return id / 10000; }
        }

        public int section
        {
            get { return (id % 10000) / 100; }
        }
        /// <summary>
        /// 宝箱的位置
        /// </summary>
        public int pos
        {
            get { return id % 100; }
        }
    }
}
