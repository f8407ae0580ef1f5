/*
 * Holds one skill's configuration and runtime state: a table row looked up by id, start effects
 * and sounds, a cooldown, and thresholds for damage ticks. resetTempData stamps the cast start and
 * clears the previous-damage markers, and CDProcess measures cooldown progress from that start.
 * generateDamage checks each damage tick against elapsed time, distance and normalized animation
 * time since the previous tick, then defers to an optional callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR
{
	public class SkillStartEffect
	{
		public string effect;
		public string bindBone;
	}
	
	public class ISkill
	{
		//icon
		public string m_skillIcon = "5001";
		//
		public SkillInfoTab m_skillBase = null;
		//
		public float m_genDamStartTimeN = 0.8f;
		//
		public float m_genDamEndTimeN = -1;
		//
		public float m_perDamNeedTime = -1;
		public float m_perDamNeedDis = -1;
		public float m_perDamNeedTimeN = -1;
		//
		public List<SkillStartEffect> m_listStartEffects = new List<SkillStartEffect>();
		public List<string> m_listStartSEs = new List<string>();
		//default - 2
		public float m_startUseDis = 2f;
		//
		public bool m_stopMove = true;
		//此技能cd所需要的时间
		public float m_timeCD = 0;
		
		
		//
		public float m_startTime = -999f;
		public Vector3 m_startPointPos = new Vector3(-9999f, -9999f, -9999f);
		public float m_startGenDamTime = -1;
		
		//临时数据
		public Vector3 m_previousGenDamPos = new Vector3(-9999f, -9999f, -9999f);
		public float m_previousGenDamTime = -999f;
		public float m_previousGenDamTimeN = -999f;
		//记录genDamage触发次数
		public int m_wholeGenDamCount = 0;
		
		//call back
		public GenerateBuff m_generateBuff = null;
		public GenerateDamage m_generateDamage = null;
		
		//
		public object m_scriptObj = null;
		
		//
		public SkillIndex m_skillIndex = SkillIndex.None;
		//cache
		public int m_motionHash = 0;
		
		//
		public void setSkillBase(int skillId)
		{
			// Ids of zero or below clear the base instead of looking it up.
			if(skillId > 0){
				m_skillBase = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(skillId);
			}else{
				m_skillBase = null;
			}
		}
		
		public float CDProcess
		{
			get
			{
				// A cooldown below float.Epsilon always counts as ready. Otherwise the result is
				// not clamped: with m_timeCD 4 and 2 seconds since m_startTime it is 0.5, and it
				// goes past 1 once the cooldown has elapsed.
				if(m_timeCD < float.Epsilon){
					return 1f;
				}
				return (Utility.curTime - m_startTime) / m_timeCD;
			}
		}
		
		//
		public delegate void GenerateBuff(Unit affectUnit, Unit castUnit);
		//2种比较中间的，为了 背刺，和 头骨碎裂 这样的技能使用的
		public delegate bool GenerateDamage(Unit affectUnit, Unit castUnit, AnimatorStateInfo stateInfo);
		
		public void resetTempData(Unit unit)
		{
			m_startTime = Utility.curTime;
			m_startPointPos = unit != null ? unit.m_cachedTransform.localPosition : new Vector3(-9999f, -9999f, -9999f);
			m_wholeGenDamCount = 0;
			m_startGenDamTime = -1;
			
			// These far-off sentinel values let the first tick after a reset pass the time,
			// distance and normalized-time checks.
			m_previousGenDamPos = new Vector3(-9999f, -9999f, -9999f);
			m_previousGenDamTime = -999f;
			m_previousGenDamTimeN = -999f;
		}

		public void addStartEffect(string strEffect, string strBindBone = "foot")
		{
			if(string.IsNullOrEmpty(strEffect)){
				return;
			}
			var tobj = new SkillStartEffect();
			tobj.effect = strEffect;
			tobj.bindBone = strBindBone;
			m_listStartEffects.Add(tobj);
		}
		
		//
		public void addStartSE(string strEffect)
		{
			if(string.IsNullOrEmpty(strEffect)){
				return;
			}
			m_listStartSEs.Add(strEffect);
		}
		
		public void generateBuff(Unit affectUnit, Unit castUnit)
		{
			if(m_generateBuff != null){
				m_generateBuff(affectUnit, castUnit);
			}
		}
		
		public bool generateDamage(Unit affectUnit, Unit castUnit, AnimatorStateInfo stateInfo, float mul = 1f)
		{
			// Each check is skipped when its threshold is zero or negative, and each is scaled by
			// mul: with m_perDamNeedTime 0.5 and mul 2, a full second must pass since
			// m_previousGenDamTime. This method reads the previous-tick markers but never updates
			// them.
			if(m_perDamNeedTime > 0){
				//生成
				if(Utility.curTime - m_previousGenDamTime < (m_perDamNeedTime * mul)){
					//时间没到
					return false;
				}
			}
			if(m_perDamNeedDis > 0){
				//距离
				if(Vector3.Distance(affectUnit.m_cachedTransform.position, m_previousGenDamPos) < (m_perDamNeedDis * mul)){
					//距离没到
					return false;
				}
			}
			
			//比较特殊 地表火焰 speNormalTime 风暴之门中最后一击
			if(m_perDamNeedTimeN > 0){
				if(stateInfo.normalizedTime - m_previousGenDamTimeN < (m_perDamNeedTimeN * mul)){
					return false;
				}
			}
			
			// With no callback set, passing the checks alone allows the damage.
			return m_generateDamage == null || m_generateDamage(affectUnit, castUnit, stateInfo);
		}
	}
}
