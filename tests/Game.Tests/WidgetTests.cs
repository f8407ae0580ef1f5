using System;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// issue 14: the shared widgets, opened as their callers open them, read through the host's `show`
	[Collection("game")]
	public class WidgetTests
	{
		readonly GameFixture g;
		public WidgetTests(GameFixture game) { g = game; UnityEngine.Engine.log = new System.IO.StreamWriter("/tmp/j14/log.txt", true) { AutoFlush = true }; }

		void frames(float seconds) => g.run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

		// S1: the answer comes by button, or by the countdown when nobody answers
		[Fact]
		public void messageBoxAnswersByButtonOrCountdown()
		{
			g.enterTown();
			bool? answer = null;
			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
			UIMsgbox.option.strContent = "确定离开吗";
			UIMsgbox.option.callbackDelegate = (ok, param) => answer = ok;
			IBaseUI<UIMsgbox>.simpleShow();
			Assert.Equal("确定离开吗", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnCancel");
			Assert.False(answer);
			Assert.False(g.shown("UIMsgbox"));

			answer = null;
			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
			UIMsgbox.option.fCountdown = 1f;
			UIMsgbox.option.callbackDelegate = (ok, param) => answer = ok;
			IBaseUI<UIMsgbox>.simpleShow();
			frames(0.1f);
			Assert.Equal("确  定(1)", g.label("UIMsgbox/m_btnOK/Label"));
			g.waitUntil(() => answer != null, 3, "no countdown answer");
			Assert.True(answer);
		}

		// T65: the town's home button, then about: the text the update host serves
		[Fact]
		public void aboutPageShowsTheHostText()
		{
			g.enterTown();
			g.run("click UITownMain/m_btnHome");
			g.run("click UITownSystem/Btn_about");
			g.waitUntil(() => g.label("UITownAbout/m_labelDesc") != "", 5, "no about text");
			Assert.StartsWith("本地测试版", g.label("UITownAbout/m_labelDesc"));
			IBaseUI<UITownAbout>.simpleHide();
		}

		// S3, S22, S20: a toast that fades, the level-up message with the next unlock, the new skill for 3 s
		[Fact]
		public void toastLevelUpAndNewSkillShowAndGo()
		{
			g.enterTown();
			UILabel tip = IBaseUI<UIFloatMng>.Instance.genTopTip("金币不足").attachLabel;
			Assert.Contains(": 金币不足\n", g.show());
			IBaseUI<UILevelUp>.simpleShow(1);
			string[] next = MonoSingleton<LocalMng>.Instance.getNextGuildInfo(1);
			Assert.Contains("又升级了", g.label("UILevelUp/m_txtTips"));
			Assert.Contains("[00ff00]" + next[0] + "[-]级", g.label("UILevelUp/m_txtTips"));
			IBaseUI<UIUnlockSkill>.simpleShow((int)Vocation.warrior, 1100);
			Assert.Equal("旋风斩", g.label("UIUnlockSkill/m_labelSkillName"));
			g.waitUntil(() => !g.shown("UIUnlockSkill"), 5, "skill stays");
			g.waitUntil(() => tip == null || tip.cachedTransform.localPosition.x == 9999f, 8, "toast stays");
			Assert.False(g.shown("UILevelUp"));
			Assert.False(g.shown("UIUnlockSkill"));
		}

		// S6, S17: the fade calls back at black and at its end; the story runs its lines and calls back at the end
		[Fact]
		public void fadeAndStoryCallBack()
		{
			g.enterTown();
			bool black = false, faded = false, told = false;
			IBaseUI<UIBlackFade>.simpleShow((Action)(() => black = true), (Action)(() => faded = true), 0.5f);
			g.waitUntil(() => faded, 3, "no fade end");
			Assert.True(black);
			Assert.False(g.shown("UIBlackFade"));

			IBaseUI<UIStory>.simpleShow(1006, (Action)(() => told = true));
			g.run("click UIStory/m_nextBtn");
			frames(0.1f);
			Assert.Equal("欢迎来到星城", g.label("UIStory/m_content"));
			Assert.EndsWith("村长", g.label("UIStory/m_title"));
			g.waitUntil(() =>
			{
				if (g.shown("UIStory/m_nextBtn")) g.run("click UIStory/m_nextBtn");
				return told;
			}, 10, "story did not end");
		}

		class Receiver : MonoBehaviour
		{
			public object[] m_got;
			public void onNum(object[] got) { m_got = got; }
		}

		// S2, S8: the picker keeps the count in range, prices it red beyond the player's money and answers count and item
		[Fact]
		public void quantityPickerClampsPricesAndAnswers()
		{
			g.enterTown();
			int money = (int)MonoSingleton<LocalMng>.Instance.m_roleInfo.money;
			Receiver receiver = new GameObject("receiver").AddComponent<Receiver>();
			UIInputNum.option.reset();
			UIInputNum.option.viewItem = new Item { baseID = 111001, curCount = 1 };
			UIInputNum.option.singlePrice = new CommonFlagData { ID = (int)CommonFlag.eCoin, Count = money / 2 + 1 };
			UIInputNum.option.compareMoney = true;
			UIInputNum.option.maxNum = 5;
			UIInputNum.option.callbackObj = receiver.gameObject;
			UIInputNum.option.callbackFun = "onNum";
			IBaseUI<UIInputNum>.simpleShow();
			Assert.Equal((money / 2 + 1).ToString(), g.label("UIInputNum/m_labelSinglePrice"));
			Assert.Equal((money / 2 + 1).ToString(), g.label("UIInputNum/m_labelWholePrice"));
			g.run("click UIInputNum/Btn_add");
			Assert.Equal("[ff0000]" + (money / 2 + 1) * 2, g.label("UIInputNum/m_labelWholePrice"));
			g.run("type UIInputNum/m_inputNum 99");
			Assert.Equal("5", g.show().Contains("UIInputNum/m_inputNum = 5\n") ? "5" : g.show());
			g.run("click UIInputNum/Btn_ok");
			Assert.Equal(5, receiver.m_got[1]);
			Assert.Equal(111001, ((Item)receiver.m_got[0]).baseID);
			UnityEngine.Object.Destroy(receiver.gameObject);
		}
	}
}
