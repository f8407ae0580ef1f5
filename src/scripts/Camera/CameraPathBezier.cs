// a camera path of Bezier control points (registered for scripts only)
public class CameraPathBezier
{
}
