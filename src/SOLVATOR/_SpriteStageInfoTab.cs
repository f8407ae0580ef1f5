/*
 * Holds one sprite stage table row: its model, stuff and money counts, buy cost, skill and
 * quality.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class SpriteStageInfoTab
    {
        public int id;
        public string name;
        public string image;
        public int modelID;
        public int needStuffCount;
        public int needMoneyCount;
        public CommonFlagData buyCost;
        public int skillID;
        public ItemQuality quality;
    }
}
