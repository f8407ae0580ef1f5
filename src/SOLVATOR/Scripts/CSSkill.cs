using UnityEngine;

namespace SOLVATOR.Scripts
{
	// a skill as scripts hand it to Unit.setSkill (m_csSkill): at 40% of its motion the normal attacks hit their target,
	// the table's skills (SkillTable) every enemy within 3 of it; the caster's physical damage raised by the skill's
	// power (percent), less half the defence; a table skill's effect flies homing from the caster to its target and it
	// shakes the camera
	public class CSSkill
	{
		public const float HitTimeN = 0.4f;
		public const float AreaRadius = 3f;
		public const string SkillEffect = "eft_skill_hit";
		public const float EffectLife = 1f;
		public const float EffectSpeed = 20f;
		public const int ShakeLevel = 2;

		public ISkill m_csSkill = new ISkill();

		public CSSkill(int motionHash, int skillID, float useDis, float timeCD)
		{
			m_csSkill.setSkillBase(skillID);
			m_csSkill.m_motionHash = motionHash;
			m_csSkill.m_genDamStartTimeN = HitTimeN;
			m_csSkill.m_startUseDis = useDis;
			m_csSkill.m_timeCD = timeCD;
			if (m_csSkill.m_skillBase != null)
				m_csSkill.m_skillIcon = m_csSkill.m_skillBase.icon;
			m_csSkill.m_generateDamage = hit;
		}

		public static void give(Unit unit, SkillIndex index, int motionHash, int skillID, float useDis, float timeCD)
		{
			unit.setSkill(index, new LightObject(new CSSkill(motionHash, skillID, useDis, timeCD)));
		}

		private bool hit(Unit caster, Unit target, AnimatorStateInfo info)
		{
			if (target == null || target.IsDie)
				target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(caster, m_csSkill.m_startUseDis + AreaRadius);
			if (target == null)
				return true;
			int power = m_csSkill.m_skillBase == null ? 0 : m_csSkill.m_skillBase.power;
			IDamage damage;
			if (m_csSkill.m_skillBase == null)
				damage = new DamageSingle { m_targetUnit = target };
			else
			{
				damage = new DamageDiffuse { m_maxRadius = AreaRadius, m_startRadius = 0.5f };
				Transform effect = MonoSingleton<EffectMng>.Instance.genEffect(SkillEffect, caster.m_cachedTransform.localPosition + Vector3.up, Quaternion.identity, null, EffectLife);
				TraceMath.traceTrans(effect, target.m_cachedTransform, EffectSpeed, 1f);
				MonoSingleton<SceneCamera>.Instance.shakeScreen3D(ShakeLevel, target.m_cachedTransform.localPosition);
			}
			damage.m_srcUnit = caster;
			damage.m_srcUnitAttrSet = caster.FinalAttrSet;
			damage.m_campTypeSet = caster.m_canAttackCampTypeSet;
			damage.m_startPos = target.m_cachedTransform.localPosition;
			damage.m_startDir = (damage.m_startPos - caster.m_cachedTransform.localPosition).normalized;
			damage.m_calculateDamageFun = (d, src, dst) => Mathf.Max(1, src.phyDam * (100 + power) / 100 - dst.phyDef / 2);
			return true;
		}
	}
}
