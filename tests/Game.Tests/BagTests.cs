using System.Linq;
using GameNet.Protocol;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	[Collection("game")]
	public class BagTests
	{
		readonly GameFixture g;
		public BagTests(GameFixture game) { g = game; }

		static LocalMng local => MonoSingleton<LocalMng>.Instance;
		void dump(string n) { for (int i = 0; i < 30; i++) Boot.frame(); System.IO.File.WriteAllText("/tmp/grow11/" + n + ".txt", g.show() + string.Join("\n", (System.Collections.Generic.List<string>)typeof(d.SGTDebug).GetField("m_listExceptionMsg", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(d.SGTDebug.Instance))); }

		[Fact]
		public void explore()
		{
			if (g.shown("UITownMain") && local.m_roleInfo.name != "bagger1") g.toLogin();
			g.enterTown("bagger1");
			local.setGuideStep((GuideStep)312);
			g.m_server.give("bagger1", 111002, 1);
			g.m_server.give("bagger1", 401001, 3);
			g.m_server.give("bagger1", 800001, 2);
			g.run("click UITownMain/m_imgEquip");
			g.run("toggle UITownPlayer/m_togBagItems/TogBagItems3");
			dump("s1");
			g.run("toggle UITownPlayer/m_togBagItems/TogBagItems1");
			g.run("click UITownPlayer/m_bagItemsPanel/m_scrollView/ItemSlot(Clone)");
			dump("s2");
			try { IBaseUI<UITownPlayer>.Instance.m_itemViewPanel.setData(local.m_roleInfo.vocations[0], local.getBagItemList().items[0], true); }
			catch (System.Exception e) { System.IO.File.WriteAllText("/tmp/grow11/ex.txt", e.ToString()); }
			g.run("click UITownPlayer/m_itemViewPanel/m_btnUse");
			dump("s3");
			g.m_server.grow("bagger1", 5);
			g.run("click UITownPlayer/m_itemViewPanel/m_btnUse");
			dump("s4");
			TownTests.close(g, "UITownPlayer");
			g.run("click UITownMain/m_imgEgg");
			g.run("click UITownEgg/Btn_onClickGoToShop");
			dump("s6");
		}
	}
}
