/*
 * Describes one damage instance and resolves its effect on units. Each IDamage registers itself
 * with DamageMng when constructed and records the creation time. updateDamage turns the current
 * time into elapsed and delta times that the position delegate reads, then hands a fresh
 * DamageResultSet to updateDamageResultSet for subclasses to fill. calculateDamageResult runs one
 * unit through range, camp, attackability, miss, crit and damage checks, writes the unit's new HP,
 * classifies the outcome into a DamageResult and reports it through the optional callback.
 */
using UnityEngine;
using System.Collections.Generic;
using d;

namespace SOLVATOR
{
	//---------------------------------------------------------------------
	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

	#region class

	public class DamageResult
	{
		#region members
		public Unit				damageUnit = null;
		/// <summary>
		/// Defaults to Normal, but calculateDamageResult sets its own type on every path it returns
		/// from.
		/// </summary>
		public DamageResultType	resultType = DamageResultType.Normal;
		public int				hpChange = 0;		// 血量改变值
		/// <summary>
		/// hpChange is the requested amount, hpChangeReal is what the clamp to 0..maxHP allowed: 80
		/// damage against 50 HP gives hpChangeReal 50.
		/// </summary>
		public int				hpChangeReal = 0;	// 实际上真正的血量改变(可能hpChange>剩余血量)
		/// <summary>
		/// Extra HP change from the weapon/armor step, left at 0 for heals and zero damage.
		/// </summary>
		public int				hpWeaponExtra = 0;
		#endregion
	}

	//---------------------------------------------------------------------
	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

	public class DamageResultSet
	{
		#region members
		public bool		finish = false;
		public List<DamageResult>	listDamageResult = new List<DamageResult>();
		#endregion
	}

	//---------------------------------------------------------------------
	//---------------------------------------------------------------------
	//---------------------------------------------------------------------

	public class IDamage
	{
		#region delegate
		public delegate int		CalculateDamageFun	(IDamage damage, UnitAttrSet srcAttr, UnitAttrSet dstAttr);
		public delegate bool	CalculateMissFun	(IDamage damage, UnitAttrSet srcAttr, UnitAttrSet dstAttr);
		public delegate bool	CalculateCritFun	(IDamage damage, UnitAttrSet srcAttr, UnitAttrSet dstAttr);
		public delegate Vector3	CalculatePosFun		(IDamage damage, float timeElapse, float timeDelta);
		#endregion

		#region members
		public Unit						m_srcUnit = null;
		public UnitAttrSet				m_srcUnitAttrSet = null;
		public UnitWeaponType			m_srcUnitWeaponType = UnitWeaponType.Chaos;
		/// <summary>
		/// The four delegates default to no damage, no miss, no crit and straight-line flight, so a
		/// caller or subclass must replace the damage delegate for this to hurt anything.
		/// </summary>
		public CalculateDamageFun		m_calculateDamageFun = defaultCalculateDamageFun;
		public CalculateMissFun			m_calculateMissFun = defaultCalculateMissFun;
		public CalculateCritFun			m_calculateCritFun = defaultCalculateCritFun;
		public CalculatePosFun			m_calculatePosFun = defaultCalculatePosFun;
		public DamageMng.OnUnitDamageResultFun	m_callbackFun = null;
		/// <summary>
		/// Flag set of camps this damage may hit; a unit passes only if every bit of its m_campType
		/// is present here.
		/// </summary>
		public CampType				m_campTypeSet = 0;
		public Vector3				m_startSrcUnitPos = Vector3.zero;
		public Vector3				m_startPos = Vector3.zero;
		public Vector3				m_startDir = Vector3.zero;
		public bool					m_hasDir = true;
		public float				m_startRadius = 9999999f;		// 起始的范围半径（飞行类的是子弹范围半径，单体伤害也有，新的范围攻击比如扩散和直线）
		public float				m_flySpeed = 9999999f;			// 飞行速度
		public float				m_hitBackDis = 0.0f;			// 这个Damage打到敌方单位时的hitback距离
		public float				m_lifeTime = -1f;				// 持续时间（扩散的范围攻击会有）
		public int					m_attackedMotionHash = MotionHash.None;
		public string				m_hitEffect		= string.Empty;
		public string				m_hitSE			= string.Empty;

		[d.Marker]
		public int					m_tempLastUpdateFrames = 0;
		public Unit					m_tempTargetUnit = null;
		public bool					m_tempCrit = false;

		/// <summary>
		/// Seconds since construction, capped by m_lifeTime when that is positive.
		/// </summary>
		protected float				m_timeElapse = 0;
		protected float				m_timeDelta = 0;
		protected float				m_lastUpdateTime = 0;
		/// <summary>
		/// Weapon-by-armor multipliers, loaded once on first use and shared by all instances.
		/// </summary>
		protected static float[,]	s_weaponArmorTable = null;

