using UnityEngine;

namespace SOLVATOR.Scripts
{
	// the units, by key: a vocation name (players), 1300 + sprite stage id, 1400 + devil id, else a monster's model id
	public class CSUnit
	{
		public const int SpriteBase = 1300;
		public const int DevilBase = 1400;
		public const float MonsterGenGap = 0.1f;
		public const float AttackGap = 1f;

		private static T tab<T>(int id) where T : class
		{
			T ret;
			MonoSingleton<ResTableMng>.Instance.tryGetInfo<T>(id, out ret);
			return ret;
		}

		private static SpriteStageInfoTab sprite(int key) { return key > SpriteBase && key < DevilBase ? tab<SpriteStageInfoTab>(key - SpriteBase) : null; }

		private static DevilInfoTab devil(int key) { return key > DevilBase ? tab<DevilInfoTab>(key - DevilBase) : null; }

		public static int getModelID(int key)
		{
			if (sprite(key) != null) return sprite(key).modelID;
			if (devil(key) != null) return devil(key).modelID;
			return key;
		}

		public static string getName(int key)
		{
			if (sprite(key) != null) return sprite(key).name;
			if (devil(key) != null) return devil(key).name;
			return tab<ModelInfoTab>(key).modelName;
		}

		public static string getIcon(int key)
		{
			if (sprite(key) != null) return sprite(key).image;
			if (devil(key) != null) return devil(key).image;
			return tab<ModelInfoTab>(key).icon;
		}

		public static float getTimeGap(int key)
		{
			return sprite(key) != null || devil(key) != null ? 0f : MonsterGenGap;
		}

		// a vocation's attributes at the role level: warriors are sturdy, assassins hit hard, magicians in between
		public static UnitAttrSet genBaseAttr(string key, VocationData voc)
		{
			int v = (int)voc.vocation;
			UnitAttrSet attr = new UnitAttrSet();
			attr.level = voc.level;
			attr.maxHP = (1000 + 60 * voc.level) * (v == (int)Vocation.warrior ? 3 : 2) / 2;
			attr.curHP = attr.maxHP;
			attr.phyDam = (100 + 12 * voc.level) * (v == (int)Vocation.assassin ? 3 : 2) / 2;
			attr.phyDef = (50 + 6 * voc.level) * (v == (int)Vocation.warrior ? 3 : 2) / 2;
			attr.hitRate = 100 + voc.level;
			attr.avoidRate = (v == (int)Vocation.assassin ? 50 : 20) + voc.level;
			return attr;
		}

		// data: players the done callback, sprites their SpriteInfo, devils their DevilInfo, monsters their level
		public static void init(object key, Unit unit, object data)
		{
			if (key is string)
			{
				unit.changeCamp(CampType.People);
				UnitGenerator.unitGeneratorDone done = data as UnitGenerator.unitGeneratorDone;
				if (done != null)
					done(unit);
				return;
			}

			UnitAttrSet attr;
			if (data is SpriteInfo)
				attr = ((SpriteInfo)data).attrSet.clone();
			else if (data is DevilInfo)
			{
				DevilInfo devilInfo = (DevilInfo)data;
				attr = new UnitAttrSet();
				attr.level = devilInfo.level;
				MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(attr, devilInfo.tab.getSelfAttr(devilInfo.star, devilInfo.stage), false);
			}
			else
			{
				int level = (int)data;
				attr = new UnitAttrSet();
				attr.level = level;
				attr.maxHP = 200 + 80 * level;
				attr.phyDam = 20 + 8 * level;
				attr.phyDef = 10 + 4 * level;
				unit.changeCamp(CampType.Monster);
			}
			attr.curHP = attr.maxHP;
			unit.setBaseAttr(attr);
			unit.m_aiUpdate = fightAI(unit);
			unit.AIEnable = true;
		}

		// goes for the nearest enemy and hits it when in reach
		public static Unit.AI_Update fightAI(Unit unit)
		{
			float lastAttackTime = -999f;
			return delegate()
			{
				Unit target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(unit);
				if (target == null)
					return;
				Vector3 pos = target.m_cachedTransform.localPosition;
				if (Vector3.Distance(unit.m_cachedTransform.localPosition, pos) > unit.Radius + target.Radius + 0.5f)
				{
					unit.moveTo(pos);
					return;
				}
				if (Time.time - lastAttackTime < AttackGap)
					return;
				lastAttackTime = Time.time;
				unit.stopMove();
				unit.faceTo(pos);
				unit.changeMotion(MotionHash.NormalAttack);
				DamageSingle damage = new DamageSingle();
				damage.m_srcUnit = unit;
				damage.m_srcUnitAttrSet = unit.FinalAttrSet;
				damage.m_campTypeSet = unit.m_canAttackCampTypeSet;
				damage.m_startPos = unit.m_cachedTransform.localPosition;
				damage.m_startDir = (pos - damage.m_startPos).normalized;
				damage.m_targetUnit = target;
				damage.m_calculateDamageFun = (d, src, dst) => Mathf.Max(1, src.phyDam - dst.phyDef / 2);
			};
		}
	}
}
