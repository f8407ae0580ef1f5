/*
 * Holds one buff table row and decodes packed buff IDs into rows from the resource table. The
 * group field doubles as the bit position of the unit-state flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR
{
    public class BuffInfoTab
    {
        public int id;
        public string name;
        public string icon;
        public string frame;
        public int group;     //也用于资源组   
        public int value;
        public float duration; //永久为-1
        public string desc;

        public UnitState state
        {
            // Shifts 1 as a long so groups up to 63 fit; for example, group 3 gives the flag value
            // 8.
            get { return (UnitState)(1L << group); }
        }

        public static List<BuffInfoTab> toStateList(int value)
        {
            List<BuffInfoTab> ls = new List<BuffInfoTab>();
            int rest = value;
            // Reads up to three 3-digit IDs, lowest digits first. For example, 12005 yields 5,
            // then 12, then 0, which is skipped. IDs of zero or below, and IDs with no table row,
            // are dropped.
            for (int i = 0; i < 3; i++)
            {
                int stateID = rest % 1000;
                if (stateID > 0)
                {
                    BuffInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<BuffInfoTab>(stateID);
                    if (tab != null)
                    {
                        ls.Add(tab);
                    }
                }
                rest = rest / 1000;
            }
            return ls;
        }
    }
}
