namespace SOLVATOR
{
    // registered with the script environment only
    public class UIPlayer : IBaseUI<UIPlayer>
    {
    }
}
