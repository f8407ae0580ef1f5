/*
 * UI tests of the character screen, bag, egg and social screens, driven through the shared
 * GameFixture. Each test first calls enter to be in town as its own account, then clicks or
 * toggles widgets by their hierarchy path, waits for panels or conditions, and compares labels
 * with the client's LocalMng state and the resource tables. Server-side changes (items given,
 * roles grown) arrive asynchronously, so the tests wait on the client state instead of reading it
 * at once. Helpers find generated widgets by matching the text dump from show() with regular
 * expressions.
 */
using System.Linq;
using System.Text.RegularExpressions;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// the character screen, the bag and its power evaluation, an egg embedded, a friend dueled and deleted
	[Collection("game")]
	public class BagTests
	{
		/// <summary>
		/// Fixture passed in by xUnit for the "game" collection; test classes in one collection
		/// don't run in parallel, so they can share the one game client.
		/// </summary>
		readonly GameFixture g;
		public BagTests(GameFixture game) { g = game; }

		static LocalMng local => MonoSingleton<LocalMng>.Instance;
		/// <summary>
		/// The first of the role's vocations, read afresh on each call so that changes after a
		/// server reply are seen.
		/// </summary>
		static VocationData hero() => local.m_roleInfo.vocations[0];

		// the town as the account's own role (at the level the server grew it to, if above 1), every feature open
		void enter(string account, int level = 1)
		{
			// A town shown for another role is left through the login screen first; this relies on
			// the role's name being the account name.
			if (g.shown("UITownMain") && local.m_roleInfo.name != account) g.toLogin();
			if (level > 1) g.enterTownGrown(account, level);
			else g.enterTown(account);
			// Ten frames let the town settle before checking for a level-up dialog, which would
			// otherwise cover the town's buttons.
			for (int i = 0; i < 10; i++) Boot.frame();
			if (g.shown("UILevelUp")) TownTests.close(g, "UILevelUp");
			local.setGuideStep((GuideStep)312);
		}

		// the first button shown whose path starts and ends so ("" if none)
		string button(string start, string end)
		{
			// The dump lists each button as a line "button <path>"; start and end are escaped so
			// characters such as the parentheses and brackets in "ItemSlot(Clone)[1]" match
			// literally, and [^\n]* keeps the match within one line. Group 1 is the path without
			// the "button " prefix.
			Match m = Regex.Match(g.show(), "button (" + Regex.Escape(start) + "[^\n]*" + Regex.Escape(end) + ")\n");
			return m.Success ? m.Groups[1].Value : "";
		}

		// the hero's level, power and worn equipment with the power its attributes give; where to get the next
		// weapon (its map locked below its level); the attribute sheet
		[Fact]
		public void characterEquipmentAttributesAndWhereToGetMore()
		{
			enter("viewer1");
			g.run("click UITownMain/m_imgEquip");
			g.waitShown("UITownPlayer/m_power");
			VocationData voc = hero();
			Assert.Equal("Lv." + local.m_roleInfo.level + " " + local.m_roleInfo.formatName, g.label("UITownPlayer/m_name"));
			Assert.Equal("战斗力: " + voc.power, g.label("UITownPlayer/m_power"));

			// Slot1 is the weapon slot, the vocation's equips[0].
			g.run("click UITownPlayer/m_equipsPanel/Slots/Slot1");
			Item weapon = voc.equips[0];
			Assert.True(weapon.power > 0);
			Assert.Equal(weapon.name, g.label("UITownPlayer/m_equipStrPanel/m_labelViewItemName"));
			Assert.Equal("战斗力 " + weapon.power, g.label("UITownPlayer/m_equipStrPanel/m_labelViewItemPower"));
			// The next weapon comes from the script function the source panel also uses, so the
			// test expects the same item and map without computing them itself.
			Item next = (Item)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSItemSource", "weapon", voc, weapon);
			SceneInfoTab map = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(next.itemBase.checkSourceMapID(next.quality, 1, true));
			Assert.Equal(next.name, g.label("UITownPlayer/m_itemSourcePanel/m_labelName"));
			Assert.Equal("获取途径: " + map.name, g.label("UITownPlayer/m_itemSourcePanel/m_labelSource"));
			g.run("click UITownPlayer/m_itemSourcePanel/Btn_go");
			// The whole dump is searched, so the level message may be in any widget.
			Assert.Contains("需要角色等级: " + map.needLevel, g.show());

			g.run("click UITownPlayer/Btn_onCloseByMask");
			g.run("click UITownPlayer/Btn_onClickAttrView");
			// The label holds the two characters backslash and n between lines, not newlines, so
			// it is split on that text; index 0 is max HP, 1 physical damage and 12 the power.
			string[] values = g.label("UITownPlayer/m_attrViewPanel/m_labelAttrDescRight").Split("\\n");
			Assert.Equal("[00ff00]" + voc.attrSet.maxHP, values[0]);
			Assert.Equal("[00ff00]" + voc.attrSet.phyDam, values[1]);
			Assert.Equal("[ffff00]" + voc.power, values[12]);
			TownTests.close(g, "UITownPlayer");
		}

		// a better weapon got is recommended; the bag filtered (devil stones, equipment, then all), the weapon inspected beside
		// the worn one, then worn: the power rises, the old one goes to the bag
		[Fact]
		public void bagFilterInspectAndWearABetterWeapon()
		{
			enter("wearer5", 5);
			// One sword and two devil stones; the wait is needed because the server's items reach
			// the bag asynchronously.
			g.m_server.give("wearer5", 711002, 1);
			g.m_server.give("wearer5", 800001, 2);
			g.waitUntil(() => local.getBagItemCountByID(711002) == 1 && local.getBagItemCountByID(800001) == 2, 5f, "items not in the bag");
			// 0 here, and -1 once the sword is worn, so the value is the index of a vocation with
			// a better equipment to wear, or -1 for none.
			Assert.Equal(0, local.hasRecommendEquipVocation());

			g.run("click UITownMain/m_imgEquip");
			g.waitShown("UITownPlayer/m_bagItemsPanel/m_labelCount");
			g.run("toggle UITownPlayer/m_togBagItems/TogBagItems3");
			// Counts are slots used out of 100: the two stones stack in one slot (its num shows
			// 2), the equipment filter holds the sword alone since the worn weapon is not in the
			// bag, and all items give 2/100.
			Assert.Equal("1/100", g.label("UITownPlayer/m_bagItemsPanel/m_labelCount"));
			Assert.Equal("2", g.label("UITownPlayer/m_bagItemsPanel/m_scrollView/ItemSlot(Clone)/num"));
			g.run("toggle UITownPlayer/m_togBagItems/TogBagItems2");
			Assert.Equal("1/100", g.label("UITownPlayer/m_bagItemsPanel/m_labelCount"));
			g.run("toggle UITownPlayer/m_togBagItems/TogBagItems1");
			Assert.Equal("2/100", g.label("UITownPlayer/m_bagItemsPanel/m_labelCount"));

			// Slot paths follow bag order, the all-items filter being the last one toggled: the
			// first clone has no suffix, later ones an index, e.g. at 1 gives
			// "ItemSlot(Clone)[1]".
			int at = local.getBagItemList().items.FindIndex(it => it.baseID == 711002);
			Item sword = local.getBagItemList().items[at], worn = hero().equips[0];
			g.run("click UITownPlayer/m_bagItemsPanel/m_scrollView/ItemSlot(Clone)" + (at == 0 ? "" : "[" + at + "]"));
			Assert.Equal("精良铁剑", g.label("UITownPlayer/m_itemViewPanel/m_itemShow/m_labelName"));
			Assert.Equal("战斗力 " + sword.power, g.label("UITownPlayer/m_itemViewPanel/m_itemShow/m_labelPower"));
			Assert.Equal(worn.name, g.label("UITownPlayer/m_equipStrPanel/m_labelViewItemName"));
			Assert.True(sword.power > worn.power);

			// Power before wearing, to show the rise once the server has swapped the weapon.
			int power = hero().power;
			g.run("click UITownPlayer/m_itemViewPanel/m_btnUse");
			// Both conditions together: the sword in the weapon slot and the old weapon back in
			// the bag.
			g.waitUntil(() => hero().equips[0].baseID == 711002 && local.getBagItemCountByID(worn.baseID) == 1, 5f, "weapon not worn");
			Assert.True(hero().power > power);
			g.waitUntil(() => g.label("UITownPlayer/m_power") == "战斗力: " + hero().power, 5f, "new power not shown");
			Assert.Equal(-1, local.hasRecommendEquipVocation());
			TownTests.close(g, "UITownPlayer");
		}

		// without the egg's gem, the egg screen's store sells it; bought, the egg is embedded (its card closes)
		[Fact]
		public void eggEmbeddedWithAGemFromTheStore()
		{
			enter("viewer1");
			Egg egg = local.m_roleInfo.eggs.Find(e => e.pos == 1);
			// The egg's data names the gem it needs, with its ID, count and name.
			CommonFlagData gem = egg.getEggData();
			Assert.False(egg.isEmbeded);
			g.run("click UITownMain/m_imgEgg");
			g.waitShown("UITownEgg/Btn_onClickGoToShop");
			g.run("click UITownEgg/Btn_onClickGoToShop");
			// First throws if the normal store has no entry for the gem, failing the test there.
			StoreInfoTab good = MonoSingleton<ResTableMng>.Instance.getTable<StoreInfoTab>().Values.First(s => s.storeType == StoreType.eNormal && s.TempItem.baseID == gem.ID);
			string row = "";
			// The predicate also stores the row's path: the label line "label  <row>/labelName:
			// <gem name>" gives the ItemStore clone path with its optional index, needed to click
			// that row's buy button.
			g.waitUntil(() => local.getStoreItem(good.id) != null && (row = Regex.Match(g.show(), @"label  (UITownStore/m_storeScrollView/ItemStore\(Clone\)(\[\d+\])?)/labelName: " + gem.Name + "\n").Groups[1].Value) != "", 5f, "gem not sold");
			uint money = local.m_roleInfo.money.Value;
			g.run("click " + row + "/btnOK");
			g.waitShown("UIInputNum/Btn_ok");
			// The amount box starts at 1, so Count - 1 clicks reach the gem count; e.g. a count of
			// 3 needs two clicks.
			for (int i = 1; i < gem.Count; i++) g.run("click UIInputNum/Btn_add");
			g.run("click UIInputNum/Btn_ok");
			g.waitUntil(() => local.getBagItemCountByID(gem.ID) == gem.Count, 5f, "gem not bought");
			// The price is the unit price times the count, e.g. 3 gems at 100 take 300 off the
			// money read before buying.
			Assert.Equal(money - (uint)(good.singlePrice.Count * gem.Count), local.m_roleInfo.money);
			TownTests.close(g, "UITownStore");

			g.run("click UITownMain/m_imgEgg");
			g.run("click UITownEgg/m_btnEggs/BtnEggs1");
			g.waitShown("UITownEgg/m_eggShowPanel/General/m_es_btnEmbed");
			g.run("click UITownEgg/m_eggShowPanel/General/m_es_btnEmbed");
			g.waitUntil(() => local.m_roleInfo.eggs.Find(e => e.pos == 1).isEmbeded, 5f, "egg not embedded");
			// Embedding uses up every gem bought.
			Assert.Equal(0, local.getBagItemCountByID(gem.ID));
			// the board back, the egg's card gone
			g.waitUntil(() => !g.show().Contains("/m_es_"), 5f, "the egg's card stayed");
			TownTests.close(g, "UITownEgg");
		}

		// a friend dueled (the duel scene, left as lost) and then deleted from the player menu
		[Fact]
		public void friendDuelThenDelete()
		{
			enter("viewer1");
			g.run("click UITownMain/m_imgSocial");
			g.waitShown("UITownSocial/m_labelFriendCount");
			// A friend is added only when there is none, so repeated runs reuse an existing
			// friend.
			if (local.getSocialInfoCount() == 0)
			{
				g.run("click UITownSocial/Btn_onClickRecommend");
				string add = "";
				// The recommendation list may arrive some frames later, so it is polled for up to
				// 30 frames.
				for (int i = 0; i < 30 && (add = button("UITownSocial/m_groupRecommends/m_gridRecommends/", "/btnAddFriend")) == ""; i++) Boot.frame();
				if (add == "")
				{
					// no other role yet: one made
					enter("viewfoe1");
					enter("viewer1");
					g.run("click UITownMain/m_imgSocial");
					g.run("click UITownSocial/Btn_onClickRecommend");
					g.waitUntil(() => (add = button("UITownSocial/m_groupRecommends/m_gridRecommends/", "/btnAddFriend")) != "", 5f, "no recommended player");
				}
				g.run("click " + add);
				g.waitUntil(() => local.getSocialInfoCount() == 1, 5f, "friend not added");
			}
			// Friend count before the deletion, which must drop by one.
			int friends = local.getSocialInfoCount();
			g.run("click UITownSocial/Btn_onClickFriends");
			string solo = "";
			g.waitUntil(() => (solo = button("UITownSocial/m_groupFriends/m_gridFriends/", "/btnSolo")) != "", 5f, "no friend shown");
			g.run("click " + solo);
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == SceneMng.SocialSoloSceneID, 20f, "duel not loaded");
			g.leaveFight();

			g.run("click UITownMain/m_imgSocial");
			g.run("click UITownSocial/Btn_onClickFriends");
			string info = "";
			g.waitUntil(() => (info = button("UITownSocial/m_groupFriends/m_gridFriends/", "/btnInfo")) != "", 5f, "no friend shown");
			g.run("click " + info);
			g.waitShown("UIPlayerMenu/Menu2");
			// The label is checked first, so that a changed menu order does not click another
			// action.
			Assert.Equal("删除好友", g.label("UIPlayerMenu/Menu2/Label"));
			g.run("click UIPlayerMenu/Menu2");
			g.waitUntil(() => local.getSocialInfoCount() == friends - 1, 5f, "friend not deleted");
			// The count label follows the local count, e.g. "好友 0" after deleting the only friend.
			g.waitUntil(() => g.label("UITownSocial/m_labelFriendCount") == "好友 " + (friends - 1), 5f, "count not shown");
			TownTests.close(g, "UITownSocial");
		}
	}
}
