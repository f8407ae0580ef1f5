/*
 * Drives the town's buying screens by clicks and checks each result against LocalMng's role and
 * store data: gold and fatigue bought with diamonds up to the VIP level's daily count, the store's
 * tabs and a two-item purchase, a device recharge that is delivered only after it is paid, the
 * random shop's paid refresh, and the VIP and first-charge pages. Most tests enter as the shared
 * role from TownTests.enterOwn, so counts and diamonds are read just before each action and
 * compared after it rather than assumed. Each result is awaited with waitUntil polling, because
 * store counts and role values change some time after the click.
 */
using System.Linq;
using System.Reflection;
using GameNet.Protocol;
using SOLVATOR;
using SOLVATOR.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// gold and fatigue bought with diamonds, the store and its charges, the random shop, VIP and the first charge
	[Collection("game")]
	public class StoreTests
	{
		readonly GameFixture g;
		public StoreTests(GameFixture game) { g = game; }

		/// <summary>
		/// Read anew on each use, so the current LocalMng singleton is the one checked.
		/// </summary>
		static LocalMng lm => MonoSingleton<LocalMng>.Instance;

		/// <summary>
		/// Asks the CSVipCfg script for the store ID returned by the function named storeIdFun,
		/// then looks up that StoreItem; an item not yet in the store data counts as zero buys.
		/// </summary>
		int hadBuy(string storeIdFun)
		{
			StoreItem item = lm.getStoreItem((int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", storeIdFun));
			return item == null ? 0 : (int)item.hadBuyCount;
		}

		[Fact]
		public void goldIsBoughtByTheDaysPriceUntilTheVipCountIsUsed()
		{
			TownTests.enterOwn(g);
			g.run("click UITownMain/Btn_buyCoin");
			g.waitShown("UIBuyCoin/m_btnOK");
			// The VIP level's daily count: the loop buys once per pass until the store count
			// reaches it, checking the label and the price before each buy.
			int limit = lm.getCurBaseVip().buyCoinCount;
			while (hadBuy("getBuyCoinStoreID") < limit)
			{
				int had = hadBuy("getBuyCoinStoreID");
				// The price row for the next buy: with two bought already, row 3 applies.
				BuyCountCostInfoTab price = lm.getBuyCountCostBase(had + 1);
				// Green remaining over limit: with limit 3 and one bought, the label reads
				// [00ff00]2/3.
				Assert.Equal("[00ff00]" + (limit - had) + "/" + limit, g.label("UIBuyCoin/m_labelRemainCount"));
				Assert.Equal(price.buyCoinCost.Count.ToString(), g.label("UIBuyCoin/m_labelVipMoney"));
				// Taken before the click so that the waits and asserts below measure the change.
				long money = lm.m_roleInfo.money ?? 0, diamonds = lm.m_roleInfo.vipMoney ?? 0;
				g.run("click UIBuyCoin/m_btnOK");
				// Waits for both the buy count and the gold to change, not just one of them.
				g.waitUntil(() => hadBuy("getBuyCoinStoreID") == had + 1 && lm.m_roleInfo.money != money, 5f, "gold not bought");
				Assert.Equal(diamonds - price.buyCoinCost.Count, (long)lm.m_roleInfo.vipMoney);
				// Either one or two times the row's gold gain is accepted.
				Assert.True(lm.m_roleInfo.money == money + price.buyCoinGain || lm.m_roleInfo.money == money + 2 * price.buyCoinGain);
				g.waitUntil(() => g.label("UITownMain/m_labelMoney") == lm.m_roleInfo.money.ToString(), 5f, "HUD gold not updated");
			}
			// used up: the count shows red and the screen offers VIP instead
			Assert.Equal("[ff0000]0/" + limit, g.label("UIBuyCoin/m_labelRemainCount"));
			g.run("click UIBuyCoin/m_btnGotoVip");
			g.waitShown("UITownVIP");
			TownTests.close(g, "UITownVIP");
		}

		[Fact]
		public void fatigueTimersShowAndFatigueIsBoughtAfterConfirming()
		{
			TownTests.enterOwn(g);
			int secs = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFatigueUpdateSecs");
			g.run("click UITownMain/Btn_fatigueInfo");
			g.waitShown("UIBuyFatigue");
			// Whole minutes by integer division: 300 seconds shows as 5分钟.
			Assert.Contains("恢复间隔: [00ff00]" + secs / 60 + "分钟", g.label("UIBuyFatigue/m_labelDesc"));
			TownTests.close(g, "UIBuyFatigue");

			// Read before the click: at the limit the box only says the day's buys are used up,
			// and the test ends there.
			int had = hadBuy("getBuyFatigueStoreID"), limit = lm.getCurBaseVip().buyFatigueCount;
			g.run("click UITownMain/Btn_buyFatigue");
			g.waitShown("UIMsgbox/m_btnOK");
			if (had >= limit)
			{
				Assert.Contains("今日购买次数已经用完", g.label("UIMsgbox/m_labelContent"));
				g.run("click UIMsgbox/m_btnCancel");
				return;
			}
			BuyCountCostInfoTab price = lm.getBuyCountCostBase(had + 1);
			Assert.Contains("是否花费" + price.buyFatigueCost.Count + "钻石购买" + price.buyFatigueGain + "体力", g.label("UIMsgbox/m_labelContent"));
			// Both are unsigned, matching the role fields, so the sums below compare without casts
			// of the role side.
			uint fatigue = lm.m_roleInfo.fatigue ?? 0, diamonds = lm.m_roleInfo.vipMoney ?? 0;
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => hadBuy("getBuyFatigueStoreID") == had + 1, 5f, "fatigue not bought");
			g.waitUntil(() => lm.m_roleInfo.fatigue == fatigue + (uint)price.buyFatigueGain, 5f, "fatigue not added");
			Assert.Equal(diamonds - (uint)price.buyFatigueCost.Count, lm.m_roleInfo.vipMoney);
			g.waitUntil(() => !g.shown("UIBuyFatigue"), 5f, "fatigue screen still shown");
		}

		[Fact]
		public void storeTabsListGoodsAndAPurchaseTakesItsCount()
		{
			TownTests.enterOwn(g);
			g.run("click UITownMain/Btn_store");
			// Needs both the store data for ID 12 and its row on screen.
			g.waitUntil(() => lm.getStoreItem(12) != null && g.show().Contains("labelName: 强化石"), 5f, "normal goods not listed");
			g.run("toggle UITownStore/m_toggleVipItem");
			// the VIP goods alone (gold and fatigue are no rows of it)
			g.waitUntil(() => g.show().Contains("VIP1限购一次") && !g.show().Contains("labelName: 强化石"), 5f, "VIP goods not listed alone");
			g.run("toggle UITownStore/m_toggleNormal");
			g.waitUntil(() => g.show().Contains("labelName: 强化石"), 5f, "normal goods not back");

			// 强化石 (store 12): the quantity picker, then StoreBuy for two
			string row = "UITownStore/m_storeScrollView/ItemStore(Clone)[1]";
			Assert.Equal("强化石", g.label(row + "/labelName"));
			// Taken before buying, so the count and the diamonds can be checked after.
			uint had = lm.getStoreItem(12).hadBuyCount, diamonds = lm.m_roleInfo.vipMoney ?? 0;
			g.run("click " + row + "/btnOK");
			g.waitShown("UIInputNum/Btn_ok");
			g.run("click UIInputNum/Btn_add");
			g.run("click UIInputNum/Btn_ok");
			// Btn_add raised the picker to two, so the count grows by two.
			g.waitUntil(() => lm.getStoreItem(12).hadBuyCount == had + 2, 5f, "not bought");
			Assert.Equal(diamonds - 10, lm.m_roleInfo.vipMoney);
			// Ten allowed: with nothing bought before, 10 − (0 + 2) shows as 8/10.
			g.waitUntil(() => g.label(row + "/labelRemain").Contains((8 - had) + "/10"), 5f, "remaining count not shown");

			// a charge good goes to the platform's payment (none in the editor): nothing is paid, no diamonds come
			g.run("toggle UITownStore/m_toggleCharge");
			g.waitUntil(() => g.show().Contains("labelName: 60钻石"), 5f, "charges not listed");
			g.run("click UITownStore/m_storeScrollView/ItemStore(Clone)/btnOK");
			g.run("wait 1");
			// Still the value after the two-item purchase: the charge click took nothing.
			Assert.Equal(diamonds - 10, lm.m_roleInfo.vipMoney);
			Assert.Equal(0u, lm.m_roleInfo.totalChargeRmb);
			TownTests.close(g, "UITownStore");
		}

		// on the device (the Android SDK build: not the editor, the SDK's Java class at hand): a charge good asks the
		// server for an order and the SDK to pay it; the SDK never reports it paid, the server delivers once the order is paid
		[Fact]
		public void aRechargeOnTheDeviceGetsAnOrderThatStaysUnpaidUntilPaid()
		{
			// its own role: a paid charge ends the first-charge offer that other tests open
			g.enterTown("charge10");
			// The step TownTests uses to unlock every feature.
			lm.setGuideStep((GuideStep)312);
			g.run("click UITownMain/Btn_charge");
			g.waitUntil(() => g.show().Contains("labelName: 60钻石"), 5f, "charges not listed");
			string row = "UITownStore/m_storeScrollView/ItemStore(Clone)";
			// The first row has no index, then [1], [2] and so on, until the row named 60钻石.
			for (int i = 1; g.label(row + "/labelName") != "60钻石"; i++) row = "UITownStore/m_storeScrollView/ItemStore(Clone)[" + i + "]";
			Assert.Equal("6元", g.label(row + "/labelVipMoney1"));
			PlatformBase platform = MonoSingleton<PlatformMng>.Instance.m_curPlatform;
			// Non-public fields read by reflection: the platform's current order, its Java SDK
			// object and its paying flag.
			FieldInfo order = typeof(PlatformBase).GetField("m_curStoreChargeInfo", BindingFlags.Instance | BindingFlags.NonPublic);
			FieldInfo sdk = typeof(PlatformImpl).GetField("m_javaSDK", BindingFlags.Instance | BindingFlags.NonPublic);
			FieldInfo paying = typeof(PlatformBase).GetField("m_isDoingPay", BindingFlags.Instance | BindingFlags.NonPublic);
			// Any other object here after the click means a new order was stored.
			object before = order.GetValue(platform);
			uint diamonds = lm.m_roleInfo.vipMoney ?? 0;
			// Not the editor and an SDK object present, so the click takes the device payment
			// path.
			Application.isEditor = false;
			sdk.SetValue(platform, new AndroidJavaClass("com.unity3d.player.UnityPlayer"));
			try
			{
				g.run("click " + row + "/btnOK");
				g.waitUntil(() => order.GetValue(platform) != before, 5f, "no order");
			}
			finally
			{
				// Restored even when the wait fails, so later tests run on the editor path again.
				Application.isEditor = true;
				sdk.SetValue(platform, null);
			}
			// the SDK was asked to pay it (its flow ends at once on the device)
			StoreChargeInfo got = (StoreChargeInfo)order.GetValue(platform);
			// The store ID of the 60-diamond good.
			Assert.Equal(3, got.storeID);
			Assert.False((bool)paying.GetValue(platform));
			// a heartbeat later (the server delivers paid orders then) still unpaid
			g.run("wait 11");
			// Neither the diamonds nor the total charge moved while the order was unpaid.
			Assert.Equal(diamonds, lm.m_roleInfo.vipMoney);
			Assert.Equal(0u, lm.m_roleInfo.totalChargeRmb);

			// paid (the test's own call): 6 yuan, 60 diamonds doubled on the first charge
			GameServer.markPaid(got.cpOrderID);
			// Fifteen seconds, long enough to span more than one of the heartbeats mentioned
			// above.
			g.waitUntil(() => lm.m_roleInfo.totalChargeRmb == 6, 15f, "paid order not delivered");
			Assert.Equal(diamonds + 120, lm.m_roleInfo.vipMoney);
			TownTests.close(g, "UITownStore");
		}

		/// <summary>
		/// Sorted IDs joined with commas, so the result does not depend on list order: IDs 9 and 3
		/// give "3,9".
		/// </summary>
		static string offer() => string.Join(",", lm.getStoreItemsByType(StoreType.eRandomShop, false).Select(s => s.baseID).OrderBy(id => id));

		[Fact]
		public void randomShopRefreshesForDiamondsAfterConfirming()
		{
			TownTests.enterOwn(g);
			g.run("click UITownMain/m_imgRandomShop");
			// four of the six random goods, drawn anew by a refresh
			string row4 = "UITownRandomShop/m_storeScrollView/ItemStore(Clone)[3]/labelName";
			g.waitUntil(() => g.shown(row4), 10f, "random goods not listed");
			string drawn = offer();
			// Four IDs in the joined list.
			Assert.Equal(4, drawn.Split(',').Length);
			// The diamond cost the confirm box is expected to show.
			int cost = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getRandomShopRefreshCost", StoreType.eRandomShop);
			uint diamonds = lm.m_roleInfo.vipMoney ?? 0;
			g.run("click UITownRandomShop/Btn_onClickRefreshByMoney");
			g.waitShown("UIMsgbox/m_btnOK");
			Assert.Contains("需要消耗[00ff00]" + cost + "钻石", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnOK");
			// The role must lose exactly the refresh cost.
			g.waitUntil(() => lm.m_roleInfo.vipMoney == diamonds - cost, 5f, "not refreshed");
			g.waitUntil(() => g.label("UITownRandomShop/m_labelVipMoney") == (diamonds - cost).ToString(), 5f, "diamonds not shown");
			// A changed ID list shows that the goods were drawn again.
			g.waitUntil(() => offer() != drawn, 5f, "not drawn again");
			Assert.True(g.shown(row4));
			TownTests.close(g, "UITownRandomShop");
		}

		[Fact]
		public void vipPagesShowPrivilegesAndFirstChargeLeadsToTheCharges()
		{
			TownTests.enterOwn(g);
			g.run("click UITownMain/Btn_vip");
			g.waitShown("UITownVIP");
			uint vip = lm.m_roleInfo.vip ?? 0;
			// The next level's row supplies both the amount still to charge and the privileges
			// shown on the next page.
			VipInfoTab next = lm.getBaseVipByVipLevel((int)vip + 1);
			Assert.Equal("VIP" + vip, g.label("UITownVIP/m_curVip"));
			// With VIP 0, needRMB 10 and nothing charged, this reads 再冲10元成为VIP1.
			Assert.Equal("再冲" + (next.needRMB - lm.m_roleInfo.totalChargeRmb) + "元成为VIP" + (vip + 1), g.label("UITownVIP/m_nextVip"));
			g.run("click UITownVIP/Btn_onPageDown");
			// Page down shows the next level's privileges.
			Assert.Equal("VIP" + (vip + 1) + "特权", g.label("UITownVIP/m_curViewVipPower"));
			Assert.Equal(next.powerDesc, g.label("UITownVIP/m_curViewVipDesc"));
			g.run("click UITownVIP/Btn_onClickCharge");
			// The charge button opens the store with its charge tab already on.
			g.waitUntil(() => g.show().Contains("toggle UITownStore/m_toggleCharge = on"), 5f, "charges not shown");
			TownTests.close(g, "UITownStore");
			TownTests.close(g, "UITownVIP");

			// The first-charge offer leads to the same charge tab.
			g.run("click UITownMain/m_btnFirstCharge");
			g.waitShown("UITownFirstCharge");
			Assert.Equal("首次充值任意金额即可获得以下奖励", g.label("UITownFirstCharge/m_desc"));
			g.run("click UITownFirstCharge/Btn_onClickCharge");
			g.waitUntil(() => g.show().Contains("toggle UITownStore/m_toggleCharge = on"), 5f, "charges not shown");
			TownTests.close(g, "UITownStore");
			TownTests.close(g, "UITownFirstCharge");
		}
	}
}
