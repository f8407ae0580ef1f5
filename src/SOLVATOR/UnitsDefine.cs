/*
 * Defines animator state hashes with per-motion playback rules, and a stamped integer attribute
 * block for units. MotionHash turns Animator state paths into hashes and lazily builds a default
 * table of priority, exit times and replay flag. Its lookups consult an optional caller map first,
 * then that table, then fall back to zero or false. UnitAttrSet keeps every attribute in one int
 * array offset by a random stamp held in slot 0, so reads and writes go through getAttr and
 * setAttr, which add or remove the stamp and clamp a few fields. That array is the only protobuf
 * member, and clone uses it to copy a set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace SOLVATOR
{
    public static class MotionHash
    {
        public static readonly int None = 0;

        /// <summary>
        /// Each hash is taken from the full path "Base Layer.&lt;state&gt;", so it is comparable
        /// with a base-layer state's full path hash, not with a hash of the short state name.
        /// </summary>
        public static readonly int Idle = Animator.StringToHash("Base Layer.Idle");
        public static readonly int Walk = Animator.StringToHash("Base Layer.Walk");
        public static readonly int Run = Animator.StringToHash("Base Layer.Run");
        public static readonly int Jump = Animator.StringToHash("Base Layer.Jump");
        public static readonly int Attacked = Animator.StringToHash("Base Layer.Attacked");

        public static readonly int FloatUp = Animator.StringToHash("Base Layer.FloatUp");
        public static readonly int Floating = Animator.StringToHash("Base Layer.Floating");
        public static readonly int FloatDown = Animator.StringToHash("Base Layer.FloatDown");
        public static readonly int Die = Animator.StringToHash("Base Layer.Die");

        public static readonly int NormalAttack = Animator.StringToHash("Base Layer.NormalAttack");
        public static readonly int Combo1 = Animator.StringToHash("Base Layer.Combo1");
        public static readonly int Combo2 = Animator.StringToHash("Base Layer.Combo2");
        public static readonly int Combo3 = Animator.StringToHash("Base Layer.Combo3");
        public static readonly int SP1 = Animator.StringToHash("Base Layer.SP1");
        public static readonly int SP1_2 = Animator.StringToHash("Base Layer.SP1_2");
        public static readonly int SP1_3 = Animator.StringToHash("Base Layer.SP1_3");
        public static readonly int SP2 = Animator.StringToHash("Base Layer.SP2");
        public static readonly int SP2_2 = Animator.StringToHash("Base Layer.SP2_2");
        public static readonly int SP3 = Animator.StringToHash("Base Layer.SP3");
        public static readonly int SP4 = Animator.StringToHash("Base Layer.SP4");
        public static readonly int RecoverHP  = Animator.StringToHash("Base Layer.RecoverHP");
		public static readonly int RecoverMP = Animator.StringToHash("Base Layer.RecoverMP");

        public static readonly int Idle2 = Animator.StringToHash("Base Layer.Idle2");
        public static readonly int Idle3 = Animator.StringToHash("Base Layer.Idle3");
        public static readonly int Idle4 = Animator.StringToHash("Base Layer.Idle4");
        public static readonly int Idle5 = Animator.StringToHash("Base Layer.Idle5");
        public static readonly int Sidle1 = Animator.StringToHash("Base Layer.Sidle1");
        public static readonly int Sidle2 = Animator.StringToHash("Base Layer.Sidle2");
        public static readonly int Sidle12 = Animator.StringToHash("Base Layer.Sidle12");
        public static readonly int Sidle21 = Animator.StringToHash("Base Layer.Sidle21");
        public static readonly int SidleA1 = Animator.StringToHash("Base Layer.SidleA1");
        public static readonly int Stone = Animator.StringToHash("Base Layer.Stone");
        public static readonly int DengChang = Animator.StringToHash("Base Layer.DengChang");

        public static readonly int Dizzi = Animator.StringToHash("Base Layer.Dizzi");
       
        /// <summary>
        /// Unlike the state hashes above, this hashes the bare name "index", the form used for
        /// animator parameters rather than states.
        /// </summary>
        public static readonly int CtrlIndexHash = Animator.StringToHash("index");
		/// <summary>
		/// Null until the first lookup; every public lookup calls initMap when it finds the field
		/// null.
		/// </summary>
		private static Dictionary<int, MotionBase> DefaultMotionMap = null;
		private static void initMap()
		{
			// Built in a local that shadows the static field and assigned to the field only at the
			// end, so the field never points at a half-filled table. Add throws on a repeated key,
			// so each new entry needs a state whose hash is not already present.
			Dictionary<int, MotionBase> DefaultMotionMap = new Dictionary<int, MotionBase>();
			// Entries made with new MotionBase() hold priority 0, both exit times 0 and rePlay
			// false, the same values the lookups return for a hash that is in no map.
			DefaultMotionMap.Add(Idle, new MotionBase());
			DefaultMotionMap.Add(Walk, new MotionBase());
			DefaultMotionMap.Add(Run, new MotionBase());
			DefaultMotionMap.Add(Jump, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(Attacked, new MotionBase{priority = 2, exitTime = 0.96f, faceExitTime = 0.96f, rePlay = true});
			// The faceExitTime of 9.99 on the rising and floating states sits far above their exit
			// thresholds of 0.8 and 0.5, unlike the 0.96 pairs used elsewhere.
			DefaultMotionMap.Add(FloatUp, new MotionBase{priority = 3, exitTime = 0.8f, faceExitTime = 9.99f});
			DefaultMotionMap.Add(Floating, new MotionBase{priority = 4, exitTime = 0.5f, faceExitTime = 9.99f, rePlay = true});
			DefaultMotionMap.Add(FloatDown, new MotionBase{priority = 3, exitTime = 0.9f, faceExitTime = 0.96f});
			// Die has the highest priority in the table, 7, above Stone at 6 and DengChang at 5.
			DefaultMotionMap.Add(Die, new MotionBase{priority = 7, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(NormalAttack, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(Combo1, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(Combo2, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(Combo3, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(SP1, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(SP2, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(SP3, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(SP4, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(RecoverHP, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(RecoverMP, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(Idle2, new MotionBase());
			DefaultMotionMap.Add(Idle3, new MotionBase());
			DefaultMotionMap.Add(Idle4, new MotionBase());
			DefaultMotionMap.Add(Idle5, new MotionBase());
			DefaultMotionMap.Add(Sidle1, new MotionBase());
			DefaultMotionMap.Add(Sidle2, new MotionBase());
			DefaultMotionMap.Add(Sidle12, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(Sidle21, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(SidleA1, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(Stone, new MotionBase{priority = 6, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(DengChang, new MotionBase{priority = 5, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(SP1_2, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(SP1_3, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(SP2_2, new MotionBase{priority = 1, exitTime = 0.96f, faceExitTime = 0.96f});
			DefaultMotionMap.Add(Dizzi, new MotionBase());
			SOLVATOR.MotionHash.DefaultMotionMap = DefaultMotionMap;
		}

        /// <summary>
        /// For a hash missing from the table, TryGetValue leaves mb at its default, so the caller
        /// gets an all-zero MotionBase and cannot tell it apart from the entry for Idle or Walk.
        /// </summary>
        public static MotionBase FindMotionBase(int hash)
        {
			if (DefaultMotionMap == null)
			{
				initMap();
			}
			MotionBase mb;
            DefaultMotionMap.TryGetValue(hash, out mb);
            return mb;
        }

        /// <summary>
        /// An entry in extMap wins over the default table. For example, with extMap holding Jump at
        /// priority 3, priority(Jump, extMap) gives 3; without extMap it gives 1; an unknown hash
        /// gives 0.
        /// </summary>
        public static int priority(int motion , Dictionary<int,MotionBase> extMap = null)
        {
			if (DefaultMotionMap == null)
			{
				initMap();
			}
			MotionBase mb;
            if ( extMap != null && extMap.TryGetValue(motion, out mb) == true )
                return mb.priority;
            
            if (DefaultMotionMap.TryGetValue(motion, out mb))
                return mb.priority;
            
            return 0;
        }
        
        /// <summary>
        /// Same lookup order as priority: extMap, then the defaults, then 0.
        /// </summary>
        public static float exitTime(int motion , Dictionary<int,MotionBase> extMap = null)
        {
			if (DefaultMotionMap == null)
			{
				initMap();
			}
			MotionBase mb;
            if (extMap != null && extMap.TryGetValue(motion, out mb))
                return mb.exitTime;
            
            if (DefaultMotionMap.TryGetValue(motion, out mb))
                return mb.exitTime;
            
            return 0;
        }

        /// <summary>
        /// Same lookup order as exitTime, returning the turn threshold instead.
        /// </summary>
        public static float faceExitTime(int motion , Dictionary<int,MotionBase> extMap = null )
        {
			if (DefaultMotionMap == null)
			{
				initMap();
			}
			MotionBase mb;
            if (extMap != null && extMap.TryGetValue(motion, out mb))
                return mb.faceExitTime;
            
            if (DefaultMotionMap.TryGetValue(motion, out mb))
                return mb.faceExitTime;
            
            return 0;
        }

        /// <summary>
        /// An extMap entry is returned as is, so it can switch replay off for a motion whose
        /// default is on, such as Attacked or Floating.
        /// </summary>
        public static bool rePlay(int motion , Dictionary<int,MotionBase> extMap = null)
        {
			if (DefaultMotionMap == null)
			{
				initMap();
			}
            MotionBase mb;
            if (extMap != null && extMap.TryGetValue(motion, out mb) )
                return mb.rePlay;
            //if there is not this key in extMap
            if (DefaultMotionMap.TryGetValue(motion, out mb) && mb.rePlay == true )
                return true;
            return false;
        }

        /// <summary>
        /// Only the five Idle states count; the Sidle states and Walk return false.
        /// </summary>
        public static bool isIdle(int motion)
        {
            return motion == Idle || motion == Idle2 || motion == Idle3 || motion == Idle4 || motion == Idle5;
        }

        // how a motion plays: who may interrupt it (priority), when it ends and when the unit may turn (normalized time)
        public struct MotionBase
        {
            public int priority;
            public float exitTime;
            public float faceExitTime;
            public bool rePlay;
        }
    }

    /// <summary>
    /// Attribute type t, from 0 to 30, lives in attrs[t+1] as its value plus the stamp held in
    /// attrs[0]. For example, with stamp 500000 a level of 1 is stored as 500001 and read back as
    /// 1.
    /// </summary>
    [ProtoContract]
    public class UnitAttrSet
    {
        /// <summary>
        /// OverwriteList makes deserialization replace the 32-entry array built by the constructor
        /// instead of appending to it, so the stamp and the slots stay aligned as they were saved.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        private int[] attrs = new int[32];

        /// <summary>
        /// zero picks a stamp and sets every attribute to 0 first. maxHP is set before curHP
        /// because the curHP setter clamps against the current maxHP: in the reverse order maxHP
        /// would still be 0 and curHP would be stored as 0. curRage, critDam and the other unset
        /// fields stay 0.
        /// </summary>
        public UnitAttrSet()
        {
            zero();

            level = 1;
            maxHP = 1000;
            curHP = 1000;
            phyDam = 100;
            phyDef = 50;
            hitRate = 1;
            avoidRate = 1;
            critRate = 500;           
            maxRage = 1000;
            moveSpeed = 100;
        }
            
        /// <summary>
        /// Gives 31 for the 32-entry array: slot 0 holds the stamp, so valid types run from 0 to
        /// 30.
        /// </summary>
        public int count { get { return attrs.Length-1; } }

        public int level
        {
            get { return getAttr(0); }
            set { setAttr(0, value); }
        }

        public int maxHP
        {
            get { return getAttr(1); }
            set { setAttr(1, value); }
        }

        /// <summary>
        /// Writes are clamped to 0..maxHP. Lowering maxHP later does not re-clamp a curHP that is
        /// already stored.
        /// </summary>
        public int curHP
        {
            get { return getAttr(2); }
			set{ setAttr(2,value);}
        }

        public int phyDam
        {
            get { return getAttr(3); }
            set { setAttr(3, value); }
        }

        public int phyDef
        {
            get { return getAttr(4); }
            set { setAttr(4, value); }
        }

		//命中率
        public int hitRate
        {
            get { return getAttr(5); }
            set { setAttr(5, value); }
        }

		//闪躲率
        public int avoidRate
        {
            get { return getAttr(6); }
            set { setAttr(6, value); }
        }

        public int critRate
        {
            get { return getAttr(7); }
            set { setAttr(7, value); }
        }

        public int critDam
        {
            get { return getAttr(8); }
            set { setAttr(8, value); }
        }

        public int critExtraDam
        {
            get { return getAttr(9); }
            set { setAttr(9, value); }
        }

        public int breakDef
        {
            get { return getAttr(10); }
            set { setAttr(10, value); }
        }

        public int rage               // 初始怒气
        {
            get { return getAttr(11); }
            set { setAttr(11, value); }
        }

        public int maxRage            // 最大怒气
        {
            get { return getAttr(12); }
            set { setAttr(12, value); }
        }

        /// <summary>
        /// Writes are clamped to 0..maxRage, so curRage must be set after maxRage to keep a nonzero
        /// value.
        /// </summary>
        public int curRage            // 当前怒气
        {
            get { return getAttr(13); }
            set { setAttr(13, value); }
        }

        /// <summary>
        /// Writes are capped at 500, so the constructor's 100 is stored unchanged.
        /// </summary>
        public int moveSpeed
        {
            get { return getAttr(14); }
            set { setAttr(14, value); }
        }

        public int reflection //反射
        {
            get { return getAttr(15); }
            set { setAttr(15, value); }
        }

        public int dizziDef //晕眩抗性
        {
            get { return getAttr(16); }
            set { setAttr(16, value); }
        }

        public int burnDef //燃烧抗性
        {
            get { return getAttr(17); }
            set { setAttr(17, value); }
        }

        public int coldDef //冰冻抗性
        {
            get { return getAttr(18); }
            set { setAttr(18, value); }
        }

        public int lightDef //感电抗性
        {
            get { return getAttr(19); }
            set { setAttr(19, value); }
        }
        public int stoneDef //石化抗性
		{
			get { return getAttr (20); }
			set { setAttr (20, value); }
		}
        public int fuck //放屁
        {
            get { return getAttr(21); }
            set { setAttr(21, value); }
        }
        public int fuckDef //放屁抗性
        {
            get { return getAttr(22); }
            set { setAttr(22, value); }
        }
        //23废弃
        //24没用

        public int buffPercentHP
        {
            get { return getAttr(25); }
            set { setAttr(25, value); }
        }

        public int buffPercentPhyDam
        {
            get { return getAttr(26); }
            set { setAttr(26, value); }
        }

        public int buffPercentPhyDef
        {
            get { return getAttr(27); }
            set { setAttr(27, value); }
        }

        public int buffPercentHitRate
        {
            get { return getAttr(28); }
            set { setAttr(28, value); }
        }

        public int buffPercentAvoidRate
        {
            get { return getAttr(29); }
            set { setAttr(29, value); }
        }

        public int buffPercentCritRate
        {
            get { return getAttr(30); }
            set { setAttr(30, value); }
        }


        /// <summary>
        /// A type outside 0..30 reads as 0 rather than throwing.
        /// </summary>
        public int getAttr(int type)
        {
            if (type >= 0 && type < count)
                return attrs[type+1] - attrs[0];
            return 0;
        }

        /// <summary>
        /// Out-of-range types are ignored. Only types 2, 13 and 14 are clamped, against the current
        /// maxHP, the current maxRage or 500. All other values are stored unchecked.
        /// </summary>
        public void setAttr(int type, int v)
        {
            if (type >= 0 && type < count)
            {
                if (type == 2)                    
                    attrs[type+1] = Mathf.Clamp(v, 0, maxHP) + attrs[0];  
                else if (type == 13)
                    attrs[type+1] = Mathf.Clamp(v, 0, maxRage) + attrs[0];
                else if (type == 14)
                    attrs[type+1] = Mathf.Clamp(v, 0, 500) + attrs[0];
                else
                    attrs[type+1] = v + attrs[0];

            }                
        }

        /// <summary>
        /// Float division by a maxHP of 0 yields NaN or infinity rather than an exception.
        /// </summary>
        public float hpPercent { get { return curHP / (float)maxHP; } }

        public void zero()
        {          
            // Random.Range with int bounds excludes the upper bound, so the stamp falls between
            // 111111 and 999998. Every slot is then set equal to it, so every attribute reads 0.
            attrs[0] = UnityEngine.Random.Range(111111, 999999);

            for (int i = 1, d = count; i <= d; i++)
                attrs[i] = attrs[0];
        }

        /// <summary>
        /// min and max are raw array indices, not attribute types, and the loop includes max:
        /// zeroRange(1, 3) clears level, maxHP and curHP. max is capped at count but min is not
        /// checked, so a negative min throws.
        /// </summary>
        public void zeroRange(int min,int max)
        {       
            for (int i = min, d = Mathf.Min(max,count); i <= d; i++)
                attrs[i] = attrs[0];
        }

        /// <summary>
        /// Round-trips through protobuf, so the copy gets its own array holding the same stamp and
        /// raw values.
        /// </summary>
        public UnitAttrSet clone()
        {
            UnitAttrSet clone;
            using (var ms = new MemoryStream ()) {
                Serializer.Serialize (ms, this);
                ms.Seek (0, SeekOrigin.Begin);
                clone = (UnitAttrSet)Serializer.Deserialize(typeof(UnitAttrSet), ms);
            }
            return clone;
        }

        /// <summary>
        /// Adds each of other's real values (its raw slot minus its stamp) onto this set's raw
        /// slots, which already carry this set's stamp. For example, a curHP of 500 plus other's
        /// 200 gives 700. This bypasses setAttr, so nothing is clamped and curHP can end above
        /// maxHP.
        /// </summary>
        public void addAttr(UnitAttrSet other)
        {
            int stamp = other.attrs[0];
            for (int i = 1, d = count; i <= d; i++)
            {
                attrs[i] += other.attrs[i] - stamp;
            }
        }

        /// <summary>
        /// Scales each of other's values by percent/100 with integer division, which truncates
        /// toward zero: 150 at 33 percent adds 49, and -150 adds -49.
        /// </summary>
        public void addAttrPercent(UnitAttrSet other, int percent)
        {
            int stamp = other.attrs[0];
            for (int i = 1, d = count; i <= d; i++)
            {
                attrs[i] += ((other.attrs[i] - stamp) * percent / 100);
            }
        }

        public override string ToString()
        {
            // The {8} placeholder puts level first in the text even though it is the last
            // argument.
            return string.Format("[level={8},curHP={0},maxHP={1},phyDam={2},phyDef={3},hitRate={4},avoidRate={5},critRate={6},critDam={7}]",
                curHP, maxHP, phyDam, phyDef, hitRate, avoidRate, critRate, critDam, level );
        }
    }

}
