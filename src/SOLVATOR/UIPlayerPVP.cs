namespace SOLVATOR
{
    // registered with the script environment only
    public class UIPlayerPVP : IBaseUI<UIPlayerPVP>
    {
    }
}
