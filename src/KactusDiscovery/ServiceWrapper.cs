using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes a WCF net.tcp client channel of T to the application server: valueA is the server's
    /// host and port, valueB the service's name on it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
