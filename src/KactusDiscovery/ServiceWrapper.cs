using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF net.tcp hacia el servidor de aplicaciones.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal cliente creado por la fabrica; tambien es un IClientChannel.
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// valueA es el nombre del servidor de aplicaciones y valueB su puerto.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                              new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
