/*
 * Packs the visible state of a town player into a small protobuf message: identity fields, one
 * 32-bit position word and a 13-byte array. The logic properties encode and decode each value into
 * fixed slots of that word and array. Bytes 0-4 hold model IDs, 5-6 bone effects, 7 the sprite
 * base ID, 8 a title index, 9 the wing, 10 HP percent, 11 vocation and 12 the skill index. The
 * factory methods fill these slots from VocationData, RoleInfo or the unit the scene camera
 * follows. isSameRender compares the appearance bytes, and clone copies the object through a
 * protobuf round trip.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

#region 域访问

namespace SOLVATOR
{
    [ProtoBuf.ProtoContract()]
    public class TownAoiData
    {
        #region backup member

        [ProtoBuf.ProtoMember(1)]
        public uint dbid { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public string name { get; set; }
        
        [ProtoBuf.ProtoMember(3)]
        public int sceneID { get; set; }

        [ProtoBuf.ProtoMember(4)]
        public uint _compressPos { get; set; }

        /// <summary>
        /// The accessors below index bytes 0 to 12 directly, so they rely on the array holding at
        /// least 13 entries; OverwriteList makes deserialization replace this default array instead
        /// of appending to it.
        /// </summary>
        [ProtoBuf.ProtoMember(5, OverwriteList = true)]
        public byte[] _compressBytes = new byte[13];

        #endregion

        #region logic member
        
        /// <summary>
        /// Not a protobuf member, so clone copies it by hand.
        /// </summary>
        public float lastAoiTime = 0f;
        
        public Vector3 pos
        {
            get
            {
                const float MaxX = 100;
                const float MaxY = 12;
                const float MaxZ = 100;

                // Each axis stores tenths of a unit offset by its Max constant: X in bits 0-11, Y
                // in bits 12-19, Z in bits 20-31, giving a decodable range of -100 to 309.5 for X
                // and Z and -12 to 13.5 for Y.
                float cx = (_compressPos & 0x0fff) * 0.1f - MaxX;
                float cy = ((_compressPos >> 12) & 0x0ff) * 0.1f - MaxY;
                float cz = ((_compressPos >> 20) & 0x0fff) * 0.1f - MaxZ;
                return new Vector3(cx, cy, cz);
            }
            set
            {
                const float MaxX = 100;
                const float MaxY = 12;
                const float MaxZ = 100;

                // Values outside the range clamp to the nearest edge and precision is 0.1; e.g. x
                // = 5.23 gives round(1052.3) = 1052, which decodes back to 5.2.
                uint cx = (uint)Mathf.Clamp(Mathf.RoundToInt((value.x + MaxX) * 10f), 0, (1 << 12) - 1);
                uint cy = (uint)Mathf.Clamp(Mathf.RoundToInt((value.y + MaxY) * 10f), 0, (1 << 8) - 1);
                uint cz = (uint)Mathf.Clamp(Mathf.RoundToInt((value.z + MaxZ) * 10f), 0, (1 << 12) - 1);
                _compressPos = cx | (cy << 12) | (cz << 20);
            }
        }

        public int[] modelIDs
        {
            get
            {
                int[] results = new int[5];

                for (int i = 0; i < 5; i++)
                {
                    results[i] = _compressBytes[i];
                }

                return results;
            }
            set
            {
                for (int i = 0; i < 5; i++)
                {
                    // Needs at least five entries; each ID is cast to a byte, so only values 0 to
                    // 255 come back unchanged.
                    _compressBytes[i] = (byte)value[i];
                }
            }
        }

        public int[] boneEffects
        {
            get
            {
                int[] results = new int[2];

                for (int i = 0; i < 2; i++)
                {
                    results[i] = _compressBytes[i + 5];
                }

                return results;
            }
            set
            {
                for (int i = 0; i < 2; i++)
                {
                    // A null array sets both bone-effect bytes to 0; a non-null one needs at least
                    // two entries.
                    _compressBytes[i + 5] = (byte)(value != null ? value[i] : 0);
                }
            }
        }

        /// <summary>
        /// 必须指定0的情况下，为了兼容旧数据，使用引用定0为空
        /// </summary>
        public SpriteInfo spriteInfo
        {
            get
            {
                if(_compressBytes[7] > 0)
                {
                    // The returned object is new and carries only baseID, so changing it does not
                    // write back into the byte array.
                    SpriteInfo spriteInfo = new SpriteInfo();
                    spriteInfo.baseID = _compressBytes[7];
                    return spriteInfo;
                }
                return null;
            }
            set
            {
                _compressBytes[7] = (byte)(value != null ? value.baseID : 0);
            }
        }

        public int titleID
        {
            get
            {
                // Byte 8 holds a 1-based position in the ascending list of TitleInfoTab keys, not
                // the title ID itself; e.g. keys 30, 10, 20 sort to 10, 20, 30, so byte 2 decodes
                // to 20, and a position past the table size decodes to 0.
                if (_compressBytes[8] > 0)
                {
                    Dictionary<int, TitleInfoTab> tbl = MonoSingleton<ResTableMng>.Instance.getTable<TitleInfoTab>();
                    int[] baseIDs = new int[tbl.Count];
                    int baseIDsCount = 0;
                    foreach (var ti in tbl)
                    {
                        baseIDs[baseIDsCount] = ti.Key;
                        ++baseIDsCount;
                    }
                    Array.Sort(baseIDs);
                    if(_compressBytes[8] <= baseIDsCount)
                    {
                        return baseIDs[_compressBytes[8] - 1];
                    }
                    return 0;
                }
                return 0;
            }
            set
            {
                if(value > 0)
                {
                    Dictionary<int, TitleInfoTab> tbl = MonoSingleton<ResTableMng>.Instance.getTable<TitleInfoTab>();
                    int[] baseIDs = new int[tbl.Count];
                    int baseIDsCount = 0;
                    foreach (var ti in tbl)
                    {
                        baseIDs[baseIDsCount] = ti.Key;
                        ++baseIDsCount;
                    }
                    Array.Sort(baseIDs);
                    // If value is not a key of the table, no match is found and byte 8 keeps its
                    // previous value.
                    for (int i = 0; i < baseIDsCount; ++i)
                    {
                        if (baseIDs[i] == value)
                        {
                            _compressBytes[8] = (byte)(i + 1);
                            break;
                        }
                    }
                }
                else
                {
                    _compressBytes[8] = 0;
                }
            }
        }

        public int wingID
        {
            get
            { 
                // Byte 9 stores value / 1000 * 80 + value % 1000; e.g. wing 2005 packs to 165, and
                // 165 / 80 = 2 with 165 % 80 = 5 decodes back to 2005, which round-trips only
                // while value % 1000 is below 80 and the packed number fits in a byte.
                return _compressBytes[9] / 80 * 1000 + _compressBytes[9] % 80;
            }
            set
            {
                _compressBytes[9] = (byte)(value / 1000 * 80 + value % 1000);
            }
        }

        public int hpPercent
        {
            get { return _compressBytes[10]; }
            set { _compressBytes[10] = (byte)value; }
        }

        public Vocation vocation
        {
            get { return (Vocation)_compressBytes[11]; }
            set { _compressBytes[11] = (byte)value; }
        }

        public SkillIndex skillIndex
        {
            get 
            {
                // A stored byte b other than 0 decodes to enum value b - 1, matching the setter's
                // + 1.
                if (_compressBytes[12] == 0)
                {
                    return SkillIndex.None;
                }
                return (SkillIndex)(_compressBytes[12] - 1);
            }
            set
            {
                _compressBytes[12] = (byte)((int)value + 1);
            }
        }

        #endregion

        public bool isSameRender(TownAoiData townAoiData)
        {
            // Only bytes 0-9 are compared: models, bone effects, sprite, title index and wing; HP,
            // vocation, skill index, position and name play no part.
            for (int i = 0; i < 10; i++)
            {
                if (_compressBytes[i] != townAoiData._compressBytes[i])
                {
                    return false;
                }
            }

            return true;
        }

        public TownAoiData clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Round-trips the protobuf members through a memory stream; lastAoiTime is not one
                // of them and is set afterwards.
                ProtoBuf.Serializer.Serialize(ms, this);
                ms.Seek(0, SeekOrigin.Begin);
                TownAoiData data = (TownAoiData)ProtoBuf.Serializer.Deserialize(typeof(TownAoiData), ms);
                data.lastAoiTime = lastAoiTime;
                return data;
            }
        }

        public static TownAoiData fromVoctionData(VocationData vocData)
        {
            TownAoiData data = new TownAoiData();
            data.modelIDs = MonoSingleton<UnitGenerator>.Instance.getEquipModelIDArray(vocData, true);
            // Bone effects come only from the first equipment slot, so equips must have at least
            // one entry.
            data.boneEffects = vocData.equips[0].boneEffects;
            Wing wing = vocData.curWing;
            // No wing, or a hidden one, packs as 0.
            data.wingID = wing == null || wing.isHided ? 0 : wing.baseID;
            // HP starts at full; position, name, sprite and title stay at their defaults unless a
            // caller such as fromRoleInfo sets them.
            data.hpPercent = 100;
            data.vocation = (Vocation)vocData.vocation;
            return data;
        }

        public static TownAoiData fromRoleInfo(RoleInfo roleInfo, int a = 0)
        {
            // a selects which vocation entry of the role to pack, defaulting to the first.
            VocationData v = roleInfo.vocations[a];
            TownAoiData data = fromVoctionData(v);
            data.dbid = roleInfo.dbid;
            data.name = roleInfo.name;
            data.spriteInfo = roleInfo.fightSpriteInfo;
            Title title = roleInfo.curTitle;
            data.titleID = title == null ? 0 : title.baseID;
            return data;
        }

        public static TownAoiData fromLocalCtrlUnit()
        {
            RoleInfo roleInfo = MonoSingleton<LocalMng>.Instance.m_roleInfo;
            Unit unit = MonoSingleton<SceneCamera>.Instance.AttachUnit;
            VocationData v = unit.m_playerData;

            // The vocation index comes from the vocation the followed unit is playing, so the
            // packed equipment follows that unit instead of entry 0.
            int index = roleInfo.getVocIndex((Vocation)v.vocation);
            TownAoiData data = fromRoleInfo(roleInfo, index);
            data.pos = unit.m_cachedTransform.localPosition;
            // Rounding up means any HP above 0 packs as at least 1, e.g. 42.1 becomes 43.
            data.hpPercent = Mathf.CeilToInt(unit.FinalAttrSet.hpPercent);
            data.skillIndex = SkillIndex.None;
            SkillIndex skill = unit.getLaseUseSkill();
            if (skill != SkillIndex.None)
            {
                ISkill s = unit.getSkill(skill);
                // The last used skill is reported only if it started less than 3 seconds ago;
                // otherwise skillIndex stays None.
                if (Utility.curTime - s.m_startTime < 3f)
                {
                    data.skillIndex = skill;
                }
            }
            return data;
        }
    }
}
#endregion
