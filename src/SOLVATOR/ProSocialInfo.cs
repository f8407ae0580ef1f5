/*
 * Protobuf record of a player's social summary, with read-only helpers for display name, photo
 * string and online state.
 */
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class SocialInfo
	{
		[ProtoMember(1)]
		public uint dbid
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public string name
		{
			get;
			set;
		}

		[ProtoMember(3)]
		public uint photoID
		{
			get;
			set;
		}

		[ProtoMember(4)]
		public uint vip
		{
			get;
			set;
		}

		[ProtoMember(5)]
		public uint level
		{
			get;
			set;
		}

		[ProtoMember(6)]
		public uint power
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

		public bool online
		{
			get
			{
				// Online is bit 0 of status, so status 3 is online and status 2 is not.
				return (this.status & 1u) == 1u;
			}
		}
	}
}
