using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using LoginGateway;
using ValreviaServer;
using Xunit;

namespace KGnLnespTests
{
    // Each test hosts the stand-in app server on its own loopback port and drives KGnLnesp as the MIDAS client does.
    public class KGnLnespTests : IDisposable
    {
        private readonly string address;
        private ServiceHost host;
        private readonly KGnLnesp server = new KGnLnesp();

        public KGnLnespTests()
        {
            // Port 0 makes the OS choose a free port, which is read back and released so that the
            // service host can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KGnLnespService.Open(address);
            server.Set_Appserver(address, "KGnLnesp");
        }

        public void Dispose()
        {
            server.Dispose();
            // Abort ends the host at once, without the graceful close that would wait for open
            // sessions.
            host.Abort();
        }

        private void Login()
        {
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out _, out _));
        }

        /// <summary>
        /// Aborting and reopening on the same address drops every session while the static row
        /// store keeps its rows, and the dropped-session test relies on both.
        /// </summary>
        private void RestartServer()
        {
            host.Abort();
            host = KGnLnespService.Open(address);
        }

        [Fact]
        public void ProgramLoginAcceptsAUserAndRefusesAnEmptyOne()
        {
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out var dataOut, out _));
            var session = (object[])dataOut;
            Assert.Equal("ana", session[0]);
            Assert.NotEmpty((string)session[1]);

            // An empty user name is expected to return 1, with the server's text in the error out
            // value and no exception.
            Assert.Equal(1, server.ProgramLogin(new object[] { "", "secreto" }, out _, out var error));
            Assert.Equal("Usuario vacio", error);

            // a login that can't reach the server fails
            host.Abort();
            // Expected to return 1 rather than throw.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "secreto" }, out _, out _));
        }

        [Fact]
        public void AServerFaultEndsInACOMExceptionWithItsText()
        {
            // No login has been made on this object, so the server's fault text is expected to
            // become the COMException message.
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ApplyUpdatesStoresRowsThatGetRecordsReadsBack()
        {
            Login();
            object ownerData = null;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", new object[] { "1;Ana", "2;Luis", "3;Eva" }, 0, out var errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parameters = DBNull.Value;
            // Of the three rows stored, Count 2 gives the first two, and a null CommandText is
            // accepted.
            Assert.Equal(new object[] { "1;Ana", "2;Luis" }, server.AS_GetRecords("clientes", 2, out var recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // Params comes back as an empty string whether DBNull.Value or a string was sent.
            Assert.Equal("", parameters);

            parameters = "un valor";
            server.AS_GetRecords("clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Assert.Equal(3, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void TheOtherProviderCallsReachTheServer()
        {
            Login();
            object ownerData = null;
            server.AS_ApplyUpdates("articulos", new object[] { "A1" }, 0, out _, ref ownerData);
            Assert.Contains("articulos", ((string)server.AS_GetProviderNames()).Split(','));
            Assert.Equal(new object[] { "" }, server.AS_DataRequest("articulos", DBNull.Value));

            ownerData = "propietario";
            Assert.Equal("propietario", server.AS_GetParams("articulos", ref ownerData));
            Assert.Equal("fila", server.AS_RowRequest("articulos", "fila", 0, ref ownerData));

            object parameters = null;
            server.AS_Execute("articulos", "delete from articulos", ref parameters, ref ownerData);
            Assert.Equal("delete from articulos", ownerData);
        }

        [Fact]
        public void GenericDatePathRmtAndSqlAnswer()
        {
            Login();
            // Generic given DBNull.Value is expected to send a one-element array, so the server
            // counts 1 and echoes that array back.
            Assert.Equal(1, server.Generic(DBNull.Value, out var generic));
            Assert.Equal(new object[] { "" }, generic);
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            server.BuscarPathProgramaArreglo(new object[] { "KGnPrograma" }, "p", "A", "ana", out var path);
            Assert.Equal(new object[] { "KGnPrograma", "p", "A", "ana" }, path);
            Assert.Equal(2, server.GenerarRMT(new object[] { "a", "b" }));

            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out var rows, out _));
            Assert.Equal(new object[] { "select 1" }, rows);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out _, out var error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaReachTheServer()
        {
            Login();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                server.ActualizarSalidas("KGN01");
                server.AsignaEmpresa(new object[] { "EMP1", 2 });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ActualizarSalidas KGN01", output.ToString());
            Assert.Contains("AsignaEmpresa EMP1,2", output.ToString());
        }

        [Fact]
        public void AfterADroppedSessionCallsConnectAndLogInAgain()
        {
            Login();
            object ownerData = null;
            server.AS_ApplyUpdates("pedidos", new object[] { "P1" }, 0, out _, ref ownerData);

            // The restart ends the old session, yet this read is expected to succeed by
            // reconnecting and logging in again, and P1 is still there because the rows are
            // static.
            RestartServer();
            object parameters = DBNull.Value;
            Assert.Equal(new object[] { "P1" }, server.AS_GetRecords("pedidos", -1, out _, 0, "", ref parameters, ref ownerData));
            // a timed-out update or statement is not sent again: the call fails, the next one runs once
            RestartServer();
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("pedidos", new object[] { "P2" }, 0, out _, ref ownerData));
            server.AS_ApplyUpdates("pedidos", new object[] { "P2" }, 0, out _, ref ownerData);
            // Exactly one P2 confirms that the failed update was not sent again.
            Assert.Equal(new object[] { "P1", "P2" }, server.AS_GetRecords("pedidos", -1, out _, 0, "", ref parameters, ref ownerData));
            RestartServer();
            Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out _, out _));
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out _, out _));

            // the stored login is now a refused one: logging in again fails with its text
            server.ProgramLogin(new object[] { "", "" }, out _, out _);
            RestartServer();
            Assert.Equal("Usuario vacio", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out _, out _)).Message);
        }

        [Fact]
        public void ACallAfterDisposeEndsInACOMException()
        {
            Login();
            server.Dispose();
            // Dispose is expected to leave the object unusable, so this call throws COMException
            // instead of reconnecting.
            Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { "a" }));
        }
    }
}
