using System;
using System.IO;
using System.Runtime.InteropServices;
using KEd3relaBD.Stubs;
using Xunit;

namespace KEd3relaBD.Tests
{
    // Each test goes as the COM client goes, against the stand-in server on a free loopback port.
    public class KEd3relaTests : IDisposable
    {
        readonly StringWriter log = new StringWriter();
        readonly AppServer server;
        readonly KEd3rela bridge = new KEd3rela();

        public KEd3relaTests()
        {
            server = new AppServer(0, log);
            server.Start();
            // The service name must be KEd3rela, because the server checks the Via path against
            // /KEd3rela; on a mismatch it sends an EndpointNotFound fault and closes the
            // connection.
            bridge.Set_Appserver("localhost:" + server.Port, "KEd3rela");
        }

        public void Dispose()
        {
            bridge.Dispose();
            server.Stop();
        }

        int Login(string password, out object data, out string error) => bridge.ProgramLogin(new object[] { "usuario", password }, out data, out error);

        /// <summary>
        /// Start reuses Port, which the first Start set to the port it was given, so the bridge's
        /// address stays valid. Each new connection gets a fresh service object, so stored updates
        /// are lost.
        /// </summary>
        void Restart()
        {
            server.Stop();
            server.Start();
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            Assert.Equal(0, Login("clave", out var data, out var error));
            Assert.Equal(new object[] { "usuario" }, data);
            Assert.Equal("", error);

            Assert.Equal(1, Login("", out data, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void AppliedUpdatesComeBackAsRecordsAndProviderNames()
        {
            Login("clave", out _, out _);
            object ownerData = "dueño";
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("Clientes", new object[] { "fila" }, -1, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("dueño", ownerData);

            object parameters = new object[] { 1 };
            // On the same connection the stored delta {"fila"} is returned instead of CommandText
            // and Params, and RecsOut echoes Count, here 7.
            Assert.Equal(new object[] { "fila" }, bridge.AS_GetRecords("Clientes", 7, out int recsOut, 0, "select", ref parameters, ref ownerData));
            Assert.Equal(7, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal("Clientes", bridge.AS_GetProviderNames());
        }

        [Fact]
        public void DBNullAndNullInputsAreSentAsEmptyStrings()
        {
            Login("clave", out _, out _);
            object parameters = DBNull.Value, ownerData = null;
            // With no stored delta the answer is CommandText then Params, so the null text and the
            // DBNull parameters each come back as one empty string.
            Assert.Equal(new object[] { "", "" }, bridge.AS_GetRecords("Clientes", -1, out _, 0, null, ref parameters, ref ownerData));
            Assert.Equal(new object[] { "" }, bridge.AS_DataRequest("Clientes", DBNull.Value));
            Assert.Equal(1, bridge.Generic(DBNull.Value, out var data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void ProviderRequestsReturnTheServersAnswer()
        {
            Login("clave", out _, out _);
            object ownerData = "dueño", parameters = "p";
            Assert.Equal(new object[] { "a", 2 }, bridge.AS_DataRequest("Clientes", new object[] { "a", 2 }));
            Assert.Equal(new object[] { "Clientes" }, bridge.AS_GetParams("Clientes", ref ownerData));
            Assert.Equal("fila", bridge.AS_RowRequest("Clientes", "fila", 0, ref ownerData));
            Assert.Equal("dueño", ownerData);
            bridge.AS_Execute("Clientes", "update", ref parameters, ref ownerData);
            Assert.Equal("p", parameters);
            Assert.Equal("update", ownerData);
        }

        [Fact]
        public void ProgramCallsReturnTheServersAnswer()
        {
            Login("clave", out _, out _);
            Assert.Equal(2, bridge.Generic(new object[] { "a", "b" }, out var data));
            Assert.Equal(new object[] { "a", "b" }, data);
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            bridge.BuscarPathProgramaArreglo(new object[] { "KNm" }, "", "U", "usuario", out data);
            Assert.Equal(new object[] { "KNm" }, data);
            Assert.Equal(3, bridge.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void VoidCallsReachTheServer()
        {
            Login("clave", out _, out _);
            bridge.ActualizarSalidas("KNm001");
            bridge.AsignaEmpresa(new object[] { "EMP01" });
            // Void calls return nothing, so the log proves they arrived; an array argument is
            // logged joined with commas, giving AsignaEmpresa EMP01.
            Assert.Contains("ActualizarSalidas KNm001", log.ToString());
            Assert.Contains("AsignaEmpresa EMP01", log.ToString());
        }

        [Fact]
        public void EjecutarSQLReturnsResultDataAndError()
        {
            Login("clave", out _, out _);
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out var data, out var error));
            Assert.Equal(new object[] { "select 1" }, data);
            Assert.Equal("", error);

            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "" }, out _, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void AfterADroppedConnectionReconnectingCallsSignInAgainAndRetry()
        {
            Login("clave", out _, out _);
            object parameters = new object[] { 1 }, ownerData = null;
            Restart();
            // The first call after the drop reconnects to a fresh service with no stored delta, so
            // the answer is CommandText followed by Params: select, 1.
            Assert.Equal(new object[] { "select", 1 }, bridge.AS_GetRecords("Clientes", -1, out _, 0, "select", ref parameters, ref ownerData));
            Restart();
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "select 1" }, out _, out _));
            // One sign-in from Login plus one replayed for each of the two reconnects gives three
            // log lines.
            Assert.Equal(3, log.ToString().Split("ProgramLogin usuario,clave").Length - 1);

            Restart();
            var e = Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out _));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
        }

        [Fact]
        public void AReconnectWithAFailedLoginThrowsItsText()
        {
            Login("", out _, out _);
            Restart();
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "select 1" }, out _, out _)).Message);

            Login("clave", out _, out _);
            server.Stop();
            Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "select 1" }, out _, out _));
        }

        [Fact]
        public void ErrorsComeBackAsCOMException()
        {
            Login("clave", out _, out _);
            object ownerData = null;
            // CheckProvider's ArgumentException message reaches the client as the fault text,
            // because Dispatch sends the inner exception's message.
            Assert.Equal("Proveedor vacío", Assert.Throws<COMException>(() => bridge.AS_GetParams("", ref ownerData)).Message);
            Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => bridge.EjecutarSQL("select 1", out _, out _)).Message);
        }

        [Fact]
        public void DisposeClosesTheChannelAndAbortsAFaultedOne()
        {
            Login("clave", out _, out _);
            bridge.Dispose();
            // After Dispose, calls fail with a COMException that names ObjectDisposedException
            // instead of reconnecting.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);

            // Set_Appserver makes the bridge usable again. The call that fails after the restart
            // is expected to leave a faulted channel, which the final Dispose must handle without
            // throwing.
            bridge.Set_Appserver("localhost:" + server.Port, "KEd3rela");
            Login("clave", out _, out _);
            Restart();
            Assert.Throws<COMException>(() => bridge.Generic(new object[] { "a" }, out _));
            bridge.Dispose();
        }
    }
}
