/*
 * Exposes a COM object that forwards every call to a sessionful WCF service through a channel
 * proxy held in one field. Set_Appserver has to run first, because the proxy is null until then. A
 * call on a null proxy falls into the catch-all handler and reaches the caller as a COMException.
 * ProgramLogin records its input, and Set_Appserver records its two strings, so that
 * InicializaServer can rebuild the channel and log in again after a connection or timeout failure.
 * Some methods then repeat the call once; others only raise. Service faults become COMExceptions
 * carrying the fault text, and Dispose closes or aborts the proxy.
 */
using KactusDiscovery;
using KNmPelrelioBD.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmPelrelioBD
{
    /// <summary>
    /// COM clients bind to this GUID, so changing, adding or reordering members changes the
    /// contract that already-built clients see.
    /// </summary>
    [Guid("046A88A9-5D3D-484E-8542-20F98D227E83")]
    [ComVisible(true)]
    public interface IKNmPelrelio
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// The return value is checked by InicializaServer, where 1 is treated as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes the class's own public members to COM as well, including the
    /// Midas.IAppServer methods.
    /// </summary>
    [Guid("CEBF297D-10E6-4783-B155-5D565B377FA9")]
    [ProgId("KNmPelrelioBD.KNmPelrelio")]
    [ClassInterface(ClassInterfaceType.AutoDual)]

    [ComVisible(true)]
    
    public class KNmPelrelio : IKNmPelrelio, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, then replaced on every reconnect. Set_Appserver and
        /// Dispose cast it to IClientChannel, so it must be the channel object that ServiceWrapper
        /// returns.
        /// </summary>
        IAppServerService com;

        /// <summary>
        /// Appended straight after the exception's type name. The AS_ methods and Generic use no
        /// separator; the other methods put two spaces between them.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Together with g_valueA and g_valueB, these hold the last login input and address strings
        /// that InicializaServer replays. The outputs of that replayed login also land here.
        /// </summary>
        object g_data_in;
        object g_data_out;
        String g_Txterror;
        String g_valueA;
        String g_valueB;

        public KNmPelrelio()
        {
        }
        /// <summary>
        /// The order matters: the channel is rebuilt first, because the login must travel over the
        /// new channel to open its session. Any exception from this method replaces the one that
        /// caused the reconnect.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            int li_rc = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            // ProgramLogin reports a connection or timeout failure as 0, with the boxed 0 in place
            // of the output array; that is raised too, so no retry runs without a login.
            if (li_rc == 1 || g_data_out is int)
            {
                // When the return code is 1, the text is the error the server sent back; in the
                // connection-failure case it is the exception message that ProgramLogin stored.
                throw new COMException(g_Txterror);
            }
        }
        public void Set_Appserver(string valueA, string valueB)
        {
            // The strings are stored before the channel is built, so a later reconnect uses the
            // same endpoint values.
            g_valueA = valueA;
            g_valueB = valueB;

            // Aborts the proxy it replaces, so a faulted channel and its connection are released.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
        }
        /// <summary>
        /// After a connection or timeout failure the channel is rebuilt with a fresh login. The
        /// Delta is sent again only when the channel had faulted before the call went out; else
        /// the server may already have applied it, and the failure is raised with the inactivity
        /// message. A second failure in the retry is not caught here and reaches the COM caller as
        /// the raw exception.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object vl_AS_ApplyUpdates;

            try
            {
                vl_AS_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (vl_AS_ApplyUpdates == null)
                {
                    // A null result becomes DBNull.Value, so the COM caller receives a null
                    // Variant rather than an empty one.
                    return DBNull.Value;
                }
                return vl_AS_ApplyUpdates;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler has to stay
                // ahead of that one. A fault means the server did reply, so no reconnect is tried.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                if (!(ex is CommunicationObjectFaultedException))
                {
                    throw new COMException(ex.GetType().FullName + Message);
                }
                // The retry overwrites ErrorCount and OwnerData with the second call's values.
                vl_AS_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (vl_AS_ApplyUpdates == null)
                {
                    return DBNull.Value;
                }
                return vl_AS_ApplyUpdates;
            }
            catch (TimeoutException ex)
            {
                // The channel is refreshed so that later calls work, but the update is not sent
                // again.
                InicializaServer();

                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, for example
                // "System.InvalidCastException" followed directly by the message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                // A null command text is sent as an empty string.
                CommandText = "";
            }
            if (Params is DBNull)
            {
                // DBNull becomes "", and the branch below then wraps it, so the server receives a
                // one-element array holding "".
                Params = "";
            }
            object[] new_params;

            // An object[] is passed through as it is.
            if (Params is object[])
            {
                new_params = (object[])Params;
            }
            else
            {
                // Any other single value, including null, is wrapped as the only element; null
                // becomes an array holding one null.
                new_params = new object[1];
                new_params[0] = Params;
            }

            object vl_AS_GetRecords;

            try
            {
                vl_AS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref new_params, ref OwnerData);

                // The caller's Params is reset to "" after the call, so whatever the server hands
                // back through new_params never reaches the COM caller.
                Params = "";

                return vl_AS_GetRecords;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Both connection failures and timeouts reconnect and repeat the read once with
                // the same arguments. A read can be repeated, unlike an update. A second failure
                // escapes unwrapped.
                InicializaServer();

                vl_AS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref new_params, ref OwnerData);

                Params = "";

                return vl_AS_GetRecords;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                vl_AS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref new_params, ref OwnerData);

                Params = "";

                return vl_AS_GetRecords;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] new_Data;
            // The cast runs before the try, so a value that is neither DBNull nor object[] reaches
            // the caller as an InvalidCastException rather than a COMException built here.
            if (!(Data is DBNull))
            {
                new_Data = (object[])Data;
            }
            else
            {
                new_Data = new object[1];
                // DBNull is sent as a one-element array holding "".
                new_Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, new_Data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A connection failure reconnects and repeats the request once; a second failure
                // is not caught.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, new_Data);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_GetRecords, a timeout here is not retried; it is reported with the
                // inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A timeout in this method does not reconnect, so the next call still uses the
                // same channel.
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry as the other read calls.
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry as the other read calls.
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// No failure here reconnects or retries. The channel is left as it is until another
        /// method's handler or Set_Appserver replaces it.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only the exception text is reported, without the type name or the inactivity
                // message.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }






        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {

                // Stored before the cast and the call, so even a login that fails still leaves its
                // input for InicializaServer to replay.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last handler turns into
                // a COMException carrying only its message.
                object[] data_in = (object[])p_data_in;

                object[] data_out;

                int resultado = com.ProgramLogin(data_in, out data_out, out p_txtError);

                p_data_out = data_out;

                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The boxed int 0 tells InicializaServer that this login failed, which it could
                // not tell from a server reply, since a reply's output is typed object[] and is
                // never an int.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Unlike most handlers in this class, this one drops the exception type name.
                throw new COMException(ex.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] data_in;
            if (pDataIN is DBNull)
            {
                // DBNull is sent as a one-element array holding "". Like AS_DataRequest, the cast
                // below runs outside the try.
                data_in = new object[1];
                data_in[0] = "";
            }
            else
            {
                data_in = (object[])pDataIN;
            }

            try
            {
                object[] data_out;

                int resultado = com.Generic(data_in, out data_out);

                pDataOUT = data_out;

                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Failures here never reconnect. If the channel has faulted, later calls to such
                // methods keep failing until a reconnecting method or Set_Appserver replaces it.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the DateTime the service reports. Every failure is raised, with two
                // spaces between the type name and the text.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // A one-way pass of the string to the service, with no retry on any failure.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported as a
                // COMException that begins with the InvalidCastException type name.
                object[] arrPrograma = (object[])pArrPrograma;

                object[] data_out;

                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out data_out);

                pDataOUT = data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // A non-array input is reported in the same way as in BuscarPathProgramaArreglo;
                // the service's integer result is returned unchanged.
                object[] data_in = (object[])pDataIN;

                int resultado = com.GenerarRMT(data_in);

                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // No result comes back; any failure, including a failed cast, is raised as a
                // COMException.
                object[] data_in = (object[])pDataIN;

                com.AsignaEmpresa(data_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Connection and timeout failures reconnect and log in again. The statement runs again
        /// only when the channel had faulted before the call went out; else it may already have
        /// run, and the failure is raised with the inactivity message. The cast is repeated inside
        /// the handler because locals from the try block are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data_in = (object[])pDataIN;

                object[] data_out;

                int resultado = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;

                return  resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {

                // The reconnect happens before the exception type is checked, so even when the
                // statement is not repeated, the object is left with a fresh, logged-in channel.
                InicializaServer();

                if (!(ex is CommunicationObjectFaultedException))
                {
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                }

                object[] data_in = (object[])pDataIN;

                object[] data_out;

                int resultado = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;

                return resultado;

            }
            catch (TimeoutException ex)
            {

                // Reconnects so that later calls have a working channel, but the statement is not
                // repeated.
                InicializaServer();

                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. The field is
        /// not cleared, so the object should not be used after disposal.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
