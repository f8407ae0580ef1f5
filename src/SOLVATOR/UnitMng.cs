/*
 * Keeps a registry of game units grouped by camp and answers area queries over it. Units enter
 * through addUnit, which routes through changeUnitCamp to place each unit in its camp's list and
 * then notifies the spawn listeners. changeUnitCamp also moves units between lists. Every query
 * goes through collectAreaUnits, which filters by camp bits, activity, death, state flags and
 * range, writes a distance value onto each hit and sorts by it, so the find methods simply take
 * the first element. Destroyed units are pruned lazily during those scans.
 */
using UnityEngine;
using System.Collections.Generic;

using d;

namespace SOLVATOR
{
    [AddComponentMenu("MonoSingletons/UnitMng")]
	public class UnitMng : MonoSingleton<UnitMng>
	{
        /// <summary>
        /// Multicast delegate fired from addUnit; null while no listener is registered.
        /// </summary>
        UnitGenerator.unitGeneratorDone m_onUnitSpawnFun;
        /// <summary>
        /// One list per camp key; lists are created on demand by changeUnitCamp and handed out
        /// directly by getUnitsByCamp.
        /// </summary>
        Dictionary<CampType, List<Unit>> m_dictListUnit = new Dictionary<CampType, List<Unit>>();

        /// <summary>
        /// Zero when the delegate field is null, otherwise the number of subscribed delegates.
        /// </summary>
        public int ListenerCount
        {
            get 
            {   
                return m_onUnitSpawnFun != null ? m_onUnitSpawnFun.GetInvocationList().Length : 0;
            }
        }

        public void regeditUnitSpawnFun(UnitGenerator.unitGeneratorDone fun)
        {
            m_onUnitSpawnFun += fun;
        }
        public void removeUnitSpawnFun(UnitGenerator.unitGeneratorDone fun)
        {
            m_onUnitSpawnFun -= fun;
        }

        public void addUnit(Unit unit)
        {
            // The Equals(null) test also rejects Unity objects that were destroyed but whose C#
            // reference is still non-null.
            if (unit != null && !unit.Equals(null))
            {
                // changeUnitCamp removes the unit from its current list before re-adding it, so
                // adding a unit that is already registered still reports an insertion and notifies
                // the listeners again.
                if (changeUnitCamp(unit, unit.m_campType))
                {
                    if (m_onUnitSpawnFun != null)
                        m_onUnitSpawnFun(unit);
                }
            }
        }

        /// <summary>
        /// Looks only in the list keyed by the unit's current camp value.
        /// </summary>
        public void removeUnit(Unit unit)
        {
            if (unit != null && !unit.Equals(null))
            {
                List<Unit> list;
                if (m_dictListUnit.TryGetValue(unit.m_campType, out list))
                {
                    list.Remove(unit);
                }
            }
        }

        /// <summary>
        /// Returns true when the unit was put into the new camp's list; null or destroyed units
        /// give false.
        /// </summary>
        public bool changeUnitCamp(Unit unit, CampType newCamp)
        {
            if (unit != null && !unit.Equals(null))
            {                 
                List<Unit> list;
                // The unit leaves its old camp's list first, so passing its current camp removes
                // and re-adds it and still returns true.
                if (m_dictListUnit.TryGetValue(unit.m_campType, out list))
                {
                    list.Remove(unit);
                }

                // The field is set before the lookup so the unit's camp value always matches the
                // list it lands in.
                unit.m_campType = newCamp;
                if (!m_dictListUnit.TryGetValue(newCamp, out list))
                {
                    list = new List<Unit>();
                    m_dictListUnit.Add(newCamp, list);
                }

                if (!list.Contains(unit))
                {
                    list.Add(unit);
                    return true;
                }
            }
            return false;
        }
            
        /// <summary>
        /// Zero for a camp that never had a list, and also for a list emptied by removals.
        /// </summary>
        public int getUnitCountByCamp(CampType camp)
        {
            List<Unit> list;
            if (m_dictListUnit.TryGetValue(camp, out list))
            {
                return list.Count;
            }
            return 0;
        }
        
