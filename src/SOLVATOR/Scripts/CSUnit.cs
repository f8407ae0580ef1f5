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
		public const float SkillCDBase = 4f;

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
			unit.NavEnable = true;
			giveSkills(unit, unit.m_playerData);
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
			showOverhead(unit, null, null);
		}

		// over a fight unit's head its HP bar and name; a role's hero carries the role's name (in its colour) and dressed
		// title, as the town's players do
		public static void showOverhead(Unit unit, RoleInfo role, string color)
		{
			unit.m_guiShowHP = true;
			unit.m_guiShowName = true;
			if (role == null)
				return;
			unit.name = color + role.name;
			Title title = role.curTitle;
			unit.m_title = title == null ? null : tab<TitleInfoTab>(title.baseID).icon;
		}

		// every unit has the normal attack and its combos; a vocation its 4 table skills (SP1-SP4) at the levels the role
		// has learnt (VocationData.skillIDs: slot 0 the normal attack, then SP1-SP4; else level 1); level 0 is locked
		public static void giveSkills(Unit unit, VocationData voc)
		{
			int[] combos = { MotionHash.NormalAttack, MotionHash.Combo1, MotionHash.Combo2, MotionHash.Combo3 };
			SkillIndex[] comboIndexes = { SkillIndex.NormalAttack, SkillIndex.Combo1, SkillIndex.Combo2, SkillIndex.Combo3 };
			for (int i = 0; i < combos.Length; i++)
				CSSkill.give(unit, comboIndexes[i], combos[i], 0, 2f, 0f);
			if (voc == null)
				return;
			int[] motions = { MotionHash.SP1, MotionHash.SP2, MotionHash.SP3, MotionHash.SP4 };
			for (int i = 0; i < motions.Length; i++)
			{
				int id = voc.skillIDs != null && i + 1 < voc.skillIDs.Count ? voc.skillIDs[i + 1] : CSDefine.getVocSkillID((Vocation)voc.vocation, i);
				CSSkill.give(unit, SkillIndex.SP1 + i, motions[i], id, 3f, SkillCDBase * (i + 1));
			}
		}

		// goes for the nearest enemy: the first ready table skill, else the normal attack (its combos follow on)
		public static Unit.AI_Update fightAI(Unit unit)
		{
			float lastAttackTime = -999f;
			unit.m_aiIsAttacker = () => true;
			return delegate()
			{
				Unit target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(unit);
				if (target == null)
					return;
				for (SkillIndex i = SkillIndex.SP1; i <= SkillIndex.SP4; i++)
					if (unit.isValidSkill(i) && unit.getSkillCD(i) >= 1f)
					{
						unit.useComboSkill(i, target);
						return;
					}
				if (Time.time - lastAttackTime < AttackGap && !unit.isSkillCombo())
					return;
				if (unit.useComboSkill(SkillIndex.NormalAttack, target))
					lastAttackTime = Time.time;
			};
		}
	}
}
