using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// issue 14 J4, J8, J13: the game's tables as the start loaded them, its utility library, what its data classes compute
	[Collection("game")]
	public class DataTests
	{
		readonly GameFixture g;
		public DataTests(GameFixture game) { g = game; }

		static readonly string s_tables = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "res", "update", "TABLE"));
		static string tableDir([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "..", "..", "res", "update", "TABLE");

		static readonly (Type, string)[] s_idTables = {
			(typeof(ModelInfoTab), "ModelTable"), (typeof(BoneEffectInfoTab), "BoneEffectTable"), (typeof(ItemInfoTab), "ItemTable"),
			(typeof(ItemGroupInfoTab), "ItemGroupTable"), (typeof(SceneInfoTab), "SceneTable"), (typeof(SkillInfoTab), "SkillTable"),
			(typeof(MissionInfoTab), "MissionTable"), (typeof(StoreInfoTab), "StoreTable"), (typeof(BuffInfoTab), "BuffTable"),
			(typeof(DcmbInfoTab), "DcmbTable"), (typeof(EmzcInfoTab), "EmzcTable"), (typeof(StoryInfoTab), "StoryTable"),
			(typeof(SpriteStageInfoTab), "SpriteStageTable"), (typeof(DevilInfoTab), "DevilTable"), (typeof(ExchangeInfoTab), "ExchangeTable"),
			(typeof(EggInfoTab), "EggTable"), (typeof(ItemUpTab), "ItemUpTable"), (typeof(SuitInfoTab), "SuitTable"),
			(typeof(TitleInfoTab), "TitleTable"), (typeof(WingInfoTab), "WingTable"), (typeof(MapChestInfoTab), "MapChestTable"),
			(typeof(GuildMissionInfoTab), "GuildMissionTable"), (typeof(GuildBossTotalReward), "GuildBossReward"),
			(typeof(GuildBossTopReward), "GuildBossTopReward"), (typeof(WorldCupGuildRankTab), "GuildScoreReward") };

		static IDictionary table(Type row) =>
			(IDictionary)typeof(ResTableMng).GetMethod("getTable").MakeGenericMethod(row).Invoke(MonoSingleton<ResTableMng>.Instance, null);

		static IEnumerable<string> rows(string csv) =>
			File.ReadAllLines(Path.Combine(tableDir(), csv + ".csv")).Where(l => l.Length > 0 && l[0] != '#');

		// J4: every id table holds one row a data line of its file; the list tables fill their users
		[Fact]
		public void everyTableLoadsEveryLine()
		{
			g.enterTown();
			foreach ((Type row, string csv) in s_idTables)
				Assert.True(rows(csv).Count() == table(row).Count, csv + ": " + table(row).Count + " of " + rows(csv).Count());
			Assert.Equal("旋风斩", MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(1100).name);
			Assert.Equal(rows("LoadingTipTable").Count(), UILoading.s_listTip.Count);
			Assert.Equal(MonoSingleton<LocalMng>.Instance.getMaxVipLevel() + 1, rows("VipTable").Count());
		}

		// J4: a zero id, a repeated id and a line that doesn't parse are logged and skipped; the good lines load
		[Fact]
		public void badTableLinesAreLoggedAndSkipped()
		{
			g.enterTown();
			IDictionary titles = table(typeof(TitleInfoTab));
			Dictionary<int, TitleInfoTab> saved = new Dictionary<int, TitleInfoTab>((Dictionary<int, TitleInfoTab>)titles);
			MemoryStream zip = new MemoryStream();
			using (ZipArchive z = new ZipArchive(zip, ZipArchiveMode.Create, true))
			using (StreamWriter w = new StreamWriter(z.CreateEntry("TitleTable.txt").Open()))
				w.Write("#id,name,attrUps,-,gainCond,icon\n1,初出茅庐,20:100,0,完成第一场战斗,title1\n0,零,20:1,0,-,t\n1,重复,20:1,0,-,t\n2,短行\n");
			StringWriter log = new StringWriter();
			TextWriter was = Engine.log;
			Engine.log = log;
			try
			{
				ResTableMng mng = MonoSingleton<ResTableMng>.Instance;
				Type lineProcess = typeof(ResTableMng).GetNestedType("LineProcess", BindingFlags.NonPublic);
				Delegate handler = Delegate.CreateDelegate(lineProcess, mng, "loadTitleTable");
				typeof(ResTableMng).GetMethod("loadTable", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(typeof(TitleInfoTab))
					.Invoke(mng, new object[] { AssetBundle.CreateFromMemoryImmediate(zip.ToArray()), "TitleTable", handler, true, true });
				Assert.Equal(new[] { 1 }, titles.Keys.Cast<int>());
				Assert.Contains("has zero head line(3)", log.ToString());
				Assert.Contains("has repeat id(1) line(4)", log.ToString());
				Assert.Contains("has wrong line(5)", log.ToString());
			}
			finally
			{
				Engine.log = was;
				titles.Clear();
				foreach (var kv in saved) titles.Add(kv.Key, kv.Value);
			}
		}
	}
}
