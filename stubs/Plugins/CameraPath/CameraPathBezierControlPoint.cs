// Stand-in for the Camera Path plug-in's a control point of a CameraPathBezier (the scripts only register the type).
public class CameraPathBezierControlPoint
{
}
