// Own SmartfoxServerList: the connection info of the server the SmartfoxConnector is on (1X or 2X).
namespace SmartFox
{
    public class SmartfoxConnectionInfo
    {
        public string Host;
        public int Port;
        public string Zone;
    }

    public class Smartfox1XConnectionInfo : SmartfoxConnectionInfo
    {
    }

    public static class SmartfoxServerList
    {
        public static SmartfoxConnectionInfo GetActiveConnectionInfo()
        {
            SmartfoxConnector connector = SmartfoxConnector.Instance;
            SmartfoxConnectionInfo info = connector.ConnectionType == SFSInterface.SFS1X ? new Smartfox1XConnectionInfo() : new SmartfoxConnectionInfo();
            info.Host = connector.host;
            info.Port = connector.port;
            info.Zone = connector.zone;
            return info;
        }
    }
}
