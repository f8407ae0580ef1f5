/*
 * Removed nodes go onto a stack and AddLast takes them back, so adding after a removal makes no
 * new node.
 */
using System.Collections.Generic;

namespace SOLVATOR
{
	// linked list that reuses its removed nodes
	public class PoolLinkedList<T> : LinkedList<T>
	{
		private Stack<LinkedListNode<T>> m_freeNodes = new Stack<LinkedListNode<T>>();

		public new LinkedListNode<T> AddLast(T value)
		{
			LinkedListNode<T> node = m_freeNodes.Count > 0 ? m_freeNodes.Pop() : new LinkedListNode<T>(value);
			node.Value = value;
			AddLast(node);
			return node;
		}

		/// <summary>
		/// Hides LinkedList.Remove rather than overriding it, so calls through a
		/// LinkedList&lt;T&gt; reference skip the pool; only the first match is removed.
		/// </summary>
		public new bool Remove(T value)
		{
			LinkedListNode<T> node = Find(value);
			if (node == null)
				return false;
			Remove(node);
			// The value is cleared so the pooled node keeps no reference to it.
			node.Value = default(T);
			m_freeNodes.Push(node);
			return true;
		}
	}
}
