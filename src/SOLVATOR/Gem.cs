/*
 * Holds one gem slot's stage and level, and takes the slot's equipment part and row from baseID.
 * strengthenCost says what the next step needs, and attr computes the attribute for any stage and
 * level. attrAddition adds the current attribute to a set, and attrDescWithNext shows the current
 * and next values side by side.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class Gem
	{
		[ProtoMember(1)]
		public int baseID { get; set; }

		[ProtoMember(2)]
		public uint vocation { get; set; }

		[ProtoMember(3)]
		public uint stage { get; set; }

		[ProtoMember(4)]
		public uint level { get; set; }

		// baseID is the slot, 1..24: equipPart + index * 8; a gem has MaxLevel levels a stage and MaxStage stages
		public const int MaxLevel = 10;

		public const int MaxStage = 3;

		public EquipPart equipPart
		{
			get
			{
				// Example: baseID 10 gives part (9 % 8) + 1 = 2 (Armor) and index 9 / 8 = 1.
				return (EquipPart)((this.baseID - 1) % 8 + 1);
			}
		}

		public int index
		{
			get
			{
				return (this.baseID - 1) / 8;
			}
		}

		// { role level needed, gem item of the stage, its count }; null at the top
		public int[] strengthenCost
		{
			get
			{
				if (this.stage == 0)
				{
					// Stage 0 means locked. Unlocking needs role level 10 + 20 * index, so rows 0,
					// 1 and 2 need 10, 30 and 50.
					return new int[] { 10 + this.index * 20, 0, 0 };
				}
				if (this.stage >= MaxStage && this.level >= MaxLevel)
				{
					return null;
				}
				// Each level takes one gem item of the current stage. At MaxLevel the step is a
				// stage-up and takes three.
				return new int[] { 0, 301000 + (int)this.stage, this.level >= MaxLevel ? 3 : 1 };
			}
		}

		public CommonFlagData attr(uint stage, uint level)
		{
			// Row 0 gives HP, row 1 gives ePhy, and any other row gives ePhyDef.
			CommonFlag flag = (this.index == 0) ? CommonFlag.eHP : (this.index == 1 ? CommonFlag.ePhy : CommonFlag.ePhyDef);
			int unit = (flag == CommonFlag.eHP) ? 50 : 10;
			// The value grows with the square of the stage. Stage 2, level 3 on the HP row gives
			// 50 * (2 * 2 * 4) = 800.
			return new CommonFlagData(flag, unit * (int)(stage * stage * (level + 1)));
		}

		public void attrAddition(UnitAttrSet att)
		{
			if (this.stage > 0)
			{
				MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(att, this.attr(this.stage, this.level), false);
			}
		}

		public string attrDescWithNext
		{
			get
			{
				LocalMng lm = MonoSingleton<LocalMng>.Instance;
				string cur = (this.stage == 0) ? "未解锁" : lm.genAttrFromCommonData(null, this.attr(this.stage, this.level), true);
				if (this.strengthenCost == null)
				{
					return cur;
				}
				// After MaxLevel, or while the gem is locked, the next value is the next stage at
				// level 0.
				CommonFlagData next = (this.level >= MaxLevel || this.stage == 0) ? this.attr(this.stage + 1, 0) : this.attr(this.stage, this.level + 1);
				return cur + "\n[00ff00]下一级: " + lm.genAttrFromCommonData(null, next, true);
			}
		}

		public Gem clone()
		{
			// A shallow copy is enough here, because every member is an int or a uint.
			return (Gem)this.MemberwiseClone();
		}
	}
}
