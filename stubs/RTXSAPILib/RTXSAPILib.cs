// Stand-in for the RTX server's SDK (RTXSAPILib), a Windows COM library that talks to the RTX
// instant-messaging server; neither is to be had on these machines. It keeps the members the
// project calls, with the same names and types.
namespace RTXSAPILib
{
    /// <summary>
    /// The SDK's root object: the server it talks to.
    /// </summary>
    public interface RTXSAPIRootObj
    {
        string ServerIP { get; set; }
        short ServerPort { get; set; }
    }

    public class RTXSAPIRootObjClass : RTXSAPIRootObj
    {
        public string ServerIP { get; set; }
        public short ServerPort { get; set; }
    }
}
