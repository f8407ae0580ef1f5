/*
 * Pairs a WidgetFx.BT.A reference with a string key in public fields.
 */
namespace d
{
	using WidgetFx.BT;

	public class BTNodeRef {
		// fields
		public WidgetFx.BT.A node;

		/// <summary>
		/// Starts as an empty string rather than null until reassigned.
		/// </summary>
		public string key = string.Empty;

		// constructors
		public BTNodeRef() { }

	}
}
