/*
 * Runs the KNmMagsu client end to end the way a COM client would. It points the object at an
 * application server taken from the command line, logs in, and then makes one call of each kind,
 * printing every result. Login must come first, since calls from a session without ProgramLogin
 * fail. A rejected login ends the run, and the finally block disposes the client on every path,
 * which closes its channel.
 */
using System;
using KNmMagsuBD;

namespace Example
{
    /// <summary>
    /// Hace el papel del cliente COM: Example.exe [servidor] [puerto] [usuario].
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Each argument falls back on its own default. With no arguments the client connects
            // to localhost:8733 as usuario1; with one argument only the server changes.
            string servidor = args.Length > 0 ? args[0] : "localhost";
            string puerto = args.Length > 1 ? args[1] : "8733";
            string usuario = args.Length > 2 ? args[2] : "usuario1";

            // Lo que un cliente COM recibe por el ProgId KNmMagsuBD.KNmMagsu.
            KNmMagsu cliente = new KNmMagsu();
            // Set_Appserver has to run before any call, since it names the server the calls go to.
            cliente.Set_Appserver(servidor, puerto);
            try
            {
                object datos;
                string error;
                // The user travels as the first item of the input array. A result of 1 marks a
                // rejected login, with its reason in error; the tests show this for an empty user.
                int resultado = cliente.ProgramLogin(new object[] { usuario }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(datos));
                if (resultado == 1)
                {
                    Console.WriteLine("Error: " + error);
                    return;
                }

                Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());

                int registros;
                // This is a single string rather than an array. KNmMagsu sends it as a one-item
                // array, so against the test server this prints registros=1, and parametros comes
                // back holding an empty string.
                object parametros = "CODIGO=7";
                object propietario = null;
                object respuesta = cliente.AS_GetRecords("dspEmpleados", -1, out registros, 0,
                                                         "select * from empleados", ref parametros, ref propietario);
                Console.WriteLine("AS_GetRecords: " + respuesta + " registros=" + registros);

                int errores;
                respuesta = cliente.AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2, 3 }, 0, out errores, ref propietario);
                // A null result from the server reaches the caller as DBNull.Value. It is printed
                // by name because DBNull converts to empty text.
                Console.WriteLine("AS_ApplyUpdates: " + (respuesta is DBNull ? "DBNull" : respuesta) + " errores=" + errores);

                resultado = cliente.Generic(new object[] { "consulta", 42 }, out datos);
                Console.WriteLine("Generic: " + resultado + " " + Texto(datos));

                resultado = cliente.EjecutarSQL(new object[] { "update empleados set activo = :activo", 1 }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + Texto(datos) + " " + error);
            }
            finally
            {
                // After Dispose the channel is closed, and any further call on this client throws
                // COMException.
                cliente.Dispose();
            }
        }

        /// <summary>
        /// Arrays are printed item by item in brackets, so { "ana", id } prints [ana, id]. Anything
        /// else, including null, goes through Convert.ToString.
        /// </summary>
        private static string Texto(object datos)
        {
            object[] arreglo = datos as object[];
            return arreglo == null ? Convert.ToString(datos) : "[" + string.Join(", ", arreglo) + "]";
        }
    }
}
