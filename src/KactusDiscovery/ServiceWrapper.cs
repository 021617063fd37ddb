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
        /// Abre el canal a net.tcp://servidor:puerto/, el servidor de aplicaciones y su puerto.
        /// </summary>
        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                              new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
