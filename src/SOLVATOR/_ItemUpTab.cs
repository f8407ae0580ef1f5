/*
 * Holds one upgrade table row: its level, costs and required level.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class ItemUpTab
    {
        public int level;
        public CommonFlagData[] costs;
        public int needVocLv;
    }
}
