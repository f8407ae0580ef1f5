using SOLVATOR;
using Xunit;
namespace Game.Tests
{
	[Collection("game")]
	public class J14Probe
	{
		readonly GameFixture g;
		public J14Probe(GameFixture game) { g = game; }
		[Fact]
		public void probe()
		{
			g.enterTown();
			var w = new System.IO.StringWriter();
			UnityEngine.Engine.log = w;
			Item it = new Item { baseID = 300001, curCount = 3 };
			IBaseUI<UIGotItemTip>.simpleShow(new System.Collections.Generic.List<Item> { it });
			w.WriteLine(g.run("click UIGotItemTip/m_itemScrollView/ItemGotTip(Clone)/slotView"));
			var slot = IBaseUI<UIGotItemTip>.Instance.GetComponentInChildren<ItemSlot>();
			w.WriteLine("cb " + (slot.callBackObj != null) + " base " + (slot.itemBase != null) + " has " + IBaseUI<UIShow>.HasInstance + " shown " + IBaseUI<UIShow>.isSimpleShow());
			System.IO.File.WriteAllText("/tmp/j14/probe.txt", w + g.show());
		}
	}
}
