/*
 * Holds one table row listing a set of flag data entries.
 */
using GameNet.Protocol;

namespace SOLVATOR
{
    public class EggInfoTab
    {
        public int id;
        public CommonFlagData[] eggs;
    }
}
