namespace SOLVATOR
{
    // registered with the script environment only
    public class UIPVP : IBaseUI<UIPVP>
    {
    }
}
