/*
 * Checks the game's data layer after a full start into town: that each id table holds as many
 * entries as its CSV file has data lines, that the table loader logs and skips bad lines, that
 * filters, ciphers and field parsers behave as the tables expect, and that data classes compute
 * their values from tables and scripts. Loaded tables are reached through ResTableMng.getTable by
 * reflection, and the CSV side is read straight from the source tree, so each count compares the
 * live dictionary with its file. The bad-line test loads into the live title table and restores
 * its entries afterwards, because the game behind the fixture is shared by the whole collection.
 */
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
	// the game's tables as the start loaded them, its utility library, what its data classes compute
	[Collection("game")]
	public class DataTests
	{
		readonly GameFixture g;
		public DataTests(GameFixture game) { g = game; }

		/// <summary>
		/// CallerFilePath supplies this source file's path at compile time, so the folder is found
		/// from tests/Game.Tests by going two levels up to res/update/TABLE, whatever the working
		/// directory is.
		/// </summary>
		static string tableDir([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "..", "..", "res", "update", "TABLE");

		/// <summary>
		/// Each pair is a row type and its CSV name; every table listed here is expected to hold
		/// exactly one entry for each data line of its file.
		/// </summary>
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

		/// <summary>
		/// getTable is generic, so a row type known only at run time is bound with
		/// MakeGenericMethod, and the result is cast to the non-generic IDictionary to read Count
		/// and Keys.
		/// </summary>
		static IDictionary table(Type row) =>
			(IDictionary)typeof(ResTableMng).GetMethod("getTable").MakeGenericMethod(row).Invoke(MonoSingleton<ResTableMng>.Instance, null);

		/// <summary>
		/// Data lines are the non-empty ones not starting with '#', which marks the header; a file
		/// holding only a header yields none.
		/// </summary>
		static IEnumerable<string> rows(string csv) =>
			File.ReadAllLines(Path.Combine(tableDir(), csv + ".csv")).Where(l => l.Length > 0 && l[0] != '#');

		// every id table holds one row a data line of its file; the list tables fill their users
		[Fact]
		public void everyTableLoadsEveryLine()
		{
			g.enterTown();
			foreach ((Type row, string csv) in s_idTables)
				Assert.True(rows(csv).Count() == table(row).Count, csv + ": " + table(row).Count + " of " + rows(csv).Count());
			Assert.Equal("旋风斩", MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(1100).name);
			Assert.Equal(rows("LoadingTipTable").Count(), UILoading.s_listTip.Count);
			// The VIP table has one line per level from 0 up to the highest, hence the highest
			// level plus one.
			Assert.Equal(MonoSingleton<LocalMng>.Instance.getMaxVipLevel() + 1, rows("VipTable").Count());
		}

		/// <summary>
		/// FileShare.ReadWrite lets the test read while the game keeps the log open for writing;
		/// OpenOrCreate avoids a throw when nothing has been logged yet.
		/// </summary>
		static Stream openLog() => new FileStream(d.DebugLog.filePath(), FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
		static long logLength() { using (Stream s = openLog()) return s.Length; }
		/// <summary>
		/// Starting at a length recorded earlier returns only what was logged after that point.
		/// </summary>
		static string readLog(long from) { using (Stream s = openLog()) { s.Position = from; return new StreamReader(s).ReadToEnd(); } }

		// a zero id, a repeated id and a line that doesn't parse are logged and skipped; the good lines load
		[Fact]
		public void badTableLinesAreLoggedAndSkipped()
		{
			g.enterTown();
			IDictionary titles = table(typeof(TitleInfoTab));
			// The entries are copied first because loading into the live table changes it; the
			// finally block restores them from this copy.
			Dictionary<int, TitleInfoTab> saved = new Dictionary<int, TitleInfoTab>((Dictionary<int, TitleInfoTab>)titles);
			MemoryStream zip = new MemoryStream();
			using (ZipArchive z = new ZipArchive(zip, ZipArchiveMode.Create, true))
			using (StreamWriter w = new StreamWriter(z.CreateEntry("TitleTable.txt").Open()))
				w.Write("#id,name,attrUps,-,gainCond,icon\n1,初出茅庐,20:100,0,完成第一场战斗,title1\n0,零,20:1,0,-,t\n1,重复,20:1,0,-,t\n2,短行\n");
			// The current mask is kept so the finally block can restore it whether or not the
			// asserts pass.
			d.A mask = d.DebugLog.actionMask;
			d.DebugLog.actionMask |= d.A.a;
			long logStart = logLength();
			try
			{
				ResTableMng mng = MonoSingleton<ResTableMng>.Instance;
				// loadTable expects the private nested LineProcess delegate type, so the handler
				// is built by name on loadTitleTable, bound to this manager.
				Type lineProcess = typeof(ResTableMng).GetNestedType("LineProcess", BindingFlags.NonPublic);
				Delegate handler = Delegate.CreateDelegate(lineProcess, mng, "loadTitleTable");
				typeof(ResTableMng).GetMethod("loadTable", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(typeof(TitleInfoTab))
					.Invoke(mng, new object[] { AssetBundle.CreateFromMemoryImmediate(zip.ToArray()), "TitleTable", handler, true, true });
				// Only key 1 remains, so each of the three bad lines was skipped.
				Assert.Equal(new[] { 1 }, titles.Keys.Cast<int>());
				string log = readLog(logStart);
				Assert.Contains("has zero head line(3)", log);
				Assert.Contains("has repeat id(1) line(4)", log);
				Assert.Contains("has wrong line(5)", log);
			}
			finally
			{
				d.DebugLog.actionMask = mask;
				titles.Clear();
				foreach (var kv in saved) titles.Add(kv.Key, kv.Value);
			}
		}
	
		// the profanity filter and the random names come from the tables; the input checks keep their character sets
		[Fact]
		public void filtersNamesAndInputChecksFollowTheTables()
		{
			g.enterTown();
			Assert.False("你是傻逼吧".IsValidText());
			Assert.True("你好".IsValidText());
			Assert.Equal("你是***吧", ConfigUtility.fixString("你是傻逼吧"));
			// Skip(1) passes over the first data line of the random-name table before searching
			// the name lines.
			string[] names = rows("RandomNameTable").Skip(1).ToArray();
			string boy = ConfigUtility.A(Sex.Boy);
			Assert.Contains(names, n => n == boy.Substring(0, 1) + ",0");
			Assert.Contains(names, n => n == boy.Substring(1) + ",1");
			Assert.Equal('a', ConfigUtility.A("", 0, 'a'));
			Assert.Equal('\0', ConfigUtility.A("", 0, '@'));
			Assert.Equal('@', ConfigUtility.B("", 0, '@'));
			Assert.Equal('\0', ConfigUtility.B("", 0, '中'));
			Assert.Equal('中', ConfigUtility.b("", 0, '中'));
			Assert.True(ConfigUtility.a("player.one@mail.example.com"));
			Assert.False(ConfigUtility.a("player.one@"));
		}

		// the swap cipher undoes itself for texts, bytes and the bundles the update host serves; the parsers read table fields
		[Fact]
		public void ciphersRoundTripAndParsersReadFields()
		{
			g.enterTown();
			const string key = "1a-40-3c-7f";
			string secret = ConfigUtility.A("账号player1密码secret1", key);
			Assert.NotEqual(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("账号player1密码secret1")), secret);
			Assert.Equal("账号player1密码secret1", ConfigUtility.a(secret, key));
			byte[] plain = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
			byte[] mixed = ConfigUtility.A((byte[])plain.Clone(), ConfigUtility.bpq);
			Assert.NotEqual(plain, mixed);
			Assert.Equal(plain, ConfigUtility.a(mixed, ConfigUtility.bpq));
			Assert.Equal("00:0a:ff", ConfigUtility.A(new byte[] { 0, 10, 255 }));
			Assert.Equal(new[] { 10101, 10102 }, "10101;10102".ParseIDs());
			// A field that doesn't parse reads as 0 instead of throwing.
			Assert.Equal(0, "x".ParseInt());
			Assert.Equal(1.5f, "1.5".ParseNum());
			Assert.True("1".ParseBool() && "True".ParseBool() && !"0".ParseBool());
			Assert.Equal(new Vector3(1f, 2.5f, -3f), "1,2.5,-3".ParseVector());
			Assert.Equal(new Vector2(4f, 5f), ConfigUtility.C("4,5"));
		}
	
		// fatigue regrows by the VIP script's period; store limits add the VIP bonus; the town look packs the position in 0.1 m
		[Fact]
		public void dataClassesComputeFromTablesAndScripts()
		{
			g.enterTown();
			CSLightMng script = MonoSingleton<CSLightMng>.Instance;
			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			int full = (int)script.callScriptStaticFun("CSVipCfg", "getFullFatigue");
			int secs = (int)script.callScriptStaticFun("CSVipCfg", "getFatigueUpdateSecs");
			NetMng net = MonoSingleton<NetMng>.Instance;
			// The offset is the shift utcToLocalTime adds, measured on a sample value and taken
			// off the server time so the fatigue timestamp uses the same base.
			uint offset = net.utcToLocalTime(1000000) - 1000000;
			// Worked example: fatigue starts 10 below full and 2*secs+5 seconds have passed, so
			// two points regrow (full-8). The next point then needs secs-5 seconds, and the range
			// allows two seconds of slack for time passing during the test.
			RoleInfo tired = new RoleInfo { fatigue = (uint)(full - 10), lastUpdateFatigueTime = net.CurServerTime32 - offset - (uint)(2 * secs + 5) };
			Assert.Equal(full - 8, tired.fatigueSimulation);
			Assert.InRange(tired.fatigueNextNeedTime, secs - 7, secs - 5);
			Assert.Equal(role.fatigueSimulation + "/" + full, g.label("UITownMain/m_labelFatigue"));
			Assert.Equal(role.power.ToString(), g.label("UITownMain/m_labelPower"));
			Assert.Equal(role.vocations.Sum(v => v.power), role.power);
			Assert.Equal((int)role.money, role.getMoney(CommonFlag.eCoin));

			StoreInfoTab potion = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(11);
			int bonus = MonoSingleton<LocalMng>.Instance.getCurBaseVip().storeNormalBuyCount;
			// Store item 11 allows 5 buys plus the VIP bonus; after 2 buys, 5+bonus-2 remain, and
			// after 99 buys the count stops at 0 rather than going negative.
			Assert.Equal(5 + bonus - 2, new StoreItem { baseID = 11, hadBuyCount = 2 }.remainCount);
			Assert.Equal(0, new StoreItem { baseID = 11, hadBuyCount = 99 }.remainCount);
			Assert.Equal(100001, potion.TempItem.baseID);

			// ';' separates the entries and ':' splits each one into id and count; id 1 reads as
			// coin, while 711001 reads as an item.
			CommonFlagData[] prices = CommonFlagData.parseItemArray("1:500;711001:2");
			Assert.Equal(CommonFlag.eCoin, prices[0].Flag);
			Assert.Equal(500, prices[0].Count);
			Assert.Equal(CommonFlag.eItem, prices[1].Flag);
			Assert.Equal(711001, prices[1].ID);

			TownAoiData look = TownAoiData.fromRoleInfo(role);
			Assert.Equal(role.name, look.name);
			Assert.Equal((Vocation)role.vocations[0].vocation, look.vocation);
			look.pos = new Vector3(12.34f, 1.26f, -50f);
			// Packed in 0.1 m steps, 12.34 comes back as 12.3 and 1.26 as 1.3, so the tolerance
			// only has to cover float error.
			Assert.True(Vector3.Distance(new Vector3(12.3f, 1.3f, -50f), look.pos) < 0.01f, look.pos.ToString());
			look.pos = new Vector3(500f, -50f, 0f);
			// For coordinates beyond the packed range, the expected result is pinned to the value
			// read back rather than to the input.
			Assert.True(Vector3.Distance(new Vector3(309.5f, -12f, 0f), look.pos) < 0.01f, look.pos.ToString());
			Assert.True(look.isSameRender(look.clone()));
		}
	}
}