        /// <summary>
        /// Returns the internal list itself, not a copy, so callers that modify it modify the
        /// registry; null when no unit ever joined the camp.
        /// </summary>
        public List<Unit> getUnitsByCamp(CampType camp)
        {
            List<Unit> list;
            if (m_dictListUnit.TryGetValue(camp, out list))
            {
                return list;
            }
            return null;
        }

        /// <summary>
        /// 搜集范围内的有效target集合        
        /// </summary>
        /// <param name="srcPos"></param>
        /// <param name="radius"></param>
        /// <param name="campType"></param>
        /// <param name="needState"></param>
        /// <param name="exceptState"></param>
        /// <param name="includeDie"></param>
        /// <param name="includeDisable"></param>
        /// <returns></returns>
        public List<Unit> collectAreaUnits(Vector3 srcPos, float radius, CampType campType, UnitState needState, UnitState exceptState, bool includeDie = false, bool includeDisable = false)
        {
            List<Unit> result = new List<Unit>();
            foreach (KeyValuePair<CampType, List<Unit>> kv in m_dictListUnit)
            {
                // A camp key is scanned only when every bit of the key is also set in campType, so
                // a mask holding one camp's bit admits that key but not a key combining it with
                // another bit.
                if ((campType & kv.Key) != kv.Key)
                    continue;

                List<Unit> list = kv.Value;
                // Walks backward so RemoveAt on a destroyed unit does not shift the entries still
                // to be visited.
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    Unit unit = list[i];
                    if (unit == null || unit.Equals(null))
                    {
                        list.RemoveAt(i);
                        continue;
                    }

                    // activeSelf reflects only the object's own flag, not whether a parent is
                    // inactive.
                    if (!includeDisable && !unit.gameObject.activeSelf)
                        continue;

                    if (!includeDie && unit.IsDie)
                        continue;

					UnitState state = unit.BuffStateSet;

                    // Every flag in needState must be present on the unit.
                    if ((state & needState) != needState)
                        continue;

                    // Sharing any single flag with exceptState rejects the unit.
                    if ((state & exceptState) != UnitState.None)
                        continue;
                    					
                    // The unit's own radius widens the range; e.g. radius 3 and unit radius 0.5
                    // give 3.5, and dis is compared with 12.25.
                    float checkRadius = unit.Radius + radius;
                    
                    float dis = ConfigUtility.A(unit.m_cachedTransform.localPosition, srcPos);
                    if (dis > checkRadius * checkRadius)
                        continue;

                    // Stored on the unit for sortUnitFun; every later query that includes this
                    // unit overwrites it.
                    unit.m_tempCheckDis = dis;
                    result.Add(unit);
                }
            }

            // Ascending by the stored value, so index 0 holds the unit with the smallest one.
            result.Sort(sortUnitFun);
            
            return result;
        }

