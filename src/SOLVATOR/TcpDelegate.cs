namespace SOLVATOR
{
    // Receives the messages of a TCPSession
    public delegate void TcpDelegate(GameNet.Protocol.CMessage msg);
}
