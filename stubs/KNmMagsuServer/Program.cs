// Stand-in for the application server that implements IKNmMagsuWCF, a host these machines lack.
// It keeps the session's user after ProgramLogin and answers every call from what the call sent:
// no database and no configuration file.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmMagsuBD.ServiceReference;

namespace KNmMagsuServer
{
    /// <summary>
    /// Servicio de una sesion: una instancia por canal cliente.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmMagsu : IKNmMagsuWCF
    {
        private string usuario;

        /// <summary>
        /// Texto de la llamada: la operacion y sus argumentos, los arreglos item por item.
        /// </summary>
        private static string Texto(string operacion, object[] argumentos)
        {
            return operacion + "(" + string.Join(", ", argumentos.Select(Valor)) + ")";
        }

        private static string Valor(object argumento)
        {
            if (argumento == null)
                return "null";
            if (argumento is string)
                return "\"" + argumento + "\"";
            if (argumento is byte[])
                return BitConverter.ToString((byte[])argumento);
            if (argumento is object[])
                return "[" + string.Join(", ", ((object[])argumento).Select(Valor)) + "]";
            return argumento.ToString();
        }

        /// <summary>
        /// Imprime la llamada con el usuario de la sesion y devuelve su texto.
        /// </summary>
        private string Registrar(string operacion, params object[] argumentos)
        {
            string texto = Texto(operacion, argumentos);
            Console.WriteLine((usuario ?? "(sin usuario)") + ": " + texto);
            return texto;
        }

        /// <summary>
        /// Registra la llamada y exige que la sesion haya hecho ProgramLogin.
        /// </summary>
        private string Atender(string operacion, params object[] argumentos)
        {
            string texto = Registrar(operacion, argumentos);
            if (string.IsNullOrEmpty(usuario))
                throw new FaultException("La sesion no ha iniciado con ProgramLogin: " + operacion);
            return texto;
        }

        private static int Cuenta(object[] datos)
        {
            return datos == null ? 0 : datos.Length;
        }

        /// <summary>
        /// Texto del primer item recibido; vacio cuando falta.
        /// </summary>
        private static string Primero(object[] datos)
        {
            return Cuenta(datos) > 0 ? Convert.ToString(datos[0]) : "";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Atender("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string texto = Atender("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Cuenta(Params);
            return texto;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Atender("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return Atender("AS_GetProviderNames");
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Atender("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Atender("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Atender("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", (object)pDataIN);
            if (Primero(pDataIN) == "")
            {
                pDataOUT = new object[0];
                pStError = "Falta el usuario en ProgramLogin";
                return 1;
            }
            usuario = Primero(pDataIN);
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Atender("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return Cuenta(pDataIN);
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Atender("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT", (object)pDataIN);
            return Cuenta(pDataIN);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("EjecutarSQL", (object)pDataIN);
            if (Primero(pDataIN) == "")
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return Cuenta(pDataIN);
        }
    }

    /// <summary>
    /// Arranca el servidor en net.tcp://localhost:PUERTO/ (8733 si no se indica).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Abre el servicio con el mismo binding que usa ServiceWrapper.
        /// </summary>
        public static ServiceHost AbrirHost(int puerto)
        {
            // Escucha solo en loopback.
            ServiceHost host = new ServiceHost(typeof(ServicioKNmMagsu));
            host.AddServiceEndpoint(typeof(IKNmMagsuWCF), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://localhost:" + puerto + "/", new Uri("net.tcp://127.0.0.1:" + puerto + "/"));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8733;
            AbrirHost(puerto);
            Console.WriteLine("KNmMagsuServer escuchando en net.tcp://localhost:" + puerto + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
