/*
 * Holds one rank table row that maps an ID to a reward value.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class WorldCupGuildRankTab
    {
        public int id;
        public int reward;
    }
}
