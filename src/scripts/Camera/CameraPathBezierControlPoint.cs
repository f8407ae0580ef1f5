// a control point of a CameraPathBezier (registered for scripts only)
public class CameraPathBezierControlPoint
{
}
