/*
 * Describes one egg: its slot, its stage, whether it is embedded, what it costs and what attribute
 * it gives. attr picks a flag and a unit from the two static tables by slot and scales them by
 * stage. getTotalAttr adds every egg's attr into one set, then applies the set bonus at the lowest
 * stage among the eggs through getCounterDesc.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class Egg
	{
		[ProtoMember(1)]
		public int baseID { get; set; }

		[ProtoMember(2)]
		public int stage { get; set; }

		[ProtoMember(3)]
		public bool isEmbeded { get; set; }

		// eggs sit at pos 1..9 (baseID); an embedded egg of stage s gives its attribute (s + 1) times,
		// the full set gives counter damage and defence of 2% a stage
		protected static CommonFlag[] s_attrFlags = new CommonFlag[] { CommonFlag.eHP, CommonFlag.ePhy, CommonFlag.ePhyDef, CommonFlag.eHitRate, CommonFlag.eAvoidRate };

		protected static int[] s_attrUnits = new int[] { 100, 20, 20, 10, 10 };

		public int pos
		{
			get
			{
				return this.baseID;
			}
		}

		// the egg item (id and count) this egg takes at its stage
		public CommonFlagData getEggData()
		{
			CommonFlagData[] eggs = MonoSingleton<ResTableMng>.Instance.getInfo<EggInfoTab>(this.baseID).eggs;
			// Stages past the table's end reuse its last entry, so a high stage never indexes out
			// of range.
			return eggs[System.Math.Min(this.stage, eggs.Length - 1)];
		}

		public CommonFlagData upgradeCosts
		{
			get
			{
				// An embedded egg shows no upgrade cost.
				return this.isEmbeded ? null : this.getEggData();
			}
		}

		protected CommonFlagData attr
		{
			get
			{
				// Slots cycle through the five flags: pos 1 is eHP and pos 6 wraps back to eHP.
				// Example: pos 2, stage 3, embedded gives ePhy 20 * 4 = 80.
				int i = (this.pos - 1) % s_attrFlags.Length;
				return new CommonFlagData(s_attrFlags[i], s_attrUnits[i] * (this.stage + (this.isEmbeded ? 1 : 0)));
			}
		}

		public string attrDesc
		{
			get
			{
				return MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(null, this.attr, true);
			}
		}

		public static int getRoleEggsStage(List<Egg> eggs)
		{
			// Null or empty input gives -1.
			if (eggs == null || eggs.Count == 0)
			{
				return -1;
			}
			// The set counts at its lowest stage: eggs at stages 3, 2 and 4 give 2.
			int stage = int.MaxValue;
			foreach (Egg egg in eggs)
			{
				stage = System.Math.Min(stage, egg.stage);
			}
			return stage;
		}

		public static int needStar(int stage)
		{
			return (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSEggAttr", "getNeedStar", stage);
		}

		public static string getCounterDesc(UnitAttrSet att, int stage)
		{
			// Changes att in place as well as building the tip text.
			att.fuck += stage * 2;
			att.fuckDef += stage * 2;
			return string.Format("克制伤害 +{0}%\n克制减免 +{0}%", stage * 2);
		}

		public static UnitAttrSet getTotalAttr(List<Egg> eggs)
		{
			UnitAttrSet att = new UnitAttrSet();
			att.zero();
			if (eggs != null)
			{
				foreach (Egg egg in eggs)
				{
					MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(att, egg.attr, false);
				}
				// The returned text is not used here; the call is made for its changes to att.
				getCounterDesc(att, getRoleEggsStage(eggs));
			}
			return att;
		}
	}
}
