using System;
using System.Collections.Generic;

namespace SOLVATOR
{
	// reuses up to maxSize objects; gen makes a new one, remove(obj, isPool) parks or destroys one
	public class CachePool<T>
	{
		private Stack<T> m_cache = new Stack<T>();
		private int m_maxSize;
		private Func<T> m_genFun;
		private Action<T, bool> m_removeFun;

		public CachePool(int maxSize, Func<T> genFun, Action<T, bool> removeFun)
		{
			m_maxSize = maxSize;
			m_genFun = genFun;
			m_removeFun = removeFun;
		}

		public T GetCacheObject()
		{
			return m_cache.Count > 0 ? m_cache.Pop() : m_genFun();
		}

		public void RecycleCacheObject(T obj)
		{
			bool isPool = m_cache.Count < m_maxSize;
			m_removeFun(obj, isPool);
			if (isPool)
				m_cache.Push(obj);
		}
	}
}
