/*
 * Defines the protobuf-serializable data shapes for a ranked duel mode and for wings. WCVSInfo
 * stores one fighter's figures and derives a second and third vocation from the stored main one,
 * turning all three into photo names through VocationData. WCRecord pairs two such fighters for a
 * round, and WCRecordList wraps a list of these records. WCInfo packs two flags into the decimal
 * digits of one status number, CommonThreeFlag parses a delimited config string, and Wing reports
 * its dressed, hidden and expired state.
 */
namespace SOLVATOR
{
	using System;
	using System.Collections.Generic;
	using ProtoBuf;

    [ProtoContract]
	public class WCVSInfo
	{
        public WCVSInfo() {}

        [ProtoMember(1)]
		public uint dbid { get; set; }
		
		[ProtoMember(2)]
		public string name { get; set; }

        [ProtoMember(3)]
		public uint lv { get; set; }

        [ProtoMember(4)]
        public uint power { get; set; }

        [ProtoMember(5)]
        public uint mainVoc { get; set; }

        [ProtoMember(6)]
        public uint hpRemain { get; set; }

        [ProtoMember(7)]
        public uint hpRemain2 { get; set; }
        [ProtoMember(8)]
        public uint hpRemain3 { get; set; }


        /// <summary>
        /// Casts the raw serialized number directly, so a value with no matching Vocation member
        /// still comes through as that number.
        /// </summary>
        public Vocation mainVocation
        {
            get { return (Vocation)mainVoc; }
        }

        /// <summary>
        /// Maps warrior to assassin, and both assassin and magician to warrior; any other main
        /// vocation, including None, yields None.
        /// </summary>
        public Vocation secondVocation
        {
            get
            {
                switch (mainVocation)
                {
                    case Vocation.warrior:
                        return Vocation.assassin;

                    case Vocation.assassin:
                        return Vocation.warrior;

                    case Vocation.magician:
                        return Vocation.warrior;
                    default:
                        return Vocation.None;
                }
            }
        }

        /// <summary>
        /// Returns the first of warrior, assassin and magician that is neither the main nor the
        /// second vocation. For example, main magician gives second warrior, so this returns
        /// assassin.
        /// </summary>
        public Vocation thirdVocation
        {
            get
            {
                var mv = mainVocation;
                var sv = secondVocation;
                if (mv != Vocation.warrior && sv != Vocation.warrior)
                    return Vocation.warrior;
                if (mv != Vocation.assassin && sv != Vocation.assassin)
                    return Vocation.assassin;
                if (mv != Vocation.magician && sv != Vocation.magician)
                    return Vocation.magician;
                return Vocation.None;
            }
        }

        /// <summary>
        /// Builds a new array on every read, in the order main, second, third.
        /// </summary>
        public string[] photos
        {
            get
            {
                var strs = new string[3];
                strs[0] = VocationData.staticPhoto(mainVocation);
                strs[1] = VocationData.staticPhoto(secondVocation);
                strs[2] = VocationData.staticPhoto(thirdVocation);
                return strs;
            }
        }
	}
	#region proto
	[ProtoContract]
	public class WCRecord
	{
		[ProtoMember(1)]
		public uint round{ get; set; }
		[ProtoMember(2)]
		public WCVSInfo me{ get; set; }
		[ProtoMember(3)]
		public WCVSInfo enemy{ get; set; }
	}
	
	[ProtoContract]
	public class WCRecordList
	{
		[ProtoMember(1,IsRequired = true)]
		public List<WCRecord> records{ get; set; }
	}
	
	
	[ProtoContract]
	public class WCInfo
	{
        public WCInfo() { }

        [ProtoMember(1)]
        public RoleInfo lastChampion { get; set; }

        /// <summary>
        /// The ones digit holds the registered flag and the tens digit holds the worshiped flag.
        /// </summary>
        [ProtoMember(2)]
        public uint status { get; set; }
        public bool isRegisterd
        {
            get
            {
                return status % 10u != 0;
            }
            set
            {
                // Rewrites only the ones digit, so the tens digit is kept; for example, status 10
                // set to true becomes 11.
                status = (status / 10) * 10 + (uint)(value ? 1 : 0);
            }
        }
        public bool isWorshiped
        {
            get
            {
                return status / 10u != 0;
            }
            set
            {
                // Keeps only the ones digit and drops every higher digit; for example, status 11
                // set to false becomes 1.
                status = status % 10u + (uint)(value ? 10 : 0);
            }
        }

        [ProtoMember(3, IsRequired = true)]
        public List<TopInfo> vsInfos { get; set; }

        [ProtoMember(4)]
        public uint worshipCount { get; set; }
	}
	
	public class CommonThreeFlag
	{
		public int count;
		
		public CommonFlagData cfd;
		
		/// <summary>
		/// Reads entries split by ';', each as count:ID:Count, so "2:7:5" gives count 2 with ID 7
		/// and Count 5. Null or empty text returns null, and an entry with fewer than three fields
		/// throws on indexing.
		/// </summary>
		public static CommonThreeFlag[] parseItemArray(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			string[] array = text.Split(";"[0]);
            int num = array.Length;
			CommonThreeFlag[] array2 = new CommonThreeFlag[num];
			
			for (int i = 0; i < num; i++)
			{
				CommonThreeFlag ct = new CommonThreeFlag();
				CommonFlagData cfd = new CommonFlagData();
				string[] array3 = array[i].Split(":"[0]);
				ct.count=ConfigUtility.ParseInt(array3[0]);
				cfd.ID= ConfigUtility.ParseInt(array3[1]);
				cfd.Count= ConfigUtility.ParseInt(array3[2]);
				ct.cfd = cfd;
				
				array2[i] = ct;
			}
			return array2;
		}
	}
	#endregion
	#region  翅膀数据
	[ProtoContract]
	public class Wing
	{
        public Wing() { }

        [ProtoMember(1)] 
        public int baseID { get; set; }
        [ProtoMember(2)] 
        public uint timeout { get; set; }
        [ProtoMember(3)] 
        public int flag { get; set; }
        public bool isDressed { get { return flag > 0; } }
        /// <summary>
        /// Flag 2 also satisfies isDressed, so a hidden wing still counts as dressed.
        /// </summary>
        public bool isHided { get { return flag == 2; } }
        public bool isTimeout
        {
            get
            {
                // A converted time of 0 counts as never expiring; otherwise the wing expires only
                // once that time is strictly before the current server time.
                var ctime = NetMng.Instance.CurServerTime32;
                var getTime = NetMng.Instance.utcToLocalTime(timeout);
                if (getTime == 0 || getTime >= ctime)
                    return false;
                else
                    return true;
            }
        }
	}
	#endregion
}
