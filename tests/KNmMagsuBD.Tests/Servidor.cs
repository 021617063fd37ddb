using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmMagsuBD;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmMagsuBD.Tests
{
    /// <summary>
    /// Aloja el servicio del servidor de prueba en un puerto libre de loopback, con el mismo
    /// endpoint y binding que su programa, y guarda lo que imprime.
    /// </summary>
    internal sealed class Servidor : IDisposable
    {
        private readonly StringWriter salida = new StringWriter();
        private readonly TextWriter consola = Console.Out;
        private readonly int puerto;
        private ServiceHost host;

        public Servidor()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Console.SetOut(TextWriter.Synchronized(salida));
            host = KNmMagsuServer.Program.AbrirHost(puerto);
        }

        /// <summary>
        /// Llamadas que el servidor imprimio desde que abrio o desde el ultimo reinicio.
        /// </summary>
        public string Salida
        {
            get { return salida.ToString(); }
        }

        /// <summary>
        /// Crea el cliente como lo hace un cliente COM y le asigna este servidor.
        /// </summary>
        public KNmMagsu Conectar()
        {
            KNmMagsu cliente = new KNmMagsu();
            cliente.Set_Appserver("localhost", puerto.ToString());
            return cliente;
        }

        /// <summary>
        /// Conecta un cliente e inicia su sesion con el usuario dado.
        /// </summary>
        public KNmMagsu Entrar(string usuario)
        {
            KNmMagsu cliente = Conectar();
            object datos;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { usuario }, out datos, out error));
            return cliente;
        }

        /// <summary>
        /// Detiene el servidor y lo abre de nuevo en el mismo puerto: las sesiones abiertas caen.
        /// </summary>
        public void Reiniciar()
        {
            host.Abort();
            salida.GetStringBuilder().Clear();
            host = KNmMagsuServer.Program.AbrirHost(puerto);
        }

        public void Dispose()
        {
            host.Abort();
            Console.SetOut(consola);
        }
    }
}
