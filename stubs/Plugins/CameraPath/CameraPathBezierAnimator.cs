// Stand-in for the Camera Path plug-in's the animator that moves a camera along a CameraPathBezier (the scripts only register the type).
public class CameraPathBezierAnimator
{
}
