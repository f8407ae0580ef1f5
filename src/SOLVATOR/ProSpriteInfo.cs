/*
 * Holds one sprite's protobuf-serialized state and derives skill, attributes and power from table
 * lookups and script formulas. attrSet and power are cached in non-serialized fields, so clone
 * produces a copy that recomputes them on first use.
 */
using System.Collections.Generic;
using System.IO;
using SOLVATOR;
using ProtoBuf;
using UnityEngine;

namespace SOLVATOR
{
	[ProtoContract]
	public class SpriteInfo
	{
		public static int unFightAttrAddition = 20;

		[ProtoMember(1)]
		public int baseID
		{
			get;
			set;
		}

		[ProtoMember(2, DataFormat = DataFormat.TwosComplement)]
		public int level
		{
			get;
			set;
		}

		[ProtoMember(3)]
		public uint? exp
		{
			get;
			set;
		}

		[ProtoMember(4)]
		public bool isFight
		{
			get;
			set;
		}

		[ProtoMember(5)]
		public int useStuffCount
		{
			get;
			set;
		}

		/// <summary>
		/// Starts at the stage table's skillID and steps to the next ID while that skill exists and
		/// its learnLevel is within this level. For example, base 500 with 501 learned at 10 and
		/// 502 at 20 gives 501 at level 15.
		/// </summary>
		public int skillID
		{
			get
			{
				int num = MonoSingleton<ResTableMng>.Instance.getInfo<SpriteStageInfoTab>(this.baseID).skillID;
				for (;;)
				{
					SkillInfoTab skillInfoTab;
					if (!MonoSingleton<ResTableMng>.Instance.tryGetInfo<SkillInfoTab>(num + 1, out skillInfoTab))
					{
						break;
					}
					if (skillInfoTab.learnLevel > this.level)
					{
						break;
					}
					num++;
				}
				return num;
			}
		}

		public int scriptUnitIndex
		{
			get
			{
				return 1300 + this.baseID;
			}
		}

		/// <summary>
		/// Filled once by the CSSpriteAttr script on first read and not recomputed afterward.
		/// </summary>
		public UnitAttrSet attrSet
		{
			get
			{
				if (this._cacheAttrSet == null)
				{
					this._cacheAttrSet = new UnitAttrSet();
					this._cacheAttrSet.zero();
					MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSSpriteAttr", "formula", new object[]
					{
						this,
						this._cacheAttrSet,
						false,
						false
					});
				}
				return this._cacheAttrSet;
			}
		}

		/// <summary>
		/// Runs the same formula with the third argument true into a fresh attribute set and
		/// returns the text result. The cache is not touched.
		/// </summary>
		public string attrDesc
		{
			get
			{
				UnitAttrSet unitAttrSet = new UnitAttrSet();
				unitAttrSet.zero();
				return (string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSSpriteAttr", "formula", new object[]
				{
					this,
					unitAttrSet,
					true,
					false
				});
			}
		}

		/// <summary>
		/// Computed from attrSet and cached. A result of 0 or less is not kept, so it is recomputed
		/// on every read.
		/// </summary>
		public int power
		{
			get
			{
				if (this._cachePower <= 0)
				{
					this._cachePower = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSItemPower", "formula2", new object[]
					{
						this.attrSet
					});
				}
				return this._cachePower;
			}
		}

		public int skillLevel
		{
			get
			{
				return MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(this.skillID).level;
			}
		}

		public int skillUseCount
		{
			get
			{
				return MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(this.skillID).useCount;
			}
		}

		/// <summary>
		/// True when the local role owns any sprite with the same baseID.
		/// </summary>
		public bool isBuyed
		{
			get
			{
				if (MonoSingleton<LocalMng>.Instance.m_roleInfo.spriteInfos != null)
				{
					using (List<SpriteInfo>.Enumerator enumerator = MonoSingleton<LocalMng>.Instance.m_roleInfo.spriteInfos.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							SpriteInfo current = enumerator.Current;
							if (current.baseID == this.baseID)
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		public SpriteInfo clone()
		{
			SpriteInfo result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				Serializer.Serialize<SpriteInfo>(memoryStream, this);
				memoryStream.Seek(0L, SeekOrigin.Begin);
				result = (SpriteInfo)Serializer.Deserialize(typeof(SpriteInfo), memoryStream);
			}
			return result;
		}

		protected UnitAttrSet _cacheAttrSet;

		protected int _cachePower;
	}
}
