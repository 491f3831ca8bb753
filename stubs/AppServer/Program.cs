// Stand-in for the application server, a whole host program that can't be had here: serves the
// library's own contract over net.tcp at localhost so that KNmPelrelio's calls can run.
// Usage: mono AppServer.exe PORT [PROVIDER ...]
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPelrelioBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        public static string[] Providers = new string[0];

        string user;

        static string Text(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : string.Join(",", items.Select(Text));
        }

        // Prints the call with its arguments as received and returns them joined by "|".
        string Served(string call, params object[] args)
        {
            string joined = string.Join("|", args.Select(Text));
            Console.WriteLine(call + "(" + joined + ")");
            if (user == null && call != "ProgramLogin")
            {
                throw new FaultException("Sesión no iniciada");
            }
            return joined;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Served("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Text(pDataIN[0])))
            {
                pStError = "Usuario requerido";
                return 1;
            }
            user = Text(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Served("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Served("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Served("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Served("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Served("AsignaEmpresa", (object)pDataIN);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Served("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Served("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public object AS_GetProviderNames()
        {
            Served("AS_GetProviderNames");
            return string.Join(",", Providers);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Served("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Served("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Served("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Served("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Served("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Served("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        static void Main(string[] args)
        {
            Providers = args.Skip(1).ToArray();
            string address = "net.tcp://localhost:" + args[0] + "/";
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            Console.WriteLine("Listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
