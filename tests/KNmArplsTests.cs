using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace KNmArplsBD.Tests
{
    // Each test hosts the stand-in application server on a free loopback port and drives KNmArpls
    // as the COM caller would.
    public class KNmArplsTests : IDisposable
    {
        const string Relogin = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly string port;
        ServiceHost host;
        object ownerData;

        public KNmArplsTests()
        {
            // Port 0 lets the system pick a free loopback port, and the listener is stopped at
            // once so the service host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            host = AppServer.AppServer.Open("127.0.0.1", port);
        }

        public void Dispose()
        {
            // Abort tears the host down without waiting for open sessions to close.
            host.Abort();
        }

        KNmArpls Connect(string password, out string error)
        {
            KNmArpls server = new KNmArpls();
            server.Set_Appserver("127.0.0.1", port);
            object dataOut;
            // An empty password must be refused with 1 and any other must succeed with 0, and the
            // object is returned either way so refused sessions can be tested too.
            Assert.Equal(password == "" ? 1 : 0, server.ProgramLogin(new object[] { "ana", password }, out dataOut, out error));
            return server;
        }

        KNmArpls Connect()
        {
            string error;
            return Connect("secreto", out error);
        }

        static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void LoginAnswersTheServersResultAndData()
        {
            KNmArpls server = new KNmArpls();
            server.Set_Appserver("127.0.0.1", port);
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Connect("", out error);
            Assert.Equal("Usuario y clave son obligatorios", error);
        }

        [Fact]
        public void ProviderCallsWriteAndReadRecords()
        {
            KNmArpls server = Connect();
            string provider = "EMP" + port;
            int errorCount, recsOut;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes("1 Ana\n2 Luis\n3 Ana Maria"), 0, out errorCount, ref ownerData));
            object parameters = DBNull.Value;
            Assert.Equal("1 Ana\n2 Luis\n3 Ana Maria", Text(server.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData)));
            Assert.Equal(3, recsOut);
            Assert.Equal("", parameters);
            parameters = 7;
            // Filter "Ana" matches records 1 and 3, and Count 1 keeps only the first.
            Assert.Equal("1 Ana", Text(server.AS_GetRecords(provider, 1, out recsOut, 0, "Ana", ref parameters, ref ownerData)));
            Assert.Contains(provider, Text(server.AS_GetProviderNames()).Split('\n'));
            Assert.Equal("3", Text(server.AS_GetParams(provider, ref ownerData)));
            Assert.Equal("2 Luis", Text(server.AS_RowRequest(provider, Encoding.UTF8.GetBytes("Luis"), 0, ref ownerData)));
            Assert.Equal("a\nb", Text(server.AS_DataRequest(provider, new object[] { "a", "b" })));
            object executeParams = "";
            server.AS_Execute(provider, "Ana", ref executeParams, ref ownerData);
            // Executing "Ana" removed records 1 and 3, so an empty filter now returns only "2
            // Luis".
            Assert.Equal("2 Luis", Text(server.AS_GetRecords(provider, -1, out recsOut, 0, "", ref parameters, ref ownerData)));
            COMException fault = Assert.Throws<COMException>(() => server.AS_Execute(provider, "", ref executeParams, ref ownerData));
            Assert.Equal("AS_Execute: the command is empty", fault.Message);
        }

        [Fact]
        public void ServerCallsCarryTheCallersValues()
        {
            StringWriter console = new StringWriter();
            TextWriter previous = Console.Out;
            Console.SetOut(console);
            try
            {
                KNmArpls server = Connect();
                object dataOut;
                Assert.Equal(2, server.Generic(new object[] { "x", 5 }, out dataOut));
                Assert.Equal(new object[] { "x", 5 }, dataOut);
                Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
                Assert.Equal("", Text(server.AS_DataRequest("P", DBNull.Value)));
                Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                server.AsignaEmpresa(new object[] { "ACME" });
                server.ActualizarSalidas("NOM01");
                // The line shows both the login's user and the company from AsignaEmpresa, so both
                // calls reached the same per-session server instance.
                Assert.Contains("ActualizarSalidas user=ana company=ACME NOM01", console.ToString());
                server.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "p=1", "A", "ana", out dataOut);
                Assert.Equal(new object[] { "A/ana/NOM01?p=1", "A/ana/NOM02?p=1" }, dataOut);
                Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
                string error;
                Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);
                Assert.Throws<COMException>(() => server.EjecutarSQL("SELECT 1", out dataOut, out error));
            }
            finally
            {
                Console.SetOut(previous);
            }
        }

        [Fact]
        public void DroppedConnectionReconnectsWithTheSavedLogin()
        {
            // These sessions are opened before the restart, and the new host's sessions start
            // without a login.
            KNmArpls records = Connect(), sql = Connect(), generic = Connect();
            string error;
            KNmArpls refused = Connect("", out error);
            host.Abort();
            host = AppServer.AppServer.Open("127.0.0.1", port);
            int recsOut;
            object parameters = "", dataOut;
            Assert.Equal("", Text(records.AS_GetRecords("NONE" + port, -1, out recsOut, 0, "", ref parameters, ref ownerData)));
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // Generic is not repeated after the restart; its message ends with the Relogin text.
            Assert.EndsWith(Relogin, Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out dataOut)).Message);
            // Replaying the refused login's empty password yields the login error text as the
            // exception message.
            Assert.Equal("Usuario y clave son obligatorios", Assert.Throws<COMException>(() => refused.AS_GetRecords("NONE", -1, out recsOut, 0, "", ref parameters, ref ownerData)).Message);
        }

        [Fact]
        public void DisposeClosesTheConnection()
        {
            KNmArpls server = Connect();
            server.Dispose();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
