/*
 * Exercises KNmMagsu against the test server that Servidor hosts on a free loopback port. The
 * tests check each call's reply, how arguments are reshaped on the way, how server faults surface
 * as COMException, and what happens when the server restarts under an open session. Most tests log
 * in first through Entrar; the fault test uses Conectar alone, so the server turns calls away for
 * lack of a login. Expected strings follow the server's call text: strings in quotes, byte arrays
 * as hex pairs and object arrays in brackets. Servidor captures that text by swapping Console.Out,
 * and test parallelization is turned off for the assembly.
 */
using System;
using System.Runtime.InteropServices;
using KNmMagsuBD;
using Xunit;

namespace KNmMagsuBD.Tests
{
    /// <summary>
    /// Cada trabajo de KNmMagsu contra el servidor de prueba en loopback, y las reglas en que se apoyan.
    /// </summary>
    public class KNmMagsuTests
    {
        /// <summary>
        /// This is the text a call fails with once its session has dropped. The tests match it with
        /// Contains, so the COMException message may carry more text around it.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElError()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmMagsu cliente = servidor.Conectar();
                object datos;
                string error;
                // A good login returns 0 with the user as the first output item. An empty user
                // gives 1 and the reason in error, without throwing.
                Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
                Assert.Equal("ana", ((object[])datos)[0]);
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
                Assert.Equal("Falta el usuario en ProgramLogin", error);
                cliente.Dispose();
            }
        }

        [Fact]
        public void Midas_LlegaAlServidorYTraeSuRespuesta()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmMagsu cliente = servidor.Entrar("ana");
                int registros;
                object parametros = new object[] { "a", 2 };
                object propietario = "p";
                // The reply is the call's own text: 10 and 0 are Count and Options, the parameters
                // arrive as ["a", 2], and OwnerData "p" comes last.
                Assert.Equal("AS_GetRecords(\"dsp\", 10, 0, \"select\", [\"a\", 2], \"p\")",
                             cliente.AS_GetRecords("dsp", 10, out registros, 0, "select", ref parametros, ref propietario));
                // Two parameters were sent, so the server reports two records.
                Assert.Equal(2, registros);
                Assert.Equal("AS_GetProviderNames()", cliente.AS_GetProviderNames());
                Assert.Equal("AS_GetParams(\"dsp\", \"p\")", cliente.AS_GetParams("dsp", ref propietario));
                // A byte array is written as its hex pairs, so { 1, 2 } becomes 01-02.
                Assert.Equal("AS_RowRequest(\"dsp\", 01-02, 3, \"p\")",
                             cliente.AS_RowRequest("dsp", new byte[] { 1, 2 }, 3, ref propietario));
                Assert.Equal("AS_DataRequest(\"dsp\", [\"x\"])", cliente.AS_DataRequest("dsp", new object[] { "x" }));

                int errores;
                // The reply carries nothing to check, so the call is verified through the server's
                // log line, which is prefixed with the session user.
                cliente.AS_ApplyUpdates("dsp", new byte[] { 9 }, 5, out errores, ref propietario);
                Assert.Equal(0, errores);
                Assert.Contains("ana: AS_ApplyUpdates(\"dsp\", 09, 5, \"p\")", servidor.Salida);

                object comando = "x";
                cliente.AS_Execute("dsp", "exec", ref comando, ref propietario);
                // The server writes the call text into OwnerData, which comes back through the ref
                // argument.
                Assert.Equal("AS_Execute(\"dsp\", \"exec\", \"x\", \"p\")", propietario);
                cliente.Dispose();
            }
        }

        [Fact]
        public void MetodosDeDatos_LleganAlServidorYTraenSuRespuesta()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmMagsu cliente = servidor.Entrar("ana");
                object datos;
                string error;
                // Generic returns the number of input items, here 2, and sends the same items
                // back.
                Assert.Equal(2, cliente.Generic(new object[] { "q", 1 }, out datos));
                Assert.Equal(new object[] { "q", 1 }, datos);
                Assert.Equal(2, cliente.EjecutarSQL(new object[] { "update t", 5 }, out datos, out error));
                Assert.Equal(new object[] { "update t", 5 }, datos);

                // A one-second margin on each side absorbs the time between the clock readings and
                // the round trip, since both sides run on this machine.
                DateTime antes = DateTime.Now.AddSeconds(-1);
                Assert.InRange(cliente.BuscarFechaServidor(), antes, DateTime.Now.AddSeconds(1));

                cliente.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "U", "ana", out datos);
                Assert.Equal(new object[] { "P01", "P02" }, datos);
                // GenerarRMT counts the items it receives, three here.
                Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
                cliente.ActualizarSalidas("P01");
                cliente.AsignaEmpresa(new object[] { "E1" });
                // Both calls return nothing, so only the server's log shows that they arrived
                // under the session user.
                Assert.Contains("ana: ActualizarSalidas(\"P01\")", servidor.Salida);
                Assert.Contains("ana: AsignaEmpresa([\"E1\"])", servidor.Salida);
                cliente.Dispose();
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmMagsu cliente = servidor.Entrar("ana");
                cliente.Dispose();
                // The call fails with COMException and never reaches the server, whose log holds
                // no GenerarRMT line.
                Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { 1 }));
                Assert.DoesNotContain("GenerarRMT", servidor.Salida);
            }
        }

        [Fact]
        public void Argumentos_SeAdaptanAlContrato()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmMagsu cliente = servidor.Entrar("ana");
                int registros;
                // A single value is passed instead of an array, and the command text below is
                // null.
                object parametros = 5;
                object propietario = null;
                // The value reaches the server wrapped as [5], and the null command text is sent
                // as an empty string.
                Assert.Equal("AS_GetRecords(\"dsp\", 1, 0, \"\", [5], null)",
                             cliente.AS_GetRecords("dsp", 1, out registros, 0, null, ref parametros, ref propietario));
                // After the call the parameters come back as an empty string, not as the value
                // sent.
                Assert.Equal("", parametros);
                parametros = DBNull.Value;
                // DBNull as parameters becomes a one-item array holding an empty string.
                Assert.Equal("AS_GetRecords(\"dsp\", 1, 0, \"c\", [\"\"], null)",
                             cliente.AS_GetRecords("dsp", 1, out registros, 0, "c", ref parametros, ref propietario));

                Assert.Equal("AS_DataRequest(\"dsp\", [\"\"])", cliente.AS_DataRequest("dsp", DBNull.Value));
                object datos;
                // Generic takes DBNull the same way: one empty-string item, so the count is 1 and
                // the echo is { "" }.
                Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, datos);

                int errores;
                // The server returns null here, and the caller receives DBNull.Value in its place.
                Assert.Same(DBNull.Value, cliente.AS_ApplyUpdates("dsp", new byte[] { 1 }, 0, out errores, ref propietario));
                cliente.Dispose();
            }
        }

        [Fact]
        public void Fallas_LleganComoCOMExceptionConSuTexto()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmMagsu cliente = servidor.Conectar();
                object datos;
                // Without a login the server raises a fault naming the operation, and its text
                // becomes the COMException message unchanged.
                COMException falla = Assert.Throws<COMException>(() => cliente.Generic(new object[] { 1 }, out datos));
                Assert.Equal("La sesion no ha iniciado con ProgramLogin: Generic", falla.Message);
                falla = Assert.Throws<COMException>(() => cliente.AS_GetProviderNames());
                Assert.Equal("La sesion no ha iniciado con ProgramLogin: AS_GetProviderNames", falla.Message);
                cliente.Dispose();
            }
        }

        [Fact]
        public void SesionCaida_GetRecordsEntraDeNuevoYReintenta()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmMagsu cliente = servidor.Entrar("ana");
                // The restart drops the session the client logged into and clears the captured
                // log.
                servidor.Reiniciar();
                int registros;
                object parametros = "x";
                object propietario = null;
                cliente.AS_GetRecords("dsp", 1, out registros, 0, "c", ref parametros, ref propietario);
                // The log after the restart holds the call under ana. So the client logged in
                // again with the same user before repeating the call.
                Assert.Contains("ana: AS_GetRecords(\"dsp\", 1, 0, \"c\", [\"x\"], null)", servidor.Salida);
                cliente.Dispose();
            }
        }

        [Fact]
        public void SesionCaida_LasDemasLlamadasPidenEntrarDeNuevo()
        {
            using (Servidor servidor = new Servidor())
            {
                object datos;
                object propietario = null;
                // Thirteen calls, each expected to fail after the restart rather than log in
                // again; in rounds of six they run as 6, 6 and 1.
                Action<KNmMagsu>[] llamadas =
                {
                    c => c.AS_DataRequest("dsp", new object[] { 1 }),
                    c => c.AS_GetProviderNames(),
                    c => c.AS_GetParams("dsp", ref propietario),
                    c => c.AS_RowRequest("dsp", 1, 0, ref propietario),
                    c => { object p = 1; c.AS_Execute("dsp", "c", ref p, ref propietario); },
                    c => c.Generic(new object[] { 1 }, out datos),
                    c => c.BuscarFechaServidor(),
                    c => c.ActualizarSalidas("P01"),
                    c => c.BuscarPathProgramaArreglo(new object[] { "P01" }, "", "U", "ana", out datos),
                    c => c.GenerarRMT(new object[] { 1 }),
                    c => c.AsignaEmpresa(new object[] { "E1" }),
                    // A timeout may come after the server applied the call: it is not sent again.
                    c => { int errores; c.AS_ApplyUpdates("dsp", new byte[] { 7 }, 0, out errores, ref propietario); },
                    c => { string texto; c.EjecutarSQL(new object[] { "delete t" }, out datos, out texto); },
                };
                // Mono's service holds about ten sessions at a time: the calls go in rounds of six.
                for (int primero = 0; primero < llamadas.Length; primero += 6)
                {
                    // The last round takes only what is left: for primero 12 that is Math.Min(6,
                    // 1) = 1.
                    int cuantos = Math.Min(6, llamadas.Length - primero);
                    KNmMagsu[] clientes = new KNmMagsu[cuantos];
                    for (int i = 0; i < cuantos; i++)
                        clientes[i] = servidor.Entrar("ana");
                    // One restart per round drops every session opened just above.
                    servidor.Reiniciar();
                    for (int i = 0; i < cuantos; i++)
                    {
                        // Each call of the round fails with the inactivity message instead of
                        // reaching the server.
                        COMException falla = Assert.Throws<COMException>(() => llamadas[primero + i](clientes[i]));
                        Assert.Contains(Inactividad, falla.Message);
                    }
                    // The log, cleared by the restart, stays empty: none of these calls, and no
                    // new login, reached the new server.
                    Assert.Equal("", servidor.Salida);
                }

                // ProgramLogin itself is also checked on a dropped session.
                KNmMagsu otro = servidor.Entrar("ana");
                servidor.Reiniciar();
                string error;
                // It returns 0, yet datos is 0 rather than the user array, and error is not empty.
                Assert.Equal(0, otro.ProgramLogin(new object[] { "ana" }, out datos, out error));
                Assert.Equal(0, datos);
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void SesionCaida_ConElLoginRechazadoNoReintenta()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmMagsu cliente = servidor.Conectar();
                object datos;
                string error;
                // The login is rejected for the empty user before the restart.
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
                servidor.Reiniciar();
                int registros;
                object parametros = "x";
                object propietario = null;
                // After the restart GetRecords throws with the rejected login's error text, and
                // the log shows the call never reached the server.
                COMException falla = Assert.Throws<COMException>(() => cliente.AS_GetRecords("dsp", 1, out registros, 0, "c", ref parametros, ref propietario));
                Assert.Equal("Falta el usuario en ProgramLogin", falla.Message);
                Assert.DoesNotContain("AS_GetRecords", servidor.Salida);
            }
        }
    }
}
