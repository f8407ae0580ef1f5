/*
 * Protobuf mission records from the server, with derived properties that combine the stored fields
 * with the NetMng clock and the MissionInfoTab row for baseID. The constructor stamps the client
 * time so online-gift progress can keep advancing locally between server updates, and the open,
 * remaining-day and time-label checks compare server time against start and end times converted
 * with utcToLocalTime.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace SOLVATOR
{
	[ProtoContract]
	public class Mission
	{
		public Mission()
		{
			// Stamped once at construction; complete measures elapsed seconds from this value.
			this.getClientTime = MonoSingleton<NetMng>.Instance.CurClientTime32;
		}

		[ProtoMember(1)]
		public int baseID
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public int serverComplete
		{
			get;
			set;
		}

		public int complete
		{
			get
			{
				MissionInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<MissionInfoTab>(this.baseID);
				// Online gifts still short of needComplete add locally elapsed seconds, capped at
				// needComplete: server 100, 30 seconds elapsed and need 120 gives 120.
				if (info.type == MissionType.eOnlineGift && info.needComplete > this.serverComplete)
				{
					int num = (int)(MonoSingleton<NetMng>.Instance.CurClientTime32 - this.getClientTime);
					return Math.Min(this.serverComplete + num, info.needComplete);
				}
				return this.serverComplete;
			}
		}

		[ProtoMember(3)]
		public bool isFinish
		{
			get;
			set;
		}

		[ProtoMember(4)]
		public uint startTime
		{
			get;
			set;
		}

		[ProtoMember(5)]
		public uint endTime
		{
			get;
			set;
		}

		public bool IsOpenByServer
		{
			get
			{
				// A zero startTime means the mission has no start restriction.
				if (this.startTime == 0u)
				{
					return true;
				}
				uint num = MonoSingleton<NetMng>.Instance.CurServerTime32 - NetMng.TomorrowDelaySecond;
				uint num2 = MonoSingleton<NetMng>.Instance.utcToLocalTime(this.startTime) - NetMng.TomorrowDelaySecond;
				return num >= num2;
			}
		}

		public int RemainDays
		{
			get
			{
				// Returns 0 when not yet open or already ended, and -1 when endTime is zero or the
				// end lies more than 1000 days away.
				if (!this.IsOpenByServer)
				{
					return 0;
				}
				if (this.endTime == 0u)
				{
					return -1;
				}
				uint num = MonoSingleton<NetMng>.Instance.CurServerTime32 - NetMng.TomorrowDelaySecond;
				uint num2 = MonoSingleton<NetMng>.Instance.utcToLocalTime(this.endTime) - NetMng.TomorrowDelaySecond;
				if (num >= num2)
				{
					return 0;
				}
				long num3 = (long)((ulong)(num2 - num));
				long num4 = num3 / 86400L;
				// Partial days round up, so 90000 seconds left gives 2.
				if (num3 % 86400L != 0L)
				{
					num4 += 1L;
				}
				if (num4 > 1000L)
				{
					return -1;
				}
				return (int)num4;
			}
		}

		public string TimeDesc
		{
			get
			{
				uint curServerTime = MonoSingleton<NetMng>.Instance.CurServerTime32;
				if (this.startTime > 0u)
				{
					uint num = MonoSingleton<NetMng>.Instance.utcToLocalTime(this.startTime);
					if (curServerTime < num)
					{
						return "[ff0000]未开放";
					}
				}
				if (this.endTime == 0u)
				{
					return "[ffffff]永久";
				}
				uint num2 = MonoSingleton<NetMng>.Instance.utcToLocalTime(this.endTime);
				if (curServerTime >= num2)
				{
					return "[ff0000]已过期";
				}
				long num3 = (long)((ulong)(num2 - curServerTime));
				// More than 157680000 seconds (1825 days) away is labelled the same as having no
				// end time.
				if (num3 > 157680000L)
				{
					return "[ffffff]永久";
				}
				// Otherwise the label is green text with the formatted end time.
				return "[00ff00]" + MonoSingleton<NetMng>.Instance.secondsToDate(num2, "yyyy/MM/dd HH:mm") + " 结束";
			}
		}

		/// <summary>
		/// Client clock at construction; it has no ProtoMember, so it is not serialized.
		/// </summary>
		public uint getClientTime;
	}

	[ProtoContract]
	public class MissionList
	{
		[ProtoMember(1)]
		public List<Mission> missions
		{
			get;
			set;
		}
	}
}
