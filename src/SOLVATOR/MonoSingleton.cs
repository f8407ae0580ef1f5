/*
 * A lazily created singleton base for MonoBehaviour components that survives scene loads, plus a
 * packed uint ID with bit-field accessors and a pair of time spans. If no T exists yet, Instance
 * attaches one to the Main singleton's GameObject when that exists, otherwise to a new GameObject
 * named after T. Awake then registers whichever component woke last.
 */
using System;
using UnityEngine;

namespace SOLVATOR
{
	public class MonoSingleton<T> : MonoBehaviour where T : Component
	{
		static private T instance;

		static public T Instance
		{
			get
			{
				if (MonoSingleton<T>.instance == null)
				{
					if (MonoSingleton<Main>.HasInstance)
					{
						MonoSingleton<T>.instance = MonoSingleton<Main>.Instance.gameObject.AddComponent<T>();
					}
					else
					{
						MonoSingleton<T>.instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
					}
				}
				return MonoSingleton<T>.instance;
			}
		}

		static public bool HasInstance { get { return MonoSingleton<T>.instance != null; } }

		private Transform mTrans;

		public Transform m_cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

		protected virtual void Awake()
		{
			// A second copy only logs a warning and then replaces the stored instance.
			if (MonoSingleton<T>.instance != null)
			{
				Debug.LogWarning(string.Format("MonoSingleton<{0}> repeat: {1} and {2}", typeof(T).ToString(), MonoSingleton<T>.instance, this));
			}
			MonoSingleton<T>.instance = (T)(object)this;
		}
		protected virtual void OnDestroy()
		{
			MonoSingleton<T>.instance = null;
		}
		protected virtual void Start()
		{
			// Keeps the host GameObject alive across scene loads.
			DontDestroyOnLoad(gameObject);
		}

		public virtual void Clear()
		{
		}
	}

	//for dbid
	public struct Dbid
	{
		uint dbid;

		public ushort serverid
		{ 
			// serverid is the low 12 bits, type is bits 12 to 15 and param is the high 16 bits;
			// for example, 200709 gives serverid 5, type 1 and param 3.
			get { return (ushort)(dbid & 4095); }
		}
		//类型
		public DbidType type
		{ 
			get { return (DbidType)((dbid & 61440) >> 12); }
		}
		//额外数据
		public ushort param
		{
			get { return (ushort)((dbid & 4294901760) >> 16); }
		}

		Dbid(uint _dbid) { dbid = _dbid; }

		public override bool Equals(object obj) { return dbid == ((Dbid)obj).dbid; }
		public override int GetHashCode() { return dbid.GetHashCode(); }
		public override string ToString() { return dbid.ToString(); }

		public static implicit operator uint(Dbid dbid) { return dbid.dbid; }
		public static implicit operator int(Dbid dbid) { return (int)dbid.dbid; }
		public static implicit operator Dbid(uint dbid) { return new Dbid(dbid); }
		public static implicit operator Dbid(int dbid) { return new Dbid((uint)dbid); }
		public static bool operator ==(Dbid lhs, Dbid rhs) { return lhs.dbid == rhs.dbid; }
		public static bool operator !=(Dbid lhs, Dbid rhs) { return lhs.dbid != rhs.dbid; }
	}

	//for system
	public class TimeSpanTwo
	{
		public TimeSpan ts1;
		public TimeSpan ts2;
	}
}
