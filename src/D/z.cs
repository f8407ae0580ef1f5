namespace D
{
    // Log channel, printed before each message
    public enum z
    {
        a,
        B,
        E,
        Res,
        Debug,
        Error
    }
}
