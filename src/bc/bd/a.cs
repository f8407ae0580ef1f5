namespace d
{
    // Cached log record
    public class a
    {
        public d.A A;
        public string amk;
    }
}
