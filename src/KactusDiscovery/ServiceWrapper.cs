using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the client channel of contract T to the application server at net.tcp://valueA:valueB/,
    /// valueA being its host name and valueB its port. The contract requires a session, which
    /// NetTcpBinding gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
