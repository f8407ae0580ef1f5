/*
 * Holds one devil as the server sends it and derives its table row, attributes, power and upgrade
 * progress from it. attrSet sums the table's self attributes for each star up to star at the
 * current level, and power passes that set to the CSItemPower script. Each Process property
 * divides what the player holds by what the next step costs, and gives 0 when that step is not
 * open. clone copies the devil through a protobuf round trip.
 */
using System.Collections.Generic;
using System.IO;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class DevilInfo
	{
		[ProtoMember(1)]
		public int baseID { get; set; }

		[ProtoMember(2)]
		public int star { get; set; }

		[ProtoMember(3)]
		public int stage { get; set; }

		[ProtoMember(4)]
		public int level { get; set; }

		[ProtoMember(5)]
		public int fightOrder { get; set; }

		[ProtoMember(6)]
		public List<int> skillIDs { get; set; }

		[ProtoMember(7)]
		public int superSkillID { get; set; }

		// levels of a stage: stage s allows levels up to s * StageLevels
		public const int StageLevels = 10;

		/// <summary>
		/// The row is looked up again on every access, and attrSet and starUpProcess read it
		/// through here.
		/// </summary>
		public DevilInfoTab tab
		{
			get
			{
				return MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(this.baseID);
			}
		}

		public int scriptUnitIndex
		{
			get
			{
				return this.tab.scriptUnitIndex;
			}
		}

		public UnitAttrSet attrSet
		{
			get
			{
				UnitAttrSet set = new UnitAttrSet();
				set.zero();
				// Star 0 gives an all-zero set, and star 3 adds the rows for stars 1, 2 and 3.
				for (int i = 0; i < this.star; i++)
				{
					MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(set, this.tab.getSelfAttr(i + 1, this.level), false);
				}
				return set;
			}
		}

		public int power
		{
			get
			{
				return (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSItemPower", "formula2", new object[]
				{
					this.attrSet
				});
			}
		}

		public bool isCurLevelLimit
		{
			get
			{
				// Example: stage 2 caps level at 20. At level 20 the devil is at its limit and
				// must stage up before levelling again.
				return this.level >= this.stage * StageLevels;
			}
		}

		public float starUpProcess
		{
			get
			{
				// Level 0, or a star already at tab.endStar, shows no star progress.
				if (this.level == 0 || this.star >= this.tab.endStar)
				{
					return 0f;
				}
				return ConfigUtility.safeDivide(MonoSingleton<LocalMng>.Instance.getBagItemCountByID(this.tab.starStuffID), MonoSingleton<LocalMng>.Instance.getDevilStarCost(this.star + 1));
			}
		}

		public float stageUpProcess
		{
			get
			{
				// Stage-up only counts once the level sits at the cap of its stage and a further
				// stage exists.
				if (!this.isCurLevelLimit || this.stage >= this.tab.endStage)
				{
					return 0f;
				}
				LocalMng lm = MonoSingleton<LocalMng>.Instance;
				return ConfigUtility.safeDivide(lm.getBagItemCountByID(lm.getDevilStageStuffID(this.stage + 1)), lm.getDevilStageCost(this.stage + 1));
			}
		}

		public float levelUpProcess
		{
			get
			{
				LocalMng lm = MonoSingleton<LocalMng>.Instance;
				// Levelling stops at the stage cap and can't pass the role's level. The bar is the
				// coins held over the next level's cost.
				if (this.isCurLevelLimit || this.level >= lm.m_roleInfo.level)
				{
					return 0f;
				}
				return ConfigUtility.safeDivide(lm.m_roleInfo.getMoney(CommonFlag.eCoin), lm.getDevilLevelCost(this.level + 1));
			}
		}

		public DevilInfo clone()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// Rewinding before reading back makes Deserialize start at the first byte instead
				// of the stream's end.
				Serializer.Serialize<DevilInfo>(ms, this);
				ms.Seek(0L, SeekOrigin.Begin);
				return Serializer.Deserialize<DevilInfo>(ms);
			}
		}
	}
}
