using System.IO;
using GameNet.Protocol;
using SOLVATOR;
using Xunit;
namespace Game.Tests
{
	// jobs11's exploration (removed before the end): commands from /tmp/j11/live
	[Collection("game")]
	public class Jobs11Scratch
	{
		readonly GameFixture g;
		public Jobs11Scratch(GameFixture game) { g = game; }
		[Fact]
		public void scratch()
		{
			if (!File.Exists("/tmp/j11/live")) return;
			StreamWriter log = new StreamWriter("/tmp/j11/console.log") { AutoFlush = true };
			System.Console.SetOut(log); System.Console.SetError(log); UnityEngine.Engine.log = log;
			g.enterTown();
			using (StreamReader r = new StreamReader("/tmp/j11/tfifo"))
			{
				string line;
				while ((line = r.ReadLine()) != null && line != "end")
				{
					string o = "> " + line + "\n";
					try
					{
						if (line == "show") o += g.show();
						else if (line.StartsWith("unlock"))
						{
							RoleInfo ri = MonoSingleton<LocalMng>.Instance.m_roleInfo;
							ri.guideStep = 312; ri.level = 40;
							MonoSingleton<LocalMng>.Instance.sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
						}
						else if (line == "state")
						{
							RoleInfo ri = MonoSingleton<LocalMng>.Instance.m_roleInfo;
							o += "money " + ri.money + " vip " + ri.vipMoney + " lv " + ri.level + "\n";
							foreach (VocationData v in ri.vocations)
							{
								o += "voc " + v.vocation + " wings:";
								if (v.wings != null) foreach (Wing w in v.wings) o += " " + w.baseID + "/" + w.flag + "/" + w.timeout;
								o += "\n equips:"; foreach (Item e in v.equips) o += " " + e.baseID + "/L" + e.level;
								o += "\n gems:"; foreach (Gem e in v.gems) o += " " + e.baseID + "/" + e.stage + "." + e.level;
								o += "\n skills:"; foreach (int e in v.skillIDs) o += " " + e;
								o += "\n";
							}
						}
						else if (line.StartsWith("buy "))
						{
							string[] a = line.Split(' ');
							NetMng.Instance.SendProto(CmdEnum.StoreBuy, new StoreItem { baseID = int.Parse(a[1]), buyCount = uint.Parse(a[2]) });
						}
						else if (line == "bag")
						{
							ItemList bl = MonoSingleton<LocalMng>.Instance.getBagItemList(); if (bl != null) foreach (Item it in bl.items) o += " " + it.baseID + "x" + it.curCount;
							o += "\n";
						}
						else if (line.StartsWith("frames")) { for (int i = int.Parse(line.Substring(7)); i > 0; i--) Boot.frame(); }
						else o += Boot.runCommand(line);
					}
					catch (System.Exception e) { o += e + "\n"; }
					File.AppendAllText("/tmp/j11/tout", o + "@@done\n");
				}
			}
		}
	}
}
