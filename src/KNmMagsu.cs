/*
 * Exposes to COM clients a data-access object that forwards each call to a session-based WCF
 * channel held in com, adapting nulls and arrays on the way, and turns WCF errors into
 * COMException. Set_Appserver must run first to build the channel. ProgramLogin comes next, since
 * it stores the login input that reconnection replays. On a CommunicationException,
 * AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest
 * and EjecutarSQL call InicializaServer, which rebuilds the channel and logs in again, and then
 * repeat their request once; AS_GetRecords does the same on a timeout. Other methods raise a
 * COMException instead, except ProgramLogin, which returns 0 with the error text.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
namespace KNmMagsuBD
{
    /// <summary>
    /// COM contract for the non-Midas members; the IAppServer members reach COM through the class's
    /// auto-dual interface instead.
    /// </summary>
    [ComVisible(true), Guid("55585CFE-E9C2-42C6-8B23-E48EB391D75B")]
    public interface IKNmMagsu
    {
        /// <summary>
        /// Must be called before any other member: until it runs com is null and every forwarded
        /// call fails; calling it again replaces the channel and its server session.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Its input is kept for InicializaServer to replay after a reconnect, so a successful
        /// login must precede any call that may need to reconnect.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        /// <summary>
        /// DBNull input is accepted and sent as a one-element array holding an empty string.
        /// </summary>
        Int32 Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua
                                     , string pStCodUsua, out object pDataOUT);

        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }


    /// <summary>
    /// AutoDual also publishes the class's own public members, including the IAppServer methods
    /// that IKNmMagsu does not declare.
    /// </summary>
    [Guid("C0F1F9BA-2DB6-4BF9-A899-19ECF84F0CBB"), ProgId("KNmMagsuBD.KNmMagsu"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class KNmMagsu : IKNmMagsu, Midas.IAppServer, IDisposable
    {
        // Control de los metodos de acceso a datos
        ServiceReference.IKNmMagsuWCF com = null;


        // Parametros para el reintento de conexion
        private object g_data_in;
        /// <summary>
        /// Output of the login replayed by InicializaServer; a boxed int here means the replay hit
        /// a dropped connection or a timeout and got 0.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Appended to the exception type name directly in the Midas methods and after two spaces
        /// in the others, so a timeout in AS_DataRequest yields the type name run straight into
        /// this text.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";



        #region Midas




        /// <summary>
        ///  Aplica actualizaciones
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
                                        out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than an empty one.
                object RetVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (RetVal == null)
                    return DBNull.Value;
                else
                    return RetVal;
            }

            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds the channel and logs in again, then sends the delta once more; if the
                // repeat throws, that exception leaves this method unwrapped, because the sibling
                // catch clauses do not cover code inside a catch block.
                InicializaServer();

                object RetVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (RetVal == null)
                    return DBNull.Value;
                else

                    return RetVal;
            }



            catch (System.TimeoutException ex) {
                // The update batch may already have been applied on the server before the
                // timeout, so it is not sent again: the timeout is reported with the inactivity
                // message.
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        ///   Devuelve registros
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                        string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            object[] Params2;

            // Params reaches the contract as object[]: an array goes through as is, and any other
            // value becomes a one-element array after DBNull is first turned into an empty string,
            // so DBNull gives [""] and 5 gives [5].
            if ((Params is object[]) && (!(Params is DBNull)))
                Params2 = (object[])Params;
            else
            {
                Params2 = new object[1];
                Params2[0] = Params;
            }

            try
            {
                object RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                                               CommandText, ref Params2, ref OwnerData);
                // The array the server returns through Params2 is discarded, and the caller's
                // Params comes back as an empty string.
                Params = "";
                return RetVal;
            }

            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                object RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                                               CommandText, ref Params2, ref OwnerData);
                Params = "";
                return RetVal;
            }

            catch (System.TimeoutException )
            {
                // Unlike the write methods, a timeout here also reconnects and repeats the read
                // once.
                InicializaServer();

                object RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                                               CommandText, ref Params2, ref OwnerData);
                Params = "";

                return RetVal;
            }

            catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Solicitudes de datos
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] Data2;

            // The cast happens outside the try, so a Data value that is neither DBNull nor an
            // object[] raises InvalidCastException to the caller without the COMException
            // wrapping.
            if (! (Data is DBNull) )
                Data2 = (object[])Data;
            else
            {
                // DBNull becomes a one-element array holding an empty string.
                Data2 = new object[1];
                Data2[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Data2);
            }
            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ) {

                InicializaServer();
                // Data2 is sent again unchanged after the reconnect.
                return com.AS_DataRequest(ProviderName, Data2);
            }


            catch (System.TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene el nombre de los proveedores
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();
            }

            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ) {

                InicializaServer();
                return com.AS_GetProviderNames();
            }

            catch (System.TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Obtiene los parametros
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ) {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (System.TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Request por fila
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ) {

                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
               
            }

            catch (System.TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Ejecuta la consulta
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }

            catch (System.ServiceModel.FaultException ex) {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex) {
                // A lost connection is not retried here; only its message is raised.
                throw new COMException(ex.Message);
            }

            catch (System.TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        #endregion

        #region "Metodos de datosccp"


        /// <summary>
        /// Se utiliza para la clave ccp para los programas
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast so InicializaServer can replay this exact input.
                g_data_in = p_data_in;

                object[] p_data_in2 = (object[])p_data_in;

                object[] p_data_out2;
                int RetVal = com.ProgramLogin(p_data_in2, out p_data_out2, out p_txtError);
                p_data_out = p_data_out2;

                return RetVal;

            }

            catch (System.ServiceModel.FaultException ex )
            {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex )
            {
                // A lost connection or timeout is returned rather than thrown: result 0, the boxed
                // int 0 as output and the exception text as the error.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
           
            }
            catch (System.TimeoutException ex )
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }

            catch (Exception ex )
            {
                throw new COMException(ex.Message);
            }

        }

        /// <summary>
        ///  Se utilizada para los Query a la bd
        /// </summary>
        
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN2;

            // DBNull becomes [""]; any other value that is not an object[] fails the cast before
            // the try is entered.
            if (pDataIN is DBNull)
            {
                pDataIN2 = new object[1];
                pDataIN2[0] = "";
            }
            else
                pDataIN2 = (object[])pDataIN;
           
            try
            {
                object[] pDataOUT2;
                int RetVal =  com.Generic(pDataIN2, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return RetVal;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect here: a lost connection is reported with the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message );
            }

        }

         



        #endregion


        #region "Metodos de datos"

        /// <summary>
        /// Busca la fecha del servidor
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }


            catch (System.ServiceModel.CommunicationException ex)
            {
                // Lost connections and timeouts are not retried; both give the exception type
                // name, two spaces and the inactivity message.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        /// <summary>
        /// Actualiza la auditoria de una salida de programa
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }



        /// <summary>
        /// Busca el path del programa
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua
                                    , string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument surfaces as a COMException
                // that names InvalidCastException.
                object[] pArrPrograma2 = (object[])pArrPrograma;

                object[] pDataOUT2;

                com.BuscarPathProgramaArreglo(pArrPrograma2, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

 
        /// <summary>
        /// Genera el reporte para rmt
        /// </summary>
        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataIN2 = (object[])pDataIN;

                return com.GenerarRMT(pDataIN2);
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }


        /// <summary>
        /// Sends the array to the service's AsignaEmpresa with the same error mapping as the other
        /// data methods; nothing is retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataIN2 = (object[])pDataIN;

                com.AsignaEmpresa(pDataIN2);

                
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }


        /// <summary>
        /// pStError comes from the service, and the service's integer result is returned unchanged.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] pDataIN2 = (object[])pDataIN;

                object[] pDataOUT2;

                int RetVal = com.EjecutarSQL(pDataIN2, out  pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;

                return RetVal;
            }

            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }


            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // The input is cast again because the array declared inside the try block is out
                // of scope in this catch.
                object[] pDataIN2 = (object[])pDataIN;

                object[] pDataOUT2;

                int RetVal = com.EjecutarSQL(pDataIN2, out  pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;

                return RetVal;
            }


            catch (System.TimeoutException ex)
            {
                // The statement may already have run on the server before the timeout, so it is
                // not sent again: the timeout is reported with the inactivity message.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }


        /// <summary>
        /// El timeout de inactividad expiró, levanta nuevamente la conexión
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // Rebuilds the channel from the last endpoint values, then repeats the last program
            // login with its saved input. A result of 1, or a dropped connection during the
            // re-login (which ProgramLogin returns as 0 with 0 in its data), is raised with the
            // login's error text, so the caller's retry never runs.
            if (ProgramLogin(g_data_in,out g_data_out, out g_Txterror)== 1 || g_data_out is int)
            {
                // The COMException carries the login's error text; when this runs inside a
                // caller's catch block, it goes straight to the COM client.
                throw new COMException(g_Txterror);
            }
        }



        /// <summary>
        /// Asigna el appserver y crea el canal
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Stored before the channel is built so InicializaServer can rebuild it with the same
            // values.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            // Aborts the previous channel, which also ends its server session. A new channel means
            // a new server session, because the contract requires sessions, so ProgramLogin must
            // be called again afterwards.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel comes from a ServiceWrapper built from the server and port strings; no
            // login is sent here.
            com = new ServiceWrapper<ServiceReference.IKNmMagsuWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // A faulted channel is aborted because Close on a faulted WCF channel throws;
                // otherwise Close ends the session normally, and com keeps referring to the closed
                // channel.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }

        }

        #endregion

    }
}
