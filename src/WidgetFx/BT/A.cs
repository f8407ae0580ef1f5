namespace WidgetFx.BT
{
	// a behaviour-tree node (BTNodeRef.node)
	public class A
	{
	}
}
