/*
 * Shared instance that keeps the 20 latest exception messages and logs each one to the Unity
 * console as an error.
 */
using System.Collections.Generic;

namespace d
{
	// keeps the latest exception messages for the GM view
	public class SGTDebug
	{
		public static readonly SGTDebug Instance = new SGTDebug();

		private const int MaxExceptionCount = 20;

		private List<string> m_listExceptionMsg = new List<string>();

		public void addExceptionMsg(string msg)
		{
			// When the list is full, the oldest message is dropped first, so it never holds more
			// than 20.
			if (m_listExceptionMsg.Count >= MaxExceptionCount)
				m_listExceptionMsg.RemoveAt(0);
			m_listExceptionMsg.Add(msg);
			UnityEngine.Debug.LogError(msg);
		}
	}
}
