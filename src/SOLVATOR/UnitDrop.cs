/*
 * Holds weighted item drops and keeps a running sum of their weights beside the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVATOR
{
    public class UnitDrop
    {
        public Item item;
        public int weight;
    }

    public class UnitDropGroup
    {
        public List<UnitDrop> drops = new List<UnitDrop > ();
        public int m_wholeWeight = 0;
        public void addDrop(Item _item , int _weight )
        {
            // Adding to drops directly skips this sum; weights 3 then 5 give 8.
            m_wholeWeight += _weight;
            UnitDrop drop = new UnitDrop ();
            drop.item = _item;
            drop.weight = _weight;
            this.drops.Add (drop);
        }
    }
}
