/*
 * Protobuf-net wrapper of a mail list; HasNew stays outside the contract, and AttachmentMailCount
 * counts the mails with at least one attachment.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class MailList
	{
		[ProtoMember(1)]
		public List<Mail> mails { get; set; }

		// a mail came since the list was last seen
		public bool HasNew;

		public int AttachmentMailCount
		{
			get
			{
				int count = 0;
				// A null list counts 0.
				if (this.mails != null)
				{
					foreach (Mail mail in this.mails)
					{
						if (mail.hasAttachment)
						{
							count++;
						}
					}
				}
				return count;
			}
		}
	}
}
