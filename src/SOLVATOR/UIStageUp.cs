/*
 * Shows the result of a stage-up for a DevilInfo: a stage-coloured title, a centred row of stars,
 * five attribute-gain lines and, when there is one, a newly unlocked skill with a detail popup.
 * Callers fill the static option with the new and previous DevilInfo plus a close callback before
 * the UI resets. reset starts DevilShow only when option.devilInfo is set. DevilShow fills
 * everything at once but reveals the title and stars after 0.5 seconds. onClose hides the panel
 * and then invokes option.callbackFun.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GameNet.Protocol;

// 升阶UI
namespace SOLVATOR
{


	[AddComponentMenu("GUISingletons/UIStageUp")]
	public class UIStageUp : IBaseUI<UIStageUp>
    {


	public GameObject m_panelBase;
	public UILabel m_title;
	public UISprite[] m_stars;
	public UILabel[] m_attrLabels;

	public GameObject m_skillPanel;
	public UISprite m_icon;
	public UISprite m_quality;
	public UISprite m_skillIcon;

	public GameObject m_groupSkillView;			// 技能效果rect
	public UILabel m_groupSkillViewTitle;		// 技能标题
	public UILabel m_groupSkillViewLv;			// 技能等级
	public UILabel m_groupSkillViewDesc;			// 技能具体效果

	// 模型界面（ 现已替换为表现3D模型描述
	public PanelModelView m_spriteModelView;
	public UISprite[] m_smvStars;
	public UILabel m_smvTitle;
	// 技能界面
	public GameObject m_smvSkillInfo;
	public UISprite m_smvSkillIcon;
	public UILabel m_smvSkillName;
	public UILabel m_smvSkillDes;
	// 确认按钮
	public UIButton m_smvOKBtn;

	/// <summary>
	/// Getters recompute from the two DevilInfo snapshots, with table lookups, on every read.
	/// </summary>
	public class Option
	{
		public DevilInfo devilInfo = null;
		public DevilInfo oldDevilInfo = null;
		public Action callbackFun = null;

		// get func
		public string name
		{
			get
			{
				if (devilInfo != null)
				{

					DevilInfoTab _dt = MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(devilInfo.baseID);

					return Quality.colorDevil(devilInfo.stage) + _dt.name;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public int starCount
		{
			get
			{
				if (devilInfo != null)
				{
					return devilInfo.star;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Always returns five entries; all stay null unless both infos are set. Each gain is new
		/// minus old, so maxHP 1200 against 1000 gives a green "200".
		/// </summary>
		public string[] AttrUps
		{
			get
			{
				string[] up = new string[5];
				UnitAttrSet oldSet = null;
				UnitAttrSet nowSet = null;
				if (devilInfo != null && oldDevilInfo != null)
				{
					oldSet = oldDevilInfo.attrSet;
					nowSet = devilInfo.attrSet;

					up[0] = "生命属性成长 [00ff00]" + (nowSet.maxHP - oldSet.maxHP);
					up[1] = "攻击属性成长 [00ff00]" + (nowSet.phyDam - oldSet.phyDam);
					up[2] = "防御属性成长 [00ff00]" + (nowSet.phyDef - oldSet.phyDef);
					up[3] = "命中属性成长 [00ff00]" + (nowSet.hitRate - oldSet.hitRate);
					up[4] = "闪避属性成长 [00ff00]" + (nowSet.avoidRate - oldSet.avoidRate);
				}

				return up;
			}
		}

		/// <summary>
		/// Compares the two skill lists slot by slot, up to the old list's length, so the new list
		/// must be at least that long. A slot counts when the new id is larger and the old id has
		/// no table entry or is level 0. It returns the last such new id, or -1 when none
		/// qualifies.
		/// </summary>
		public int skillID
		{
			get
			{
				List<int> nowSkillIDs = new List<int>();
				List<int> oldSkillIDs = new List<int>();
				if (devilInfo != null && oldDevilInfo != null)
				{
					nowSkillIDs = devilInfo.skillIDs;
					oldSkillIDs = oldDevilInfo.skillIDs;
				}
				int retSkillId = -1;
				for (int i = 0, len = oldSkillIDs.Count; i < len; i++)
				{
					if(nowSkillIDs[i] > oldSkillIDs[i])
					{
						// record
                        SkillInfoTab st = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(oldSkillIDs[i]);
						if(st == null || st.level == 0)
						{
							// 记录以前没有的技能
							retSkillId = nowSkillIDs[i];
						}
					}
				}

				return retSkillId;
			}
		}

		public void reset()
		{
			devilInfo = null;
			oldDevilInfo = null;
			callbackFun = null;
		}

		/// <summary>
		/// Shallow copy; both options share the same DevilInfo objects and callback.
		/// </summary>
		public Option clone()
		{
			Option op = new Option();
			op.devilInfo = devilInfo;
			op.oldDevilInfo = oldDevilInfo;
			op.callbackFun = callbackFun;
			return op;
		}
	}

	/// <summary>
	/// Single shared instance read by DevilShow, OnClickSkill and onClose.
	/// </summary>
	public static Option option = new Option();

	protected override void Awake()
    {
		base.Awake();

		regeditSceneReleaseUI(this);
	}

	public override void show(object param1, object param2, object param3)
	{
		// 隐藏解锁
		UIUnlockVoc.simpleHide();

		base.show(param1, param2, param3);
	}

	public override void reset(object param1, object param2, object param3)
	{
		base.reset(param1, param2, param3);

		if(option.devilInfo != null)
		{
			StartCoroutine(DevilShow());
		}
	}

	IEnumerator DevilShow()
	{
		m_panelBase.gameObject.SetActive(true);
		m_spriteModelView.gameObject.SetActive(false);

		m_groupSkillView.SetActive(false);
		m_title.gameObject.SetActive(false);
		m_stars[0].cachedTransform.parent.gameObject.SetActive(false);

		m_title.text = option.name;

		// 星星
		int starCount = option.starCount;
		int startX = 0;

		// Centres stars spaced 36 apart. For 3 stars startX is -36, giving -36, 0, 36. For 4 stars
		// startX is -54, giving -54, -18, 18, 54.
		if (starCount % 2 != 0)
		{   // 奇数
			startX -= (starCount / 2)*36;
		}
		else
		{   // 偶数
			startX -= (starCount / 2)*36 - 18;
		}
		for (int i = 0, len = m_stars.Length; i < len; i++)
		{

			if (i < starCount)
			{
				m_stars[i].gameObject.SetActive(true);
				m_stars[i].cachedTransform.localPosition = new Vector3(startX + i * 36, 0, 0);
			}
			else
			{
				m_stars[i].gameObject.SetActive(false);
			}
		}

		// 属性提升
		string[] attrUps = option.AttrUps;


		// attrUps has five entries, so m_attrLabels must not be longer.
		for (int i = 0, len = m_attrLabels.Length; i < len; i++)
		{
			m_attrLabels[i].text = attrUps[i];
		}

		// 解锁技能？
		if (option.skillID == -1)
		{
			m_skillPanel.gameObject.SetActive(false);
		}
		else
		{
			DevilInfoTab baseInfo = MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(option.devilInfo.baseID);
			// 出现解锁技能
			m_skillPanel.gameObject.SetActive(true);
			m_icon.gameObject.SetActive(true);
			m_icon.spriteName = baseInfo.image;
			 m_quality.spriteName = Quality.iconDevil(option.devilInfo.stage);

			SkillInfoTab skillInfo = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(option.skillID);
			m_skillIcon.spriteName = skillInfo.icon;
		}

		float waitTime = 0.5f;
		yield return new WaitForSeconds(waitTime);
		m_title.gameObject.SetActive(true);
		m_stars[0].cachedTransform.parent.gameObject.SetActive(true);

		// Waits one more frame before ending the coroutine.
		yield return 0;
	}

	public override void hide()
	{
		base.hide();
	}

	public void onClose()
	{
		hide();
		if (option.callbackFun != null)
		{
			option.callbackFun();
		}
	}

	/// <summary>
	/// Opens the popup for the unlocked skill and hides it again if the table has no entry. The
	/// next level is looked up as skillId + 1. At level 0 the text shows "none" for the current
	/// level plus the next level's description, so that entry must exist.
	/// </summary>
	public void OnClickSkill()
	{
		int skillId = option.skillID;

		if (skillId < 0)
		{
			return;
		}

		m_groupSkillView.SetActive(true);

		SkillInfoTab skillInfo = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(skillId);
		if (skillInfo == null)
		{
			m_groupSkillView.SetActive(false);
			return;
		}
		m_groupSkillViewTitle.text = skillInfo.name;
		SkillInfoTab nextSkillInfo = null;
        MonoSingleton<ResTableMng>.Instance.tryGetInfo<SkillInfoTab>(skillId +1, out nextSkillInfo);
		if (skillInfo.level > 0)
		{
			m_groupSkillViewLv.text = string.Format("Lv.{0}", skillInfo.level);

			string desc = "[ffffff]当前等级效果:[00ff00]";
			desc += "\n";
			desc += skillInfo.desc;
			desc += "\n\n";

			desc += "[ffffff]下一等级效果:[00ff00]";
			desc += "\n";
			if (nextSkillInfo != null)
			{
				desc += nextSkillInfo.desc;
			}
			else
			{
				desc += "已经是最高级";
			}
			m_groupSkillViewDesc.text = desc;
		}
		else
		{
			m_groupSkillViewLv.text = "[ff0000]未解锁";
			string desc = "[ffffff]当前等级效果:[00ff00]";
			desc += "\n";
			desc += "[ff0000]无[-]";
			desc += "\n\n";

			desc += "[ffffff]下一等级效果:[00ff00]";
			desc += "\n";
			desc += nextSkillInfo.desc;
			m_groupSkillViewDesc.text = desc;
		}

	}

	public void onClickSkillClose()
	{
		m_groupSkillView.SetActive(false);
	}
}
}
