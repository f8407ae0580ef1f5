using System;
using System.Collections.Generic;
using System.Linq;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the shared widgets, opened as their callers open them, read through the host's `show`
	[Collection("game")]
	public class WidgetTests
	{
		readonly GameFixture g;
		public WidgetTests(GameFixture game) { g = game; }

		void frames(float seconds) => g.run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

		// the answer comes by button, or by the countdown when nobody answers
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

		// the town's home button, then about: the text the update host serves
		[Fact]
		public void aboutPageShowsTheHostText()
		{
			g.enterTown();
			g.run("click UITownMain/m_btnHome");
			g.run("click UITownSystem/Btn_about");
			g.waitUntil(() => g.label("UITownAbout/m_labelDesc") != "", 5, "no about text");
			Assert.StartsWith("本地测试版", g.label("UITownAbout/m_labelDesc"));
			// "more" asks the platform (none in the editor); the close button leaves
			g.run("click UITownAbout/Btn_more");
			g.run("click UITownAbout/Panel_base/Btn_close");
			Assert.False(g.shown("UITownAbout"));
		}

		// a toast that fades, the level-up message with the next unlock, the new skill for 3 s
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

		// the fade calls back at black and at its end; the story runs its lines and calls back at the end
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

		// the picker keeps the count in range, prices it red beyond the player's money and answers count and item
		[Fact]
		public void quantityPickerClampsPricesAndAnswers()
		{
			g.enterTown();
			int money = (int)MonoSingleton<LocalMng>.Instance.m_roleInfo.money;
			Receiver receiver = new GameObject("receiver").AddComponent<Receiver>();
			UIInputNum.option.reset();
			UIInputNum.option.viewItem = new Item { baseID = 711001, curCount = 1 };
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
			Assert.Contains("UIInputNum/m_inputNum = 5\n", g.show());
			g.run("click UIInputNum/Btn_ok");
			Assert.Equal(5, receiver.m_got[1]);
			Assert.Equal(711001, ((Item)receiver.m_got[0]).baseID);
			UnityEngine.Object.Destroy(receiver.gameObject);
		}
	
		// the loot list names each item; equipment gets its equip button, which takes the row away; a slot opens the item popup
		[Fact]
		public void lootListEquipsAndShowsItems()
		{
			g.enterTown();
			List<Item> got = new List<Item> { new Item { baseID = 711001, curCount = 1 }, new Item { baseID = 100001, curCount = 3 } };
			IBaseUI<UIGotItemTip>.simpleShow(got);
			string row = "UIGotItemTip/m_itemScrollView/ItemGotTip(Clone)";
			Assert.Equal("铁剑", g.label(row + "/labelName"));
			Assert.Equal("x3", g.label(row + "[1]/labelNum"));
			Assert.False(g.shown(row + "[1]/btnEquip"));
			g.run("click " + row + "[1]/slotView");
			Assert.Equal("生命药水", g.label("UIShow/m_itemShowPanel1/m_labelName"));
			g.run("click UIShow/m_itemShowPanel1/m_btnClose");
			g.waitUntil(() => !g.shown("UIShow"), 5f, "item detail not closed");
			g.run("click " + row + "/btnEquip");
			Assert.Equal("生命药水", g.label(row + "/labelName"));
			Assert.False(g.shown(row + "[1]/labelName"));
			IBaseUI<UIGotItemTip>.simpleHide();
		}
	
		// a scene change shows the loading screen with a tip of the table; the new scene's entry takes it away
		[Fact]
		public void loadingScreenShowsATipUntilTheSceneRuns()
		{
			g.enterTown();
			MonoSingleton<SceneMng>.Instance.returnLoginScene();
			g.waitShown("UILoading", 5);
			Assert.Contains(g.label("UILoading/m_tipText"), UILoading.s_listTip);
			g.waitShown("UILogin", 10);
			Assert.False(g.shown("UILoading"));
			g.enterTown();
		}

		// the unlocked function flies to its town button, then calls back; the new hero waits for its close, then the next one shows
		[Fact]
		public void unlockShowcasesCallBackInTurn()
		{
			g.enterTown();
			bool flown = false;
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgSkill, (Action)(() => flown = true));
			g.waitUntil(() => flown, 6, "function not unlocked");
			Assert.False(g.shown("UIUnlockFunction"));

			int closed = 0;
			UIUnlockVoc.option.reset();
			UIUnlockVoc.option.vocation = Vocation.assassin;
			UIUnlockVoc.option.callbackFun = () => closed++;
			IBaseUI<UIUnlockVoc>.simpleShow();
			UIUnlockVoc.option = new UIUnlockVoc.Option { spriteID = 1, callbackFun = () => closed++ };
			IBaseUI<UIUnlockVoc>.simpleShow();
			g.waitShown("UIUnlockVoc/m_btnClose", 6);
			Assert.Equal("你解救了伙伴[ffff00]" + VocationData.staticName(Vocation.assassin), g.label("UIUnlockVoc/m_title"));
			g.run("click UIUnlockVoc/m_btnClose");
			Assert.Equal(1, closed);
			g.waitShown("UIUnlockVoc/m_btnClose", 6);
			Assert.Equal("你召唤了精灵" + MonoSingleton<ResTableMng>.Instance.getInfo<SpriteStageInfoTab>(1).name, g.label("UIUnlockVoc/m_title"));
			g.run("click UIUnlockVoc/m_btnClose");
			Assert.Equal(2, closed);
			Assert.False(g.shown("UIUnlockVoc"));
		}
	
		class DropReceiver : MonoBehaviour
		{
			public ItemDragDrop[] m_got;
			public void onDropped(ItemDragDrop[] got) { m_got = got; }
		}

		class SlotReceiver : MonoBehaviour
		{
			public List<string> m_calls = new List<string>();
			public void onShow(ItemSlot slot) { m_calls.Add("show " + slot.item.baseID); }
			public void onClick(ItemSlot slot) { m_calls.Add("click " + slot.item.baseID); }
			public void onHide(ItemSlot slot) { m_calls.Add("hide " + slot.item.baseID); }
		}

		// a script's grid rows (GridDynItemSlot made by its keyword): each fills an item cell and calls back when shown,
		// clicked and cleared
		[Fact]
		public void scriptGridRowsShowClickAndHideTheirItems()
		{
			g.enterTown();
			SlotReceiver receiver = new GameObject("receiver").AddComponent<SlotReceiver>();
			UIGridDyn grid = new GameObject("grid").AddComponent<UIGridDyn>();
			grid.transform.parent = MonoSingleton<Main>.Instance.m_uiRoot.transform;
			grid.m_itemPrefabName = "ItemSlot";
			foreach (int id in new[] { 711001, 100001 })
				grid.AddItem(id.ToString(), (UIGridDyn.IDynItem)B.Q.afm.New("GridDynItemSlot", new Item { baseID = id, curCount = 3 }, 10, false, receiver.gameObject, "onClick", "onShow", "onHide").value);
			Assert.Equal(new[] { "show 711001", "show 100001" }, receiver.m_calls);
			ItemSlot second = grid.transform.GetChild(1).GetComponent<ItemSlot>();
			Assert.Equal("3", second.num.text);
			Assert.Equal(11, second.bg.depth);
			g.run("click grid/ItemSlot(Clone)[1]");
			Assert.Equal("click 100001", receiver.m_calls[2]);
			grid.Clear();
			Assert.Equal(new[] { "hide 711001", "hide 100001" }, receiver.m_calls.Skip(3));
			UnityEngine.Object.Destroy(receiver.gameObject);
			UnityEngine.Object.Destroy(grid.gameObject);
		}

		// a dragged icon follows the finger; dropped on a slot that accepts its group, the dragged one's receiver gets both
		[Fact]
		public void draggedIconDropsOnAnAcceptingSlot()
		{
			g.enterTown();
			DropReceiver receiver = new GameObject("receiver").AddComponent<DropReceiver>();
			GameObject from = new GameObject("from", typeof(UISprite));
			from.GetComponent<UISprite>().spriteName = "devil1";
			ItemDragDrop source = from.AddComponent<ItemDragDrop>();
			source.group = 1;
			source.acceptGroups = new int[0];
			source.callbackObj = receiver.gameObject;
			source.callbackFun = "onDropped";
			ItemDragDrop target = new GameObject("to", typeof(UISprite)).AddComponent<ItemDragDrop>();
			target.group = 2;
			target.acceptGroups = new[] { 1 };

			UICamera.currentTouch = new UICamera.MouseOrTouch { pos = new Vector2(100f, 100f) };
			UICamera.Notify(from, "OnDrag", new Vector2(5f, 5f));
			UICamera.currentTouch = null;
			Assert.True(g.shown("UIDragDropMng"));
			Assert.Equal("devil1", IBaseUI<UIDragDropMng>.Instance.m_dragIcon.spriteName);
			UICamera.Notify(from, "OnDrop", target.gameObject);
			Assert.Null(receiver.m_got);
			UICamera.Notify(target.gameObject, "OnDrop", from);
			Assert.Same(source, receiver.m_got[0]);
			Assert.Same(target, receiver.m_got[1]);
			IBaseUI<UIDragDropMng>.simpleHide();
			foreach (Component c in new Component[] { receiver, source, target }) UnityEngine.Object.Destroy(c.gameObject);
		}
	
		// a unit shown with HP and name gets a bar (the fights' bars back in the pool, off the screen), a name and its
		// title over its head, fight numbers float up; hidden, they go back
		[Fact]
		public void unitOverheadBarNameTitleAndNumbers()
		{
			g.enterTown();
			Unit player = MonoSingleton<SceneCamera>.Instance.AttachUnit;
			player.m_guiShowHP = true;
			player.m_guiShowName = true;
			player.m_title = "title1";
			g.run("wait 0.2");
			UISlider bar = IBaseUI<UIFloatMng>.Instance.GetComponentsInChildren<UISlider>().Single(s => s.gameObject.activeSelf && s.name != "m_prefabBarHP" && s.cachedTransform.localPosition.x != 9999f);
			Assert.Equal((float)player.FinalAttrSet.curHP / player.FinalAttrSet.maxHP, bar.value);
			Assert.Contains(": " + player.gameObject.name + "\n", g.show());
			Assert.Contains(IBaseUI<UIFloatMng>.Instance.GetComponentsInChildren<UISprite>(), s => s.spriteName == "title1");
			Assert.Equal("50", player.guiRecoverHPFloatText(50).attachLabel.text);
			player.m_guiShowHP = false;
			player.m_guiShowName = false;
			player.m_title = null;
			g.run("wait 0.2");
			Assert.Equal(9999f, bar.cachedTransform.localPosition.x);
		}
	
		// a clicked item link in a label opens the item popup of the item it carries
		[Fact]
		public void itemLinkInALabelOpensTheItem()
		{
			g.enterTown();
			GameObject go = new GameObject("link", typeof(UILabel));
			go.GetComponent<UILabel>().text = "[url=" + (int)HT.CHAT_LINK_ITEM_INFO_NO_MAP + "@" + new Item { baseID = 100001, curCount = 1 }.ToString() + "]生命药水[/url]";
			go.AddComponent<Hypertext>();
			UICamera.lastWorldPosition = go.transform.position;
			UICamera.Notify(go, "OnClick", null);
			Assert.Equal("生命药水", g.label("UIShow/m_itemShowPanel1/m_labelName"));
			IBaseUI<UIShow>.simpleHide();
			UnityEngine.Object.Destroy(go);
		}
	}
}
