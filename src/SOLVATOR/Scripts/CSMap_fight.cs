using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR.Scripts
{
	// entry of a fight map: the role's vocations (one controlled, changeable) against the monsters the scene places
	// under "__monster__" and the bosses under "__boss__" (each child named by its unit key); won when they are all dead,
	// lost when the vocations are all dead
	public class CSMap_fight
	{
		public static CSMap_fight s_me;

		protected Dictionary<Vocation, Unit> m_vocUnits = new Dictionary<Vocation, Unit>();
		protected List<Unit> m_enemies = new List<Unit>();
		protected List<Unit> m_killed = new List<Unit>();
		protected float m_startTime;
		protected int m_remainEnemyCount = 0;
		protected bool m_finished = false;
		protected int m_bossHPTimes = 3;
		protected int m_wholeTreasure = 0;
		protected int m_foundTreasure = 0;

		public CSMap_fight()
		{
			s_me = this;
		}

		protected SceneInfoTab SceneBase
		{
			get { return MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(MonoSingleton<SceneMng>.Instance.m_curSceneID); }
		}

		public virtual void start()
		{
			m_startTime = Time.time;
			MonoSingleton<AudioMng>.Instance.playBG("fight");
			MonoSingleton<DamageMng>.Instance.regeditDamageResultFun(onDamageResult);
			spawnPlayers(MonoSingleton<LocalMng>.Instance.m_roleInfo);
			spawnEnemies();
			placeTreasures();
			showFightUI();
		}

		// the chests the scene hides under "__treasure__" (for the star "find all chests"): a hero coming within 2 m finds one
		protected void placeTreasures()
		{
			GameObject root = GameObject.Find("__treasure__");
			if (root == null)
				return;
			foreach (Transform t in root.transform)
			{
				BoxCollider zone = t.gameObject.AddComponent<BoxCollider>();
				zone.isTrigger = true;
				zone.size = new Vector3(4f, 2f, 4f);
				t.gameObject.AddComponent<ITrigger>().m_onUnitEnter = onTreasureEnter;
				++m_wholeTreasure;
			}
		}

		protected void onTreasureEnter(ITrigger trigger, Unit unit)
		{
			if (!m_vocUnits.ContainsValue(unit))
				return;
			trigger.gameObject.SetActive(false);
			IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("找到宝箱 {0}/{1}", ++m_foundTreasure, m_wholeTreasure), 28);
		}

		protected virtual void showFightUI()
		{
			IBaseUI<UIJoystick>.simpleShow(0, 0, 0);
			IBaseUI<UISkill>.simpleShow(4, 0, 0);
			IBaseUI<UIRightTop>.simpleShow(0, 0, 0);
			IBaseUI<UICombo>.simpleShow(0, 0, 0);
			IBaseUI<UIAttackTarget>.simpleShow(0, 0, 0);
			IBaseUI<UITime>.simpleShow(false, 0, 0);
			LocalMng local = MonoSingleton<LocalMng>.Instance;
			if (local.m_roleInfo.vocations.Count > 1)
				IBaseUI<UIChangeVoc>.simpleShow(Vocation.eNone, 0, 0);
			IBaseUI<UIMapTarget>.simpleShow(local.getMapScoreDesc(SceneBase.id, 1), new string[] { local.getMapScoreDesc(SceneBase.id, 2), local.getMapScoreDesc(SceneBase.id, 3) }, 0);
		}

		public void clear()
		{
			MonoSingleton<DamageMng>.Instance.removeDamageResultFun(onDamageResult);
			if (s_me == this)
				s_me = null;
		}

		// all vocations are made, the main one controlled (auto battle off), the others wait hidden
		protected void spawnPlayers(RoleInfo role)
		{
			Vector3 pos = SceneMng.safeGetPos("__born__");
			foreach (VocationData voc in role.vocations)
			{
				bool main = (Vocation)voc.vocation == role.mainVocation;
				UnitGenerator.genScriptPlayer(null, voc, delegate(Unit unit) {
					unit.setPosition(pos);
					unit.tag = "Player";
					CSUnit.showOverhead(unit, role, "[00ddff]");
					m_vocUnits[(Vocation)voc.vocation] = unit;
					unit.m_aiUpdate = CSUnit.fightAI(unit);
					unit.AIEnable = false;
					unit.gameObject.SetActive(main);
					if (main)
						control(unit);
				});
			}
		}

		protected void control(Unit unit)
		{
			MonoSingleton<SceneCamera>.Instance.attachToUnit(unit);
			MonoSingleton<LocalMng>.Instance.sendMsg(new GameNet.Protocol.CMessage(CmdEnum.lCtrlUnit));
		}

		protected virtual void spawnEnemies()
		{
			spawnFrom("__monster__", SceneBase.needLevel, null);
			spawnFrom("__boss__", SceneBase.needLevel, null);
		}

		// returns the number of units placed; they join the enemies (and the group, if any) once made
		protected int spawnFrom(string rootPath, int level, List<Unit> group)
		{
			GameObject root = SceneMng.safeFindGo(rootPath);
			if (root == null)
				return 0;
			foreach (Transform t in root.transform)
			{
				UnitGenerator.genScriptUnit(int.Parse(t.name), level, t.position, t.eulerAngles.y, true, m_enemies, delegate(Unit unit) {
					if (rootPath == "__boss__")
					{
						unit.m_unitType |= UnitType.Boss;
						unit.setBaseAttrHP(unit.FinalAttrSet.maxHP * m_bossHPTimes);
					}
					if (group != null)
						group.Add(unit);
				});
			}
			m_remainEnemyCount += root.transform.childCount;
			return root.transform.childCount;
		}

		public Unit getVocUnit(Vocation voc)
		{
			Unit unit;
			m_vocUnits.TryGetValue(voc, out unit);
			return unit;
		}

		// the controlled vocation hands over its place to another one
		public void changeVoc(Vocation voc)
		{
			Unit next = getVocUnit(voc);
			Unit cur = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (next == null || next == cur || next.IsDie)
				return;
			if (cur != null)
			{
				next.setPosition(cur.m_cachedTransform.localPosition);
				next.AIEnable = cur.AIEnable;
				cur.gameObject.SetActive(false);
			}
			next.gameObject.SetActive(true);
			control(next);
		}

		public virtual string mapQuitTip()
		{
			return "现在退出将视为失败，是否返回主城？";
		}

		protected virtual void onDamageResult(IDamage damage, DamageResult result)
		{
			if (m_finished || (result.resultType != DamageResultType.Kill && result.resultType != DamageResultType.CritKill))
				return;
			Unit dead = result.damageUnit;
			if (m_enemies.Contains(dead))
			{
				m_killed.Add(dead);
				if (--m_remainEnemyCount <= 0)
					onEnemiesDead();
				else
					showWayToEnemy();
			}
			else if (m_vocUnits.ContainsValue(dead))
			{
				foreach (KeyValuePair<Vocation, Unit> kv in m_vocUnits)
				{
					if (!kv.Value.IsDie)
					{
						changeVoc(kv.Key);
						return;
					}
				}
				m_finished = true;
				lose();
			}
		}

		// the map's objective goes on: the arrow shows the way to the nearest enemy still alive
		protected void showWayToEnemy()
		{
			Unit ctrl = MonoSingleton<SceneCamera>.Instance.CtrlUnit, next = null;
			if (ctrl == null)
				return;
			Vector3 pos = ctrl.m_cachedTransform.localPosition;
			foreach (Unit unit in m_enemies)
				if (unit != null && !unit.IsDie && (next == null || Vector3.Distance(pos, unit.m_cachedTransform.localPosition) < Vector3.Distance(pos, next.m_cachedTransform.localPosition)))
					next = unit;
			if (next != null)
				IBaseUI<UIGo>.simpleShow(next.m_cachedTransform.localPosition, 0, 0);
		}

		protected virtual void onEnemiesDead()
		{
			IBaseUI<UIGo>.simpleHide();
			m_finished = true;
			win();
		}

		protected int AliveVocCount
		{
			get
			{
				int ret = 0;
				foreach (Unit unit in m_vocUnits.Values)
					if (!unit.IsDie)
						++ret;
				return ret;
			}
		}

		// whether a star condition of the map (its 2nd or 3rd) is met
		protected bool scoreMet(CommonFlagData cond, int costSecs)
		{
			if (cond == null)
				return true;
			switch (cond.Flag)
			{
				case CommonFlag.eMember: return AliveVocCount >= cond.Count;
				case CommonFlag.eTime: return costSecs <= cond.Count;
				case CommonFlag.eTargetHP:
					Unit unit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
					return unit != null && unit.FinalAttrSet.curHP * 100 > cond.Count * unit.FinalAttrSet.maxHP;
				case CommonFlag.eTreasure: return m_foundTreasure >= m_wholeTreasure;
				default: return true;
			}
		}

		protected virtual void win()
		{
			int cost = Mathf.CeilToInt(Time.time - m_startTime);
			CommonFlagData[] conds = SceneBase.sceneScore ?? new CommonFlagData[0];
			CommonFlagData cond2 = conds.Length > 0 ? conds[0] : null, cond3 = conds.Length > 1 ? conds[1] : null;
			List<Item> drops = killedDrops();
			Map map = MonoSingleton<LocalMng>.Instance.m_lastFightMap;
			// conditions other than times (UIWin shows each star's time limit): the score's digits are the 3 conditions met,
			// UISFightWin names them
			if (System.Array.Exists(conds, c => c.Flag != CommonFlag.eTime))
			{
				MonoSingleton<LocalMng>.Instance.winSFightMap(cost, 100 + (scoreMet(cond2, cost) ? 10 : 0) + (scoreMet(cond3, cost) ? 1 : 0), drops, map == null ? new List<uint>() : map.armsDbids);
				return;
			}
			MonoSingleton<LocalMng>.Instance.winMap(cost, 1 + (scoreMet(cond2, cost) ? 1 : 0) + (scoreMet(cond3, cost) ? 1 : 0), timeLimit(cond3), timeLimit(cond2), drops, map == null ? new List<uint>() : map.armsDbids);
		}

		protected List<Item> killedDrops()
		{
			List<Item> drops = new List<Item>();
			foreach (Unit unit in m_killed)
				foreach (UnitDrop drop in unit.randomDrops())
					drops.Add(drop.item);
			return drops;
		}

		// the seconds a star's condition allows (0: not a time limit)
		protected static int timeLimit(CommonFlagData cond)
		{
			return cond != null && cond.Flag == CommonFlag.eTime ? cond.Count : 0;
		}

		protected virtual void lose()
		{
			MonoSingleton<LocalMng>.Instance.loseMap();
		}
	}
}
