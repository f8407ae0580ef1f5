/*
 * Holds one skill table row. The skill's level is packed into the last two decimal digits of its
 * ID.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class SkillInfoTab
    {
        public int id;
        public string name;
        public string icon;

        public int learnLevel;
        public CommonFlagData learnCost;
        public int power;
        public string attrScript;            //属性脚本
        public string desc;

        public int useCount;

        public int level
        {
            get { return id % 100; }
        }

        public int sameSkillByLevel(int level)
        {
            // Keeps the base ID and replaces the level digits. For example, ID 10305 with level 7
            // gives 10307. A level above 99 spills into the base digits.
            return (id / 100) * 100 + level;
        }
    }
}
