// Stand-in for the Camera Path plug-in's a camera path of Bezier control points (the scripts only register the type).
public class CameraPathBezier
{
}
