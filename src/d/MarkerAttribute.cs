/*
 * Empty attribute that can mark almost any kind of declaration. It carries no data and is not
 * inherited by subclasses.
 */
namespace d
{
	[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Delegate, Inherited = false)]
	public class MarkerAttribute : System.Attribute
	{
		public MarkerAttribute()
		{
		}
	}
}
