/*
 * Holds one exchange table row with its costs and success rate. It also checks whether the local
 * player can pay.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class ExchangeInfoTab
    {
        public int id;
        public string name;
        public CommonFlagData[] costs;
        public int sucRate;

        public bool costEnough
        {
            get
            {
                // Returns true only if every cost passes the local count check, so an empty costs
                // array counts as affordable.
                foreach (var cost in costs)
                {
                    if (!MonoSingleton<LocalMng>.Instance.checkCommonFlagDataCount(cost))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
