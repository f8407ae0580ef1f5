using UnityEngine;

namespace SOLVATOR
{
	public static class UIHelper
	{
		// a text label in a scroll view: its widget takes the height of the printed text, so the view's bounds cover it
		public static void hideCalNotification(GameObject labelObj)
		{
			UILabel label = labelObj.GetComponent<UILabel>();
			label.height = Mathf.CeilToInt(label.printedSize.y);
		}
	}
}