        /// <summary>
        /// Comparison for List.Sort; ties return 0, and because List.Sort is not stable, tied units
        /// come out in no fixed order.
        /// </summary>
        int sortUnitFun(Unit unit1, Unit unit2)
        {
            if (unit1.m_tempCheckDis < unit2.m_tempCheckDis)
            {
                return -1;
            }
            else if (unit1.m_tempCheckDis > unit2.m_tempCheckDis)
            {                
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public List<Unit> collectAreaAttackedUnits(Unit attacker, float radius = 99999f)
        {
            if (attacker == null || attacker.Equals(null))
                return new List<Unit>();

            // Uses the attacker's attackable-camp mask and drops targets carrying either NoAtkInv
            // or StealthInv.
            List<Unit> result = this.collectAreaUnits(attacker.m_cachedTransform.localPosition, radius, attacker.m_canAttackCampTypeSet, UnitState.None, UnitState.NoAtkInv | UnitState.StealthInv);
            return result;
        }

        public List<Unit> collectAreaAttackedUnitsWithoutBox(Unit attacker, float radius = 99999f)
        {
            if (attacker == null || attacker.Equals(null))
                return new List<Unit>();

            /// @staticBox not on this UnitMng manage
            CampType attackCampType = (CampType.All & attacker.m_canAttackCampTypeSet & (~CampType.Box));

            // With the Box bit stripped from the mask, any key containing Box fails the subset
            // test in collectAreaUnits.
            List<Unit> result = this.collectAreaUnits(attacker.m_cachedTransform.localPosition, radius, attackCampType, UnitState.None, UnitState.NoAtkInv | UnitState.StealthInv);
            return result;
        }

        public List<Unit> collectAreaBuffableUnits(Unit unit, float radius = 99999f)
        {
            if (unit == null || unit.Equals(null))
                return new List<Unit>();

            // Searches the unit's own camp and excludes StoneInv units; the unit itself can appear
            // in the result.
            List<Unit> result = MonoSingleton<UnitMng>.Instance.collectAreaUnits(unit.m_cachedTransform.localPosition, radius, unit.m_campType, UnitState.None, UnitState.StoneInv);
            return result;
        }

        /// <summary>
        /// Returns the first sorted result, the one with the smallest stored distance value, or
        /// null when none pass.
        /// </summary>
        public Unit findNearActiveUnit(Vector3 pos, float radius = 99999f, CampType campType = CampType.All)
        {
            List<Unit> units = this.collectAreaUnits(pos, radius, campType, UnitState.None, UnitState.StoneInv);
            if (units.Count > 0)
                return units[0];

            return null;
        }

        public Unit findNearAttackedUnit(Unit attacker, float radius = 99999f)
        {
            if (attacker == null || attacker.Equals(null))
                return null;

            // Same filters as collectAreaAttackedUnits, keeping only the first sorted match.
            List<Unit> units = this.collectAreaUnits(attacker.m_cachedTransform.localPosition, radius, attacker.m_canAttackCampTypeSet, UnitState.None, UnitState.NoAtkInv | UnitState.StealthInv);
            if (units.Count > 0)
                return units[0];

            return null;
        }

        public Unit findNearAttackedUnitWithoutBox(Unit attacker, float radius = 99999f)
        {
            if (attacker == null || attacker.Equals(null))
                return null;

            /// @staticBox not on this UnitMng manage
            CampType attackCampType = (CampType.All & attacker.m_canAttackCampTypeSet & (~CampType.Box));

            // Same as findNearAttackedUnit except keys containing Box are skipped.
            List<Unit> units = this.collectAreaUnits(attacker.m_cachedTransform.localPosition, radius, attackCampType, UnitState.None, UnitState.NoAtkInv | UnitState.StealthInv);
            if (units.Count > 0)
                return units[0];

            return null;
        }

        public Unit findNearBuffableUnit(Unit unit, int hpPercentSector, float radius = 99999f)
        {
            if (unit == null || unit.Equals(null))
                return null;

            List<Unit> campUnits = MonoSingleton<UnitMng>.Instance.collectAreaUnits(unit.m_cachedTransform.localPosition, radius, unit.m_campType, UnitState.None, UnitState.StoneInv);
            // hpPercentSector is read in thousandths: e.g. 200 gives 1 - 0.2 = 0.8, so a unit
            // qualifies when its hpPercent is at most 0.8.
            float targetHpPercent = 1f - hpPercentSector * 0.001f;
            // The list is already sorted by distance value, so this returns the closest unit
            // meeting the threshold, possibly the caller itself.
            foreach (Unit busySelf in campUnits)
            {
                if (busySelf.FinalAttrSet.hpPercent <= targetHpPercent)
                    return busySelf;
            }

            return null;
        }

        /// <summary>
        /// Empties every camp list after the base cleanup; spawn listeners stay subscribed.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            m_dictListUnit.Clear();
        }
	}
    
}
