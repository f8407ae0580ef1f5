namespace d
{
    // Log level, also the mask of levels written
    [System.Flags]
    public enum A
    {
        a = 1,
        B = 2,
        b = 4
    }
}
