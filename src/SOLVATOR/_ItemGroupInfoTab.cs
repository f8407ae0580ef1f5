/*
 * Holds one table row grouping flag data entries under an ID.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class ItemGroupInfoTab
    {
        public int id;
        public CommonFlagData[] flagDatas;
    }
}
