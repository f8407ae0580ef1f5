using System.Collections.Generic;

namespace SOLVATOR
{
	// pages got from the server, by page index
	public class PagedList<T> : Dictionary<int, T>
	{
	}
}
