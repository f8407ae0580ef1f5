/*
 * Data of one item, plus the lookups and text built on it. getAttrs scales the stored attrs to a
 * given level, and power, powerMax, attrAddition and every description go through it. Strengthen
 * state depends on whether ItemUpTab has a row for level + 1. ToString and fromBase64String pass
 * the item through protobuf and Base64, and clone uses them to make the independent copy that
 * attrDescWithNextBrief raises by one level.
 */
using System;
using System.IO;
using System.Text;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	// an item of the bag or an equipment; attrs are (CommonFlag, value) pairs at level 0, each strengthen level adds a tenth
	[ProtoContract]
	public class Item
	{
		[ProtoMember(1)]
		public uint dbid { get; set; }

		[ProtoMember(2)]
		public int baseID { get; set; }

		[ProtoMember(3)]
		public uint? curCount { get; set; }

		[ProtoMember(4)]
		public uint level { get; set; }

		[ProtoMember(5)]
		public uint genQuality { get; set; }

		[ProtoMember(6)]
		public int[] attrs { get; set; }

		[ProtoMember(7)]
		public int[] boneEffects { get; set; }

		[ProtoMember(8)]
		public int[] resolves { get; set; }

		public ItemInfoTab itemBase
		{
			get
			{
				ItemInfoTab info;
				// Callers such as quality and isCurMaxLevel treat a null result as an unknown
				// item.
				MonoSingleton<ResTableMng>.Instance.tryGetInfo<ItemInfoTab>(this.baseID, out info);
				return info;
			}
		}

		public string name
		{
			get
			{
				// The name comes from CommonFlagData by id, with a count of 0.
				return new CommonFlagData(this.baseID, 0).Name;
			}
		}

		public ItemQuality quality
		{
			get
			{
				// A generated quality above 0 overrides the table's quality.
				if (this.genQuality > 0)
				{
					return (ItemQuality)this.genQuality;
				}
				ItemInfoTab info = this.itemBase;
				return (info == null) ? ItemQuality.Normal : info.quality;
			}
		}

		public int tempCount
		{
			get
			{
				// A missing count reads as 0.
				return (int)(this.curCount ?? 0);
			}
		}

		public int suitID
		{
			get
			{
				// Scans every suit row in turn. The first suit that lists this baseID wins, and -1
				// means the item is in no suit.
				foreach (SuitInfoTab suit in MonoSingleton<ResTableMng>.Instance.getTable<SuitInfoTab>().Values)
				{
					if (suit.equips != null && Array.IndexOf(suit.equips, this.baseID) >= 0)
					{
						return suit.id;
					}
				}
				return -1;
			}
		}

		public bool isMaxLevel
		{
			get
			{
				// The item is at the top level when ItemUpTab has no row for level + 1.
				return !MonoSingleton<ResTableMng>.Instance.hasKey<ItemUpTab>((int)this.level + 1);
			}
		}

		// the next level needs a higher level of the vocation that wears it
		public bool isCurMaxLevel
		{
			get
			{
				ItemInfoTab info = this.itemBase;
				if (this.isMaxLevel || info == null || MonoSingleton<LocalMng>.Instance.m_roleInfo == null)
				{
					return false;
				}
				VocationData vocData = MonoSingleton<LocalMng>.Instance.m_roleInfo.getVocData(info.needVocation);
				// Example: the next row needs vocation level 30 and the vocation is at 25, so this
				// is true. A role without that vocation gives false.
				return vocData != null && MonoSingleton<ResTableMng>.Instance.getInfo<ItemUpTab>((int)this.level + 1).needVocLv > vocData.level;
			}
		}

		public CommonFlagData[] strengthenCost
		{
			get
			{
				// Costs from the next level's row, or null at the top level.
				return this.isMaxLevel ? null : MonoSingleton<ResTableMng>.Instance.getInfo<ItemUpTab>((int)this.level + 1).costs;
			}
		}

		public CommonFlagData[] getAttrs(uint lv)
		{
			// attrs holds flag and value pairs, so with an odd length the last entry is ignored by
			// the integer division.
			int count = (this.attrs == null) ? 0 : this.attrs.Length / 2;
			CommonFlagData[] ret = new CommonFlagData[count];
			for (int i = 0; i < count; i++)
			{
				// Integer math: value 50 at level 3 gives 50 * 13 / 10 = 65.
				ret[i] = new CommonFlagData((CommonFlag)this.attrs[i * 2], this.attrs[i * 2 + 1] * (10 + (int)lv) / 10);
			}
			return ret;
		}

		public void attrAddition(UnitAttrSet att)
		{
			foreach (CommonFlagData data in this.getAttrs(this.level))
			{
				MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(att, data, false);
			}
		}

		public int power
		{
			get
			{
				return MonoSingleton<LocalMng>.Instance.getPowerFromCommonDataArray(null, this.getAttrs(this.level));
			}
		}

		// power at the highest strengthen level: compares equipment apart from their levels
		public int powerMax
		{
			get
			{
				// Takes the ItemUpTab row count as the highest level.
				return MonoSingleton<LocalMng>.Instance.getPowerFromCommonDataArray(null, this.getAttrs((uint)(MonoSingleton<ResTableMng>.Instance.getTable<ItemUpTab>().Count)));
			}
		}

		protected string genAttrDesc(bool withNext)
		{
			StringBuilder sb = new StringBuilder();
			CommonFlagData[] cur = this.getAttrs(this.level);
			// next is built even at max level, but it is read only when a next level exists.
			CommonFlagData[] next = this.getAttrs(this.level + 1);
			for (int i = 0; i < cur.Length; i++)
			{
				if (i > 0)
				{
					sb.Append('\n');
				}
				sb.Append(MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(null, cur[i], true));
				if (withNext && !this.isMaxLevel)
				{
					// Each line gets a green gain showing what the next level adds.
					sb.AppendFormat(" [00ff00](+{0})[-]", next[i].Count - cur[i].Count);
				}
			}
			return sb.ToString();
		}

		public string attrDescBrief
		{
			get
			{
				return this.genAttrDesc(false);
			}
		}

		public string attrDescWithNextBrief
		{
			get
			{
				if (this.isMaxLevel)
				{
					return this.attrDescBrief;
				}
				// The copy goes through Base64, so raising its level leaves this item unchanged.
				Item next = this.clone();
				next.level++;
				return next.attrDescBrief;
			}
		}

		protected string suitDesc(VocationData vocData)
		{
			int id = this.suitID;
			if (id < 0)
			{
				return string.Empty;
			}
			SuitInfoTab suit = MonoSingleton<ResTableMng>.Instance.getInfo<SuitInfoTab>(id);
			int count;
			// No vocation data, or no entry for this suit, counts as 0 pieces worn.
			if (vocData == null || !vocData.suitDict.TryGetValue(id, out count))
			{
				count = 0;
			}
			// Appends a blank line, then the suit name in its quality color and the pieces worn
			// out of the suit's total, as (2/5).
			return string.Format("\n\n{0}{1}[-] ({2}/{3})", Quality.color(suit.itemQuality), suit.name, count, suit.equips.Length);
		}

		public string attrDesc(VocationData vocData)
		{
			return this.genAttrDesc(false) + this.suitDesc(vocData);
		}

		public string attrDescWithNext(VocationData vocData)
		{
			return this.genAttrDesc(true) + this.suitDesc(vocData);
		}

		// a shared item link: go to the map it drops from
		public void checkSourceMapID(int mapID)
		{
			SceneInfoTab mapInfo;
			// Unknown map: it just shows the item.
			if (!MonoSingleton<ResTableMng>.Instance.tryGetInfo<SceneInfoTab>(mapID, out mapInfo))
			{
				IBaseUI<UIShow>.simpleShow(this);
			}
			else if (MonoSingleton<LocalMng>.Instance.m_roleInfo.level < mapInfo.needLevel)
			{
				// Role below the map's needed level: a red tip, and no travel.
				IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]需要角色等级: {0}", mapInfo.needLevel), 28);
			}
			else if (!MonoSingleton<LocalMng>.Instance.isMapUnlock(mapID))
			{
				IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]关卡未解锁", 28);
			}
			else
			{
				// All checks passed: it opens the town map at the map's difficulty, section and
				// index.
				IBaseUI<UITownMap>.simpleShow(mapInfo.difficulty, mapInfo.section, mapInfo.index);
			}
		}

		public Item clone()
		{
			return Item.fromBase64String(this.ToString());
		}

		public override string ToString()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				Serializer.Serialize<Item>(ms, this);
				// ToArray copies the whole stream whatever its position.
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		public static Item fromBase64String(string str)
		{
			using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(str)))
			{
				return Serializer.Deserialize<Item>(ms);
			}
		}
	}
}
