/*
 * The server is only connected here, and tests that need a session call LogIn first. The tests fix
 * how values from the host are converted before they are sent, and how refusals and faults come
 * back.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace KNmPelrelioBD.Tests
{
    /// <summary>How KNmPelrelio shapes what the COM host hands it, and what it makes of failures.</summary>
    public class RuleTests : IDisposable
    {
        readonly StandIn standIn = new StandIn();
        readonly KNmPelrelio server;
        readonly IAppServer appServer;
        object data;
        string error;

        public RuleTests()
        {
            server = standIn.Connected();
            appServer = server;
        }

        void LogIn()
        {
            server.ProgramLogin(new object[] { "ana" }, out data, out error);
        }

        [Fact]
        public void A_refused_login_returns_1_with_the_servers_text()
        {
            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out data, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void A_login_argument_that_is_not_an_array_raises_a_COMException()
        {
            Assert.Throws<COMException>(() => server.ProgramLogin("ana", out data, out error));
        }

        [Fact]
        public void AS_GetRecords_sends_Params_as_an_array()
        {
            LogIn();
            object owner = "dueño";
            int recsOut;
            object parameters = DBNull.Value;
            // Both the null CommandText and the DBNull Params print as empty text. RecsOut is 1,
            // so DBNull was sent as a one-item array and not an empty one. A plain 9 is sent the
            // same way, as a one-item array.
            Assert.Equal("Clientes|1|0|||dueño", appServer.AS_GetRecords("Clientes", 1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            parameters = 9;
            Assert.Equal("Clientes|1|0|SELECT|9|dueño", appServer.AS_GetRecords("Clientes", 1, out recsOut, 0, "SELECT", ref parameters, ref owner));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void Generic_and_AS_DataRequest_send_DBNull_as_one_empty_string()
        {
            LogIn();
            Assert.Equal(1, server.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
            // DBNull arrives as a one-item array holding "", so Generic returns 1 and the data
            // request prints nothing after "Clientes|".
            Assert.Equal("Clientes|", appServer.AS_DataRequest("Clientes", DBNull.Value));
        }

        [Fact]
        public void A_fault_reaches_the_caller_as_a_COMException_with_its_text()
        {
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => server.GenerarRMT(new object[0])).Message);
        }

        public void Dispose()
        {
            server.Dispose();
            standIn.Dispose();
        }
    }
}
