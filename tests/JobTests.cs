using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace KNmPelrelioBD.Tests
{
    /// <summary>Each job once, through KNmPelrelio as a COM host calls it.</summary>
    public class JobTests : IDisposable
    {
        readonly StandIn standIn = new StandIn();
        readonly KNmPelrelio server;
        readonly IAppServer appServer;
        object data;
        string error;

        public JobTests()
        {
            server = standIn.LoggedIn();
            // This is the same object seen through the Midas signatures, where Params and Data are
            // plain object rather than object[].
            appServer = server;
        }

        [Fact]
        public void Set_Appserver_connects_to_the_host_and_port_given()
        {
            // Nothing is expected to listen on local port 1, so the connection error must come
            // from Set_Appserver itself and not from a later call.
            Assert.Throws<SocketException>(() => new KNmPelrelio().Set_Appserver("localhost", "1"));
        }

        [Fact]
        public void ProgramLogin_returns_the_servers_result_and_data()
        {
            Assert.Equal(0, server.ProgramLogin(new object[] { "luis" }, out data, out error));
            Assert.Equal("", error);
            Assert.Equal(new object[] { "luis" }, data);
        }

        [Fact]
        public void Generic_passes_the_data_on()
        {
            Assert.Equal(2, server.Generic(new object[] { "a", 7 }, out data));
            Assert.Equal(new object[] { "a", 7 }, data);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_servers_date()
        {
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_server()
        {
            server.ActualizarSalidas("NM001");
            Assert.True(standIn.Printed("ActualizarSalidas(NM001)"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_returns_the_servers_paths()
        {
            server.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "p", "A", "ana", out data);
            Assert.Equal(new object[] { "NM01.exe", "NM02.exe" }, data);
        }

        [Fact]
        public void GenerarRMT_returns_the_servers_result()
        {
            Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_reaches_the_server()
        {
            server.AsignaEmpresa(new object[] { "01", "Central" });
            // The array goes to Served as one argument, so its items are joined with "," inside
            // the "|"-separated list.
            Assert.True(standIn.Printed("AsignaEmpresa(01,Central)"));
        }

        [Fact]
        public void EjecutarSQL_returns_the_servers_result_data_and_error()
        {
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "SELECT 1" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetRecords_passes_the_request_on_and_hands_Params_back_empty()
        {
            object parameters = new object[] { "a", "b" };
            object owner = "dueño";
            int recsOut;
            // Traced through Served, the arguments join as "Clientes", 10, 4, "SELECT *", "a,b"
            // and "dueño". RecsOut is the length of Params, 2. The test expects Params to come
            // back as an empty string while OwnerData is left untouched.
            Assert.Equal("Clientes|10|4|SELECT *|a,b|dueño",
                appServer.AS_GetRecords("Clientes", 10, out recsOut, 4, "SELECT *", ref parameters, ref owner));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal("dueño", owner);
        }

        [Fact]
        public void AS_ApplyUpdates_returns_DBNull_for_no_result()
        {
            object owner = "dueño";
            int errorCount;
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Clientes", new byte[] { 1, 2 }, 5, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            Assert.Equal("dueño", owner);
        }

        [Fact]
        public void AS_DataRequest_passes_the_data_on()
        {
            Assert.Equal("Clientes|x,y", appServer.AS_DataRequest("Clientes", new object[] { "x", "y" }));
        }

        [Fact]
        public void AS_GetProviderNames_returns_the_servers_providers()
        {
            Assert.Equal("Clientes,Pedidos", appServer.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_passes_the_request_on()
        {
            object owner = "dueño";
            Assert.Equal("Clientes|dueño", appServer.AS_GetParams("Clientes", ref owner));
        }

        [Fact]
        public void AS_RowRequest_passes_the_request_on()
        {
            object owner = "dueño";
            Assert.Equal("Clientes|fila|2|dueño", appServer.AS_RowRequest("Clientes", "fila", 2, ref owner));
        }

        [Fact]
        public void AS_Execute_reaches_the_server()
        {
            object parameters = 42;
            object owner = "dueño";
            appServer.AS_Execute("Pedidos", "UPDATE", ref parameters, ref owner);
            Assert.True(standIn.Printed("AS_Execute(Pedidos|UPDATE|42|dueño)"));
            Assert.Equal(42, parameters);
            Assert.Equal("dueño", owner);
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            server.Dispose();
            // This test disposes early, so Dispose below runs a second time on the same object and
            // must not throw.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }

        public void Dispose()
        {
            server.Dispose();
            standIn.Dispose();
        }
    }
}
