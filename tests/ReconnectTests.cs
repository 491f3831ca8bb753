using System;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmPelrelioBD.Tests
{
    /// <summary>The first call after the stand-in stopped and started again on the same port.</summary>
    public class ReconnectTests : IDisposable
    {
        readonly StandIn standIn = new StandIn();
        readonly KNmPelrelio server;
        readonly IAppServer appServer;
        object data;
        string error;

        public ReconnectTests()
        {
            server = standIn.LoggedIn();
            appServer = server;
            // Stop waits for the process to exit. Start then waits for its first output line, the
            // "Listening on" line.
            standIn.Stop();
            standIn.Start();
        }

        [Fact]
        public void EjecutarSQL_is_not_run_twice_but_the_next_call_runs_after_a_fresh_login()
        {
            Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            // The failed call is followed by a new login with the constructor's user. The second
            // statement then runs, and SELECT 1 must never reach the new process.
            Assert.True(standIn.Printed("ProgramLogin(ana)"));
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT 2" }, out data, out error));
            Assert.Equal(new object[] { "SELECT 2" }, data);
            Assert.False(standIn.Printed("EjecutarSQL(SELECT 1)"));
        }

        [Fact]
        public void AS_GetRecords_runs_again_on_a_new_channel()
        {
            object parameters = "a";
            object owner = "dueño";
            int recsOut;
            Assert.Equal("Clientes|5|0|SELECT|a|dueño", appServer.AS_GetRecords("Clientes", 5, out recsOut, 0, "SELECT", ref parameters, ref owner));
        }

        [Fact]
        public void AS_ApplyUpdates_does_not_send_the_delta_twice()
        {
            object owner = "dueño";
            int errorCount;
            Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("Clientes", "delta", 0, out errorCount, ref owner));
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Clientes", "delta 2", 0, out errorCount, ref owner));
            Assert.True(standIn.Printed("AS_ApplyUpdates(Clientes|delta 2|0|dueño)"));
            // Only the second delta is printed, which shows the first delta was never resent.
            Assert.False(standIn.Printed("AS_ApplyUpdates(Clientes|delta|0|dueño)"));
        }

        [Fact]
        public void ProgramLogin_returns_0_with_the_failure_text()
        {
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out data, out error));
            Assert.NotEqual("", error);
            Assert.Equal(0, data);
        }

        [Fact]
        public void AS_Execute_and_BuscarFechaServidor_are_not_retried()
        {
            object parameters = "p";
            object owner = "dueño";
            Assert.Throws<COMException>(() => appServer.AS_Execute("Pedidos", "UPDATE", ref parameters, ref owner));
            standIn.Stop();
            // A second restart gives BuscarFechaServidor a broken channel too, and it must fail
            // rather than run again.
            standIn.Start();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }

        public void Dispose()
        {
            server.Dispose();
            standIn.Dispose();
        }
    }
}
