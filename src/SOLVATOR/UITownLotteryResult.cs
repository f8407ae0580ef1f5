namespace SOLVATOR
{
    // registered with the script environment only
    public class UITownLotteryResult : IBaseUI<UITownLotteryResult>
    {
    }
}
