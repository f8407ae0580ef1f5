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
		void dump(string n) { for (int i = 0; i < 30; i++) Boot.frame(); System.IO.File.WriteAllText("/tmp/grow11/" + n + ".txt", g.show()); }

		[Fact]
		public void explore()
		{
			if (g.shown("UITownMain") && local.m_roleInfo.name != "bagger1") g.toLogin();
			g.enterTown("bagger1");
			local.setGuideStep((GuideStep)312);
			g.m_server.give("bagger1", 111002, 1);
			g.m_server.give("bagger1", 401001, 3);
			g.run("click UITownMain/m_imgEquip");
			dump("s1");
			g.run("click UITownPlayer/m_equipsPanel/Slots/Slot1");
			dump("s2");
			g.run("click UITownPlayer/Btn_onCloseByMask");
			g.run("click UITownPlayer/Btn_onClickAttrView");
			dump("s3");
			g.run("click UITownPlayer/Btn_onCloseByMask");
			g.run("toggle UITownPlayer/m_togBagItems/TogBagItems2");
			dump("s4");
		}
	}
}
