/*
 * Protobuf-serialized map chest record whose packed baseID is split into difficulty, section and
 * position digits.
 */
using SOLVATOR;
using ProtoBuf;
using UnityEngine;

namespace SOLVATOR
{
	[ProtoContract]
	public class MapChest
	{
		[ProtoMember(1)]
		public int baseID
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public bool isOpen
		{
			get;
			set;
		}

		/// <summary>
		/// For example, baseID 31205 gives difficulty 3, section 12 and pos 5.
		/// </summary>
		public int difficulty
		{
			get
			{
				return this.baseID / 10000;
			}
		}

		public int section
		{
			get
			{
				return this.baseID % 10000 / 100;
			}
		}

		public int pos
		{
			get
			{
				return this.baseID % 100;
			}
		}

		public int needStar;
	}
}