		#region current var
		/// <summary>
		/// Coordinates above 900000 act as an "unset" marker that CurPos and CurDir test on x.
		/// </summary>
		protected Vector3	m_curPos = new Vector3(999999f, 999999f, 999999f);		//当前位置 -- 外部只读
		protected Vector3	m_previousPos = new Vector3(999999f, 999999f, 999999f);	//过去的位置 -- 外部只读
		#endregion
		#endregion

		#region constructor
		public IDamage()
		{
			// Registration happens here, so creating any instance, even a temporary one, puts it
			// under DamageMng.
			DamageMng.Instance.addDamage(this);
			m_lastUpdateTime = Utility.curTime;
		}
		#endregion

		#region operator
		static int defaultCalculateDamageFun(IDamage damage, UnitAttrSet srcAttr, UnitAttrSet dstAttr)
		{
			return 0;
		}
		static bool defaultCalculateMissFun(IDamage damage, UnitAttrSet srcAttr, UnitAttrSet dstAttr)
		{
			return false;
		}
		static bool defaultCalculateCritFun(IDamage damage, UnitAttrSet srcAttr, UnitAttrSet dstAttr)
		{
			return false;
		}
		static Vector3 defaultCalculatePosFun(IDamage damage, float timeElapse, float timeDelta)
		{
			// Linear motion: with speed 10 and 0.5 s elapsed, the position is 5 units along
			// m_startDir.
			return damage.m_startPos + damage.m_startDir * (damage.m_flySpeed * timeElapse);
		}
		#endregion

		#region get/set
		public virtual Vector3	CurDir
		{
			get
			{
				// Until CurPos has recorded a previous position, or while at the start point, the
				// start direction is returned.
				if (m_previousPos.x > 900000.0f)
					return m_startDir;

				var pos = CurPos;
				if (pos.NearEqual(m_startPos, 0.01f))
					return m_startDir;

				return (pos - m_previousPos).normalized;
			}
		}		//当前角度 -- 外部只读
		public virtual Vector3	CurPos
		{
			get
			{
				// A speed above 900000 marks a damage that does not travel, so it always sits at
				// m_startPos.
				if (m_flySpeed > 900000.0f)
					return m_startPos;

				// On the first read the current position is seeded with the start point, leaving
				// the previous position at the marker.
				if (m_curPos.x > 900000.0f)
				{
					m_previousPos = m_curPos;
					m_curPos = m_startPos;
					return m_startPos;
				}

				var pos = m_calculatePosFun(this, m_timeElapse, m_timeDelta);

				// Positions are only shifted when movement exceeds 0.01, so CurDir keeps the last
				// real heading when the damage stops.
				if (!m_curPos.NearEqual(pos, 0.01f))
				{
					m_previousPos	= m_curPos;
					m_curPos		= pos;
				}

				return pos;
			}
		}							//当前位置 -- 外部只读
		public virtual float	CurRadius { get { return m_startRadius; } }		//当前半径 -- 外部只读
		public virtual Bounds	CurAABB { get { return new Bounds(CurPos, Vector3.one * CurRadius * 2); } }		//当前包围盒 -- 外部只读
		#endregion

		#region function
		public DamageResultSet	updateDamage(float curTime)
		{
			var ret			= new DamageResultSet();
			float oldTime	= m_timeElapse;

			// m_lastUpdateTime is set in the constructor, so this measures from creation: created
			// at 10 with m_lifeTime 2, a call at 13 gives 2.
			m_timeElapse	= curTime - m_lastUpdateTime;
			if (m_lifeTime > 0)
				m_timeElapse = Mathf.Min(m_lifeTime, m_timeElapse);

			// The delta is taken after the cap, so it becomes 0 once the lifetime is reached.
			m_timeDelta		= m_timeElapse - oldTime;

			updateDamageResultSet(ret);

			return ret;
		}
		protected virtual void	updateDamageResultSet(DamageResultSet damageResultSet)
		{
		}
		protected virtual bool	isInDamageRange(Unit unit)
		{
			var pos		= unit.m_cachedTransform.localPosition;
			var radius	= unit.Radius;

			var radAdd	= radius + CurRadius;
			// Sphere overlap on squared distances: radii 1 and 2 hit up to a distance of 3.
			if (pos.SqrDistance(CurPos) > radAdd * radAdd) return false;
			return true;
		}

