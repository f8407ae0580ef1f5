/*
 * Holds one role's protobuf-serialized state and derives display and gameplay values from it.
 * Copies and partial updates both go through a protobuf-net round trip, and updateVocationData
 * then hands each VocationData a reference to this role. Several computed properties read live
 * state from the MonoSingleton managers: server time, script config values, and the local player's
 * devil slots. Their results therefore change over time and differ for the local role.
 * guideStepParam packs two counters that guideStep and guideStepFight read and write separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SOLVATOR;
using ProtoBuf;
using UnityEngine;

namespace SOLVATOR
{
	[ProtoContract]
	public class RoleInfo
	{
		/// <summary>
		/// Not a ProtoMember, so clone and mergeUpdate neither copy nor overwrite it.
		/// </summary>
		public float lastRequestTime = -999f;
		[ProtoMember(1)]
		public string account
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public uint dbid
		{
			get;
			set;
		}

		[ProtoMember(3)]
		public string name
		{
			get;
			set;
		}

		[ProtoMember(4)]
		public int photoID
		{
			get;
			set;
		}

		[ProtoMember(5)]
		public uint? vip
		{
			get;
			set;
		}

		[ProtoMember(6)]
		public int level
		{
			get;
			set;
		}

		[ProtoMember(7)]
		public uint status
		{
			get;
			set;
		}

		/// <summary>
		/// OverwriteList makes a merge replace the whole list instead of appending to it; the other
		/// list members below behave the same way.
		/// </summary>
		[ProtoMember(8, IsRequired = false, OverwriteList = true)]
		public List<VocationData> vocations
		{
			get;
			set;
		}

		[ProtoMember(9)]
		public uint? exp
		{
			get;
			set;
		}

		[ProtoMember(10)]
		public uint? money
		{
			get;
			set;
		}

		[ProtoMember(11)]
		public uint? vipMoney
		{
			get;
			set;
		}

		[ProtoMember(12)]
		public uint createTime
		{
			get;
			set;
		}

		[ProtoMember(13)]
		public uint? fatigue
		{
			get;
			set;
		}

		[ProtoMember(14)]
		public uint lastUpdateFatigueTime
		{
			get;
			set;
		}

		[ProtoMember(15)]
		public int bagCapacity
		{
			get;
			set;
		}

		[ProtoMember(16)]
		public uint? pvpScore
		{
			get;
			set;
		}

		[ProtoMember(17)]
		public uint pvpNextTime
		{
			get;
			set;
		}

		[ProtoMember(18)]
		public uint pvpMaxRank
		{
			get;
			set;
		}

		[ProtoMember(19)]
		public uint? pvpRemainCount
		{
			get;
			set;
		}

		[ProtoMember(20)]
		public uint? signInFlag
		{
			get;
			set;
		}

		[ProtoMember(21)]
		public uint? signInGetFlag
		{
			get;
			set;
		}

		[ProtoMember(23)]
		public uint lotteryNextTime
		{
			get;
			set;
		}

		[ProtoMember(24)]
		public uint vipLotteryNextTime
		{
			get;
			set;
		}

		[ProtoMember(25)]
		public uint? lotteryRemainCount
		{
			get;
			set;
		}

		[ProtoMember(26)]
		public uint totalChargeRmb
		{
			get;
			set;
		}

		[ProtoMember(27)]
		public uint? landHasRefreshCount
		{
			get;
			set;
		}

		[ProtoMember(28)]
		public uint? landRemainAttackCount
		{
			get;
			set;
		}

		[ProtoMember(30, IsRequired = false, OverwriteList = true)]
		public int[] mapWholeScores
		{
			get;
			set;
		}

		[ProtoMember(31)]
		public int guideStepParam
		{
			get;
			set;
		}

		/// <summary>
		/// Low four decimal digits of guideStepParam. For example, 30042 reads as 42, and setting
		/// 57 gives 30057. Values of 10000 or more would carry into guideStepFight.
		/// </summary>
		public int guideStep
		{
			get
			{
				return this.guideStepParam % 10000;
			}
			set
			{
				this.guideStepParam = this.guideStepParam / 10000 * 10000 + value;
			}
		}

		/// <summary>
		/// Digits above the low four of guideStepParam. For example, 30042 reads as 3, and setting
		/// 5 keeps the low part and gives 50042.
		/// </summary>
		public int guideStepFight
		{
			get
			{
				return this.guideStepParam / 10000;
			}
			set
			{
				this.guideStepParam = this.guideStepParam % 10000 + value * 10000;
			}
		}

		[ProtoMember(32)]
		public int? presentFatigueCount
		{
			get;
			set;
		}

		[ProtoMember(34, IsRequired = false, OverwriteList = true)]
		public List<SpriteInfo> spriteInfos
		{
			get;
			set;
		}

		/// <summary>
		/// First sprite flagged isFight in list order, or null when there is none or the list is
		/// null.
		/// </summary>
		public SpriteInfo fightSpriteInfo
		{
			get
			{
				if (this.spriteInfos != null)
				{
					for (int i = 0; i < this.spriteInfos.Count; i++)
					{
						if (this.spriteInfos[i].isFight)
						{
							return this.spriteInfos[i];
						}
					}
				}
				return null;
			}
		}

		[ProtoMember(35)]
		public GuildMemberInfo guildMemberInfo
		{
			get;
			set;
		}

		[ProtoMember(36)]
		public uint pvpNextTime2
		{
			get;
			set;
		}

		[ProtoMember(37)]
		public uint pvpMaxRank2
		{
			get;
			set;
		}

		[ProtoMember(38)]
		public uint? pvpRemainCount2
		{
			get;
			set;
		}

		[ProtoMember(39)]
		public uint? guildMoney
		{
			get;
			set;
		}

		[ProtoMember(40, IsRequired = false, OverwriteList = true)]
		public List<DevilInfo> serverFightDevils
		{
			get;
			set;
		}

		/// <summary>
		/// For the local role (dbid matches LocalMng's role), the non-null entries from slots 0 to
		/// 2 of getFightDevilInfo are used. serverFightDevils is used when those slots are all
		/// empty, and for any other role. The chosen list is sorted in place by fightOrder, highest
		/// first. This reorders serverFightDevils itself whenever that list is returned.
		/// </summary>
		public List<DevilInfo> fightDevils
		{
			get
			{
				List<DevilInfo> list = this.serverFightDevils;
				if (this.dbid == MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid)
				{
					List<DevilInfo> list2 = null;
					for (int i = 0; i < 3; i++)
					{
						DevilInfo fightDevilInfo = MonoSingleton<LocalMng>.Instance.getFightDevilInfo(i);
						if (fightDevilInfo != null)
						{
							if (list2 == null)
							{
								list2 = new List<DevilInfo>();
							}
							list2.Add(fightDevilInfo);
						}
					}
					if (list2 != null)
					{
						list = list2;
					}
				}
				if (list != null)
				{
					list.Sort((DevilInfo a, DevilInfo b) => (a.fightOrder > b.fightOrder) ? -1 : ((a.fightOrder >= b.fightOrder) ? 0 : 1));
				}
				return list;
			}
		}

		[ProtoMember(41)]
		public uint devilLotteryNextTime
		{
			get;
			set;
		}

		[ProtoMember(42, IsRequired = false, OverwriteList = true)]
		public List<Egg> eggs
		{
			get;
			set;
		}

		[ProtoMember(43, IsRequired = false, OverwriteList = true)]
		public List<Title> titles
		{
			get;
			set;
		}

		[ProtoMember(44)]
		public int? lhmyTodayRemainResetCount
		{
			get;
			set;
		}

		[ProtoMember(45)]
		public uint? cupRaceMoney
		{
			get;
			set;
		}

		[ProtoMember(46)]
		public int? devilLotteryTotalCount
		{
			get;
			set;
		}

		[ProtoMember(47)]
		public bool charge1
		{
			get;
			set;
		}

		[ProtoMember(48)]
		public bool charge2
		{
			get;
			set;
		}

		[ProtoMember(49)]
		public bool charge3
		{
			get;
			set;
		}

		[ProtoMember(50)]
		public bool charge4
		{
			get;
			set;
		}

		[ProtoMember(51)]
		public bool charge5
		{
			get;
			set;
		}

		[ProtoMember(52)]
		public bool charge6
		{
			get;
			set;
		}

		[ProtoMember(53)]
		public uint? lhmyMoney
		{
			get;
			set;
		}

		[ProtoMember(100)]
		public int serverPower
		{
			get;
			set;
		}

		/// <summary>
		/// True once level is non-zero and vocations has arrived.
		/// </summary>
		public bool isComplete
		{
			get
			{
				return this.level != 0 && this.vocations != null;
			}
		}

		public string formatName
		{
			get
			{
				return this.name;
			}
		}

		public string photo
		{
			get
			{
				return this.photoID.ToString();
			}
		}

		public Vocation mainVocation
		{
			get
			{
				if (this.vocations != null && this.vocations.Count > 0)
				{
					return (Vocation)this.vocations[0].vocation;
				}
				return Vocation.None;
			}
		}

		/// <summary>
		/// Fixed pairing: warrior and magician map to assassin and warrior respectively, assassin
		/// maps to warrior, and anything else maps to None.
		/// </summary>
		public Vocation secondVocation
		{
			get
			{
				Vocation result;
				if (this.mainVocation == Vocation.warrior)
				{
					result = Vocation.assassin;
				}
				else if (this.mainVocation == Vocation.assassin)
				{
					result = Vocation.warrior;
				}
				else if (this.mainVocation == Vocation.magician)
				{
					result = Vocation.warrior;
				}
				else
				{
					result = Vocation.None;
				}
				return result;
			}
		}

		/// <summary>
		/// First of warrior, assassin, magician that is neither mainVocation nor secondVocation.
		/// For example, main magician with second warrior gives assassin, and main warrior with
		/// second assassin gives magician.
		/// </summary>
		public Vocation thirdVocation
		{
			get
			{
				Vocation vocation = this.mainVocation;
				Vocation vocation2 = this.secondVocation;
				Vocation result;
				if (vocation != Vocation.warrior && vocation2 != Vocation.warrior)
				{
					result = Vocation.warrior;
				}
				else if (vocation != Vocation.assassin && vocation2 != Vocation.assassin)
				{
					result = Vocation.assassin;
				}
				else if (vocation != Vocation.magician && vocation2 != Vocation.magician)
				{
					result = Vocation.magician;
				}
				else
				{
					result = Vocation.None;
				}
				return result;
			}
		}

		/// <summary>
		/// Regenerates fatigue from lastUpdateFatigueTime (converted with utcToLocalTime) to the
		/// current server time, adding one point per getFatigueUpdateSecs and capping at
		/// getFullFatigue. For example, stored 10, cap 100, 360 s per point and 1000 s elapsed
		/// gives 10 + 2 = 12. A stored value already at or above the cap is returned unchanged.
		/// </summary>
		public int fatigueSimulation
		{
			get
			{
				if (this.fatigue == null || this.lastUpdateFatigueTime <= 0u)
				{
					return 0;
				}
				int num = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFullFatigue", new object[0]);
				if (this.fatigue != null && (long)((ulong)this.fatigue.Value) >= num)
				{
					return (int)this.fatigue.Value;
				}
				uint curServerTime = MonoSingleton<NetMng>.Instance.CurServerTime32;
				uint num2 = MonoSingleton<NetMng>.Instance.utcToLocalTime(this.lastUpdateFatigueTime);
				if (curServerTime <= num2)
				{
					return 0;
				}
				int num3 = (int)(curServerTime - num2);
				int num4 = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFatigueUpdateSecs", new object[0]);
				return Mathf.Min((int)this.fatigue.Value + num3 / num4, num);
			}
		}

		/// <summary>
		/// Seconds until the next regenerated point, using the same steps as fatigueSimulation. In
		/// the example of 1000 s elapsed at 360 s per point this is 360 - 280 = 80. It is 0 when
		/// unset or at the cap.
		/// </summary>
		public int fatigueNextNeedTime
		{
			get
			{
				if (this.fatigue == null || this.lastUpdateFatigueTime <= 0u)
				{
					return 0;
				}
				int num = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFullFatigue", new object[0]);
				if (this.fatigue != null && (long)((ulong)this.fatigue.Value) >= num)
				{
					return 0;
				}
				uint curServerTime = MonoSingleton<NetMng>.Instance.CurServerTime32;
				uint num2 = MonoSingleton<NetMng>.Instance.utcToLocalTime(this.lastUpdateFatigueTime);
				if (curServerTime <= num2)
				{
					return 0;
				}
				int num3 = (int)(curServerTime - num2);
				int num4 = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFatigueUpdateSecs", new object[0]);
				int num5 = Mathf.Min((int)this.fatigue.Value + num3 / num4, num);
				if (num5 >= num)
				{
					return 0;
				}
				return num4 - num3 % num4;
			}
		}

		/// <summary>
		/// Seconds until the cap is reached. With 12 of 100 points, 360 s per point and 1000 s
		/// elapsed, this is 88 * 360 - 280 = 31400. It is 0 when unset or already full.
		/// </summary>
		public int fatigueFullNeedTime
		{
			get
			{
				if (this.fatigue == null || this.lastUpdateFatigueTime <= 0u)
				{
					return 0;
				}
				int num = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFullFatigue", new object[0]);
				if (this.fatigue != null && (long)((ulong)this.fatigue.Value) >= num)
				{
					return 0;
				}
				uint curServerTime = MonoSingleton<NetMng>.Instance.CurServerTime32;
				uint num2 = MonoSingleton<NetMng>.Instance.utcToLocalTime(this.lastUpdateFatigueTime);
				if (curServerTime <= num2)
				{
					return 0;
				}
				int num3 = (int)(curServerTime - num2);
				int num4 = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFatigueUpdateSecs", new object[0]);
				int num5 = Mathf.Min((int)this.fatigue.Value + num3 / num4, num);
				if (num5 >= num)
				{
					return 0;
				}
				return (num - num5) * num4 - num3 % num4;
			}
		}

		/// <summary>
		/// Sums vocation and fighting-devil powers when vocations is present, otherwise falls back
		/// to the server-sent serverPower. Reading fightDevils here also re-sorts that list.
		/// </summary>
		public int power
		{
			get
			{
				if (this.vocations != null)
				{
					int num = 0;
					using (List<VocationData>.Enumerator enumerator = this.vocations.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							VocationData current = enumerator.Current;
							num += current.power;
						}
					}
					List<DevilInfo> fightDevils = this.fightDevils;
					if (fightDevils != null)
					{
						using (List<DevilInfo>.Enumerator enumerator2 = fightDevils.GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								DevilInfo current2 = enumerator2.Current;
								num += current2.power;
							}
						}
					}
					return num;
				}
				return this.serverPower;
			}
		}

		/// <summary>
		/// Only the first dressed title counts. If that title is timed out, the result is null
		/// without looking further.
		/// </summary>
		public Title curTitle
		{
			get
			{
				if (this.titles != null)
				{
					int i = 0;
					int count = this.titles.Count;
					while (i < count)
					{
						Title title = this.titles[i];
						if (title.isDressed)
						{
							if (title.isTimeout)
							{
								return null;
							}
							return title;
						}
						else
						{
							i++;
						}
					}
				}
				return null;
			}
		}

		public int mapWholeScore
		{
			get
			{
				int num = 0;
				for (int i = 0; this.mapWholeScores != null && i < this.mapWholeScores.Length; i++)
				{
					num += this.mapWholeScores[i];
				}
				return num;
			}
		}

		/// <summary>
		/// Bit 0 of status.
		/// </summary>
		public bool online
		{
			get
			{
				return (this.status & 1u) == 1u;
			}
		}

		/// <summary>
		/// Deep copy made by serializing to a stream and deserializing back. The new VocationData
		/// entries are then re-linked to the copy through updateVocationData.
		/// </summary>
		public RoleInfo clone()
		{
			RoleInfo t;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				Serializer.Serialize<RoleInfo>(memoryStream, this);
				memoryStream.Seek(0L, SeekOrigin.Begin);
				RoleInfo roleInfo = (RoleInfo)Serializer.Deserialize(typeof(RoleInfo), memoryStream);
				roleInfo.updateVocationData();
				t = roleInfo;
			}
			return t;
		}

		/// <summary>
		/// Applies the members set in roleInfo onto this instance via protobuf-net Merge. Null
		/// nullable members are not written and leave current values alone. Lists are replaced
		/// because of OverwriteList. Vocation data is re-linked only when the update carries level,
		/// vocations, titles or sprite infos.
		/// </summary>
		public void mergeUpdate(RoleInfo roleInfo)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				Serializer.Serialize<RoleInfo>(memoryStream, roleInfo);
				memoryStream.Seek(0L, SeekOrigin.Begin);
				Serializer.Merge(memoryStream, this);
				if (roleInfo.level != 0 || roleInfo.vocations != null || roleInfo.titles != null || roleInfo.spriteInfos != null)
				{
					this.updateVocationData();
				}
			}
		}

		public void updateVocationData()
		{
			if (this.vocations != null)
			{
				using (List<VocationData>.Enumerator enumerator = this.vocations.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						VocationData current = enumerator.Current;
						current.ownerUpdate(this);
					}
				}
			}
		}

		public VocationData getVocData(Vocation vocation)
		{
			if (this.vocations != null)
			{
				using (List<VocationData>.Enumerator enumerator = this.vocations.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						VocationData current = enumerator.Current;
						if (current.vocation == (uint)vocation)
						{
							return current;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Position in vocations, or -1 when absent or vocations is null.
		/// </summary>
		public int getVocIndex(Vocation vocation)
		{
			if (this.vocations != null)
			{
				int i = 0;
				int count = this.vocations.Count;
				while (i < count)
				{
					if (this.vocations[i].vocation == (uint)vocation)
					{
						return i;
					}
					i++;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns a pair of a working copy of srcItem and the item currently equipped in the same
		/// slot. The copy takes the equipped item's level, or 0 when the slot is empty. For
		/// non-equipment, unknown items, or equipment with no needed vocation, the pair is srcItem
		/// itself with null. equips is indexed with weapon as slot 0.
		/// </summary>
		public Item[] getTempItemWithEquiped(Item srcItem)
		{
			ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(srcItem.baseID);
			if (info == null || info.type != ItemType.Equip || info.needVocation == Vocation.None)
			{
				return new Item[]
				{
					srcItem,
					null
				};
			}
			Item tempItem = Item.fromBase64String(srcItem.ToString());
			VocationData vocData = this.getVocData(info.needVocation);
			Item item = (vocData == null) ? null : vocData.equips[info.equipPart - EquipPart.weapon];
			tempItem.level = ((item == null) ? 0u : item.level);
			return new Item[]
			{
				tempItem,
				item
			};
		}

		/// <summary>
		/// Unrecognised flags return 0, and fatigue uses the regenerated value rather than the
		/// stored one.
		/// </summary>
		public int getMoney(CommonFlag commonFlag)
		{
			if (commonFlag == CommonFlag.eCoin)
			{
				return (int)this.money.Value;
			}
			if (commonFlag == CommonFlag.eIngot)
			{
				return (int)this.vipMoney.Value;
			}
			if (commonFlag == CommonFlag.ePVPScore)
			{
				return (int)this.pvpScore.Value;
			}
			if (commonFlag == CommonFlag.eExp)
			{
				return (int)this.exp.Value;
			}
			if (commonFlag == CommonFlag.eFatigue)
			{
				return this.fatigueSimulation;
			}
			if (commonFlag == CommonFlag.eGuildMoney)
			{
				return (int)this.guildMoney.Value;
			}
			if (commonFlag == CommonFlag.eCupRaceMoney)
			{
				return (int)this.cupRaceMoney.Value;
			}
			if (commonFlag == CommonFlag.eLhmyMoney)
			{
				return (int)this.lhmyMoney.Value;
			}
			return 0;
		}

		/// <summary>
		/// Positive when item is stronger than what is equipped in its slot. When the slot is
		/// empty, the item's full power is returned.
		/// </summary>
		public int compareEquipPower(Item item)
		{
			int power = item.power;
			ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(item.baseID);
			VocationData vocData = this.getVocData(info.needVocation);
			if (vocData != null && vocData.equips != null && vocData.equips[info.equipPart - EquipPart.weapon] != null)
			{
				return power - vocData.equips[info.equipPart - EquipPart.weapon].power;
			}
			return power;
		}

		/// <summary>
		/// Non-equipment must be bag-usable and within the role's level. Equipment checks the level
		/// of the vocation it needs, so it fails when the role lacks that vocation.
		/// </summary>
		public bool isCanUse(Item item)
		{
			if (item == null || item.baseID == 0)
			{
				return false;
			}
			ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(item.baseID);
			if (info == null)
			{
				return false;
			}
			if (info.type != ItemType.Equip)
			{
				return info.canBagUse && info.needLevel <= this.level;
			}
			VocationData vocData = this.getVocData(info.needVocation);
			return vocData != null && vocData.level >= info.needLevel;
		}
	}
}
