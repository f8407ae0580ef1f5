/*
 * Protobuf-net contract of one mail: an id, a title, a uint time and the attached items.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class Mail
	{
		[ProtoMember(1)]
		public uint dbid { get; set; }

		[ProtoMember(2)]
		public string title { get; set; }

		[ProtoMember(3)]
		public uint time { get; set; }

		[ProtoMember(4)]
		public List<Item> attachments { get; set; }

		/// <summary>
		/// Not serialized; a null list and an empty list both count as no attachment.
		/// </summary>
		public bool hasAttachment
		{
			get
			{
				return this.attachments != null && this.attachments.Count > 0;
			}
		}
	}
}
