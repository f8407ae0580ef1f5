/*
 * Checks the script environment once the town is entered: script keywords must resolve to the
 * expected runtime types, member calls, reads and writes made by keyword must reach live game
 * objects, and every script class and function that the game's source names through
 * callScriptStaticFun must be found and must return a value. Each test enters the town first
 * through the shared fixture, so the environment and the host exist before they are used.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the script environment the start built, its fast bindings and the script host the game calls
	[Collection("game")]
	public class ScriptTests
	{
		readonly GameFixture g;
		public ScriptTests(GameFixture game) { g = game; }

		/// <summary>
		/// The compiler fills file with this source file's path at build time, so the src folder is
		/// found two levels above the test folder whatever the working directory is.
		/// </summary>
		static string srcDir([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "..", "..", "src");

		// every binding and type the scripts name is registered under its keyword
		[Fact]
		public void environmentRegistersBindingsAndTypes()
		{
			g.enterTown();
			A.tc env = B.Q.afm;
			foreach ((string keyword, Type type) in new[] { ("Unit", typeof(Unit)), ("Transform", typeof(Transform)), ("UnitAttrSet", typeof(UnitAttrSet)),
				("UnitGenerator", typeof(UnitGenerator)), ("UnitMng", typeof(UnitMng)), ("Utility", typeof(Utility)), ("UITownAbout", typeof(UITownAbout)),
				("UILoading.Option", typeof(UILoading.Option)), ("CSVipCfg", typeof(SOLVATOR.Scripts.CSVipCfg)) })
				Assert.True(env.FindType(keyword)?.A == type, keyword);
			Assert.NotNull(env.FindType("List<UILoading.Option>"));
			Assert.Null(env.FindType("NoSuchType"));
		}

		// the fast bindings make, call, read and write members by keyword
		[Fact]
		public void fastBindingsReachMembersByKeyword()
		{
			g.enterTown();
			A.tc env = B.Q.afm;
			a.Y attrs = env.New("UnitAttrSet");
			env.CallMember(attrs, "zero");
			env.CallMember(attrs, "setAttr", 5, 120);
			env.SetMember(attrs, "maxHP", 900);
			Assert.Equal(120, env.CallMember(attrs, "getAttr", 5));
			// The clone's result is wrapped again with the original's type so that it can be
			// passed back by keyword; adding the original to its copy doubles each value, so
			// attribute 5 goes from 120 to 240 and maxHP from 900 to 1800.
			a.Y copy = new a.Y(attrs.type, env.CallMember(attrs, "clone"));
			env.CallMember(copy, "addAttr", attrs.value);
			Assert.Equal(240, ((UnitAttrSet)copy.value).getAttr(5));
			Assert.Equal(1800, ((UnitAttrSet)copy.value).maxHP);
			Assert.Equal(Utility.curTime, (float)env.FindType("Utility").function.StaticValueGet(new A.A(env), "curTime").value);

			Unit player = MonoSingleton<SceneCamera>.Instance.AttachUnit;
			Assert.NotNull(player);
			env.SetMember(player.transform, "localPosition", new Vector3(1f, 0f, 2f));
			Assert.Equal(new Vector3(1f, 0f, 2f), player.transform.localPosition);
			Assert.Same(player.m_playerData, env.FindType("Unit").function.MemberValueGet(new A.A(env), player, "m_playerData").value);
		}

		// every script class and function the game calls by name is there, and runs with arguments of its types
		[Fact]
		public void everyScriptFunctionTheGameCallsRuns()
		{
			g.enterTown();
			CSLightMng host = MonoSingleton<CSLightMng>.Instance;
			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			var calls = Directory.GetFiles(srcDir(), "*.cs", SearchOption.AllDirectories)
				.SelectMany(f => Regex.Matches(File.ReadAllText(f), @"callScriptStaticFun\(\s*""(\w+)"",\s*""(\w+)""").Cast<Match>())
				.Select(m => (m.Groups[1].Value, m.Groups[2].Value)).Distinct().ToList();
			// Guards the scan itself: if the regex stopped matching the call pattern, an empty
			// list would let the loop below pass without checking anything.
			Assert.True(calls.Count > 25, calls.Count.ToString());
			foreach ((string cls, string fun) in calls)
			{
				MethodInfo method = B.Q.afm.FindType(cls)?.A?.GetMethod(fun);
				Assert.True(method != null, cls + "." + fun + " missing");
				// Arguments are made by parameter type: int becomes 1, UnitAttrSet and
				// VocationData come from the role's first vocation, SpriteInfo gets base 1 and
				// level 1, and bool is true; any other type goes through Activator.CreateInstance,
				// which throws for a type without a parameterless constructor.
				object[] args = method.GetParameters().Select(p => p.ParameterType == typeof(int) ? 1 : p.ParameterType == typeof(UnitAttrSet) ? role.vocations[0].attrSet
					: p.ParameterType == typeof(VocationData) ? role.vocations[0] : p.ParameterType == typeof(SpriteInfo) ? new SpriteInfo { baseID = 1, level = 1 }
					: p.ParameterType == typeof(bool) ? true : Activator.CreateInstance(p.ParameterType)).ToArray();
				Assert.True(host.callScriptStaticFun(cls, fun, args) != null, cls + "." + fun + " returned nothing");
			}
			// a vocation's family class gets the key first; a function a script doesn't define is skipped
			Assert.IsType<UnitAttrSet>(host.callScriptStaticFun("CSUnit_" + (Vocation)role.vocations[0].vocation, "genBaseAttr", role.vocations[0]));
			Assert.Null(host.callScriptStaticFun("CSVipCfg", "noSuchFunction"));
			Assert.Equal(role.level, host.eval("return LocalMng.Instance.m_roleInfo.level;"));
		}
	}
}
