// moves a camera along a CameraPathBezier (registered for scripts only)
public class CameraPathBezierAnimator
{
}
