namespace d
{
    // Log sink of a TcpSocket: info, warning, error
    public interface H
    {
        void A(string msg);
        void a(string msg);
        void B(string msg);
    }
}