		/// <summary>
		/// 计算对单体单位A的伤害结果
		/// </summary>
		protected virtual DamageResult	calculateDamageResult(Unit unit)
		{
			var ret = new DamageResult();

			ret.damageUnit = null;

			// 肯定不会碰到
			if (unit == null || unit.Equals(null))
			{
				ret.resultType = DamageResultType.Fall;
				return ret;
			}

			// Stored before the delegates run, so they can read the current target.
			m_tempTargetUnit = unit;
			ret.damageUnit	= unit;


			// 是否在攻击范围内（粗略）
			if (!isInDamageRange(unit))
			{
				ret.resultType = DamageResultType.Fall;
				return ret;
			}

			// 根据阵营过滤
			if ((m_campTypeSet & unit.m_campType) != unit.m_campType)
			{
				ret.resultType = DamageResultType.CampInvalid;
				return ret;
			}

			if (!unit.IsCanAttacked)
			{
				ret.resultType = DamageResultType.CantAttacked;
				return ret;
			}

			// 计算是否miss
			if (m_calculateMissFun(this, m_srcUnitAttrSet, unit.FinalAttrSet))
			{
				ret.resultType = DamageResultType.Miss;
				return ret;
			}

			// 计算是否暴击
			m_tempCrit = m_calculateCritFun(this, m_srcUnitAttrSet, unit.FinalAttrSet);

			// 计算伤害
			ret.hpChange = m_calculateDamageFun(this, m_srcUnitAttrSet, unit.FinalAttrSet);

			// 系数加成 -- 若是恢复血量跳过
			int oldDamage;
			if (ret.hpChange > 0)
			{
				oldDamage			= ret.hpChange;
				ret.hpChange		= calculateWeaponArmorAddtion(ret.hpChange, m_srcUnitWeaponType, unit.m_armorType, m_srcUnitAttrSet, unit.FinalAttrSet);
				ret.hpWeaponExtra	= ret.hpChange - oldDamage;
			}

			// 血量检查
			int curHP							= unit.FinalAttrSet.curHP;
			int maxHP							= unit.FinalAttrSet.maxHP;
			// Clamping to 0..maxHP also caps heals: a -30 heal at 90/100 HP gives 100, so
			// hpChangeReal is -10.
			int tempHPChangeReal				= Mathf.Clamp(curHP - ret.hpChange, 0, maxHP);
			ret.hpChangeReal					= curHP - tempHPChangeReal;
			unit.FinalAttrSet.curHP				= tempHPChangeReal;

			// 结果类型
			if (ret.hpChangeReal > 0)
			{
				if (tempHPChangeReal == 0)
				{
					ret.resultType = m_tempCrit ? DamageResultType.CritKill : DamageResultType.Kill;
				}
				else
				{
					ret.resultType = m_tempCrit ? DamageResultType.CritDamage : DamageResultType.Normal;
				}

				if (unit.FinalAttrSet.reflection > 0 && m_srcUnit != null && !m_srcUnit.Equals(null))
				{
					var refDamage					= new DamageSingle();
					refDamage.m_targetUnit			= m_srcUnit;
					// Reflection is scaled by 0.001 and uses the pre-clamp hpChange: 200 damage
					// with reflection 150 reflects 30, never less than 1.
					var refVal = Mathf.Max(1, Mathf.FloorToInt(ret.hpChange * unit.FinalAttrSet.reflection * 0.001f));
					refDamage.m_calculateDamageFun	= (IDamage _A, UnitAttrSet srcAttr, UnitAttrSet dstAttr) => { return refVal; };
					refDamage.m_campTypeSet			= unit.m_canAttackCampTypeSet;
					refDamage.m_startPos			= m_srcUnit.m_cachedTransform.localPosition;
				}
			}
			else if (ret.hpChangeReal < 0)
			{
				ret.resultType = DamageResultType.Recover;
			}
			else
			{
				// 已经死并且不能复活
				if (ret.hpChange <= 0)
				{
					ret.resultType = DamageResultType.DieAlready;
				}
				else
				{
					ret.resultType = DamageResultType.KillerHide;
				}
			}

			// 回调
			if (m_callbackFun != null)
			{
				m_callbackFun(this, ret);
			}

			return ret;
		}

		protected int	calculateWeaponArmorAddtion(int damage, UnitWeaponType unitWeaponType, UnitArmorType unitArmorType, UnitAttrSet srcAttr, UnitAttrSet dstAttr)
		{
			if (s_weaponArmorTable == null)
			{
				s_weaponArmorTable = new float[5, 9];
				// The table text skips its first line and each row's first column, has "%"
				// removed, and divides cells by 100, so "120%" becomes 1.2.
				var S = (string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSWeaponArmor", "getTable");
				var stringReader = new System.IO.StringReader(S.Replace("%", string.Empty));
				stringReader.ReadLine();
				for (int i = 0; i < 5; ++i)
				{
					var reads = stringReader.ReadLine().Split(',');
					for (int j = 0; j < 9; ++j)
					{
						s_weaponArmorTable[i, j] = reads[j + 1].Trim().ParseNum() * 0.01f;
					}
				}
				stringReader.Close();
			}

			var attackFuck = (srcAttr == null ? 0 : srcAttr.fuck);
			// damage 100, multiplier 1.2, attacker fuck 50, target fuckDef 20 gives floor(120 +
			// 0.3) = 120, never below 1.
			return Mathf.Max(1, Mathf.FloorToInt(damage * s_weaponArmorTable[(int)unitWeaponType, (int)unitArmorType] + (attackFuck - dstAttr.fuckDef) * 0.01f));
		}
		#endregion
	}

	#endregion
}
