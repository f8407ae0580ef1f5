using System.Collections.Generic;

namespace SOLVATOR
{
	// a list that scripts reach as a script list
	public class CSList<T> : List<T>
	{
	}
}
