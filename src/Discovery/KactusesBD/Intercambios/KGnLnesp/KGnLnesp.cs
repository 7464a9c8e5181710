/*
 * Exposes a sessionful WCF service to COM clients by forwarding each call to a channel and turning
 * every failure into a COMException. Set_Appserver must run first, because it creates the channel
 * held in com. ProgramLogin saves its input, so InicializaServer can later build a new channel
 * from the saved server and service and replay that login. Some methods use this to reconnect and
 * retry once after a CommunicationException, and a few also do it after a timeout. Dispose ends
 * the channel: it aborts a faulted channel and closes any other.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace LoginGateway
{
    #region Interfaz
    /// <summary>
    /// The fixed Guid is the identity COM clients bind to, so changing it breaks clients that are
    /// already registered.
    /// </summary>
    [ComVisible(true)]
    [Guid("D2E6ED20-8C3F-4840-B013-BEBD9C349D73")]
    public interface IKGnLnesp
    {
        /// <summary>
        /// Must be called before any other member, since every other member dereferences the
        /// channel that this creates.
        /// </summary>
        void Set_Appserver(string server, string service);

        // metodos
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }

    #endregion Interfaz

    #region impMetodos
    /// <summary>
    /// AutoDual exposes the class's own members to COM through both early-bound and late-bound
    /// dispatch. The ProgId lets clients create it by name.
    /// </summary>
    [ComVisible(true)]
    [Guid("9B142D50-3EB4-48A1-88F1-9BC34B1D449C"),
    ProgId("KGnLnespBD.KGnLnesp"),
    ClassInterface(ClassInterfaceType.AutoDual)]
    public class KGnLnesp : IKGnLnesp, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, and replaced on each later call. It is cast to
        /// IClientChannel whenever the channel's state or lifetime is handled.
        /// </summary>
        private ServiceReference.IKGnLnespWCF com;
        /// <summary>
        /// Keeps the last input passed to ProgramLogin so InicializaServer can replay the login on
        /// a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the replayed login; g_Txterror becomes the
        /// COMException text when that login fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild the channel against the same
        /// endpoint.
        /// </summary>
        private string g_server;
        private string g_service;

        /// <summary>
        /// Appended to an exception's type name when a communication or timeout failure is reported
        /// to the COM caller.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does no setup of its own, so nothing works until Set_Appserver has been called.
        /// </summary>
        public KGnLnesp()
        {
        }

        /// <summary>
        /// A new channel starts a new session, so the saved login is replayed on it. ProgramLogin
        /// returns 1 both when the service rejects the login and when it catches a communication or
        /// timeout error itself, and either case becomes a COMException here. Called from a catch
        /// block, any exception from here goes straight to the caller without passing through the
        /// sibling catch clauses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region metodos
        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;
            // Abort, not Close, drops the old channel at once whatever its state, including
            // Faulted, where Close would throw.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ValreviaDiscovery.ServiceWrapper<ServiceReference.IKGnLnespWCF>(server, service).Channel;

        }

        /// <summary>
        /// On a CommunicationException it reconnects, replays the login and retries once. An
        /// exception from that retry leaves the method unconverted, because sibling catch clauses
        /// don't handle exceptions thrown inside a catch.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object results = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM receives as a null variant instead
                // of an empty one.
                return results == null ? DBNull.Value : results;
            }
            catch (FaultException fex)
            {
                // A fault raised by the service is passed on with its own message and no type-name
                // prefix.
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object results = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return results == null ? DBNull.Value : results;
            }
            catch (TimeoutException tex)
            {
                // Reconnects so the next call gets a fresh channel, but still reports this call as
                // failed. If the reconnect throws, that exception replaces this one.
                InicializaServer();
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes arguments for the service, which expects a non-null CommandText and an object
        /// array for Params. Unlike most methods here, it retries after a timeout as well as after
        /// a communication failure.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes "" so that the step below wraps it as the one-element array [""].
            if (Params is DBNull)
            {
                Params = "";
            }

            Object[] param;
            // An array is passed through as is; any other value is wrapped. For example, Params =
            // 5 gives param = [5], and DBNull gives [""].
            if (Params is Object[] && (Params is DBNull == false))
            {
                param = (Object[])Params;
            }
            else
            {
                param = new Object[1];
                param[0] = Params;
            }

            try
            {
                var results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // The caller's Params is always reset to "" and never receives the array after the
                // service has updated it.
                Params = "";

                return results;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return results;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var results = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return results;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// DBNull, meaning the caller sent no array, becomes [""]. Any other value must be an
        /// object array. The cast runs before the try, so a non-array value throws
        /// InvalidCastException without conversion.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] param;	                //array recibido de progress
            if ((Data is System.DBNull))    //si la llamada no incluye el array
            {
                param = new Object[1];
                param[0] = "";
            }
            else
            {
                param = (Object[])Data;		//param es el array recibido de progress
            }

            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // Same reconnect-and-retry-once pattern as AS_ApplyUpdates. A timeout is reported
                // without reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Pure pass-through with the same handling: retry once after reconnecting on a
        /// communication failure, and convert everything else.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication failure. OwnerData passes through by
        /// reference on both attempts.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_GetParams, with Row and RequestType forwarded unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects. Every failure, a communication failure included, becomes a
        /// COMException at once.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other methods, it reports communication and timeout failures by returning 1
        /// with an error text instead of throwing. InicializaServer relies on this.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)

        {
            try
            {
                // Saved before the call, so a later reconnect replays this input even when this
                // login fails.
                g_data_in = p_data_in;

                // The cast sits inside the try, so a value that is not an array surfaces as a
                // COMException from the general catch.
                Object[] arr = (Object[])p_data_in;

                var ret = com.ProgramLogin(arr, out var outParams, out p_txtError);

                p_data_out = outParams;

                return ret;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // Output is 0 rather than an array on these failure paths.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 1;
            }
            catch (TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes [""], as in AS_DataRequest, and here too a non-array value fails
        /// before the try. It never reconnects, and communication failures are reported with the
        /// inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] arr;
            if ((pDataIN is System.DBNull))    //si la llamada no incluye el array
            {
                arr = new Object[1];
                arr[0] = "";
            }
            else
            {
                arr = (Object[])pDataIN;
            }

            try
            {
                var ret = com.Generic(arr, out var outparams);
                pDataOUT = outparams;
                return ret;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// It and the members below put two spaces between the exception type name and the message,
        /// and none of them reconnects.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The input must be an object array, and the service's array output is handed back as a
        /// plain object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] arr = (Object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out var outdata);
                pDataOUT = outdata;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged, and the input cast is covered by the
        /// general catch.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] arr = (Object[])pDataIN;
                return com.GenerarRMT(arr);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same conversion rules as GenerarRMT, with no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] arr = (Object[])pDataIN;
                com.AsignaEmpresa(arr);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication failure. A timeout reconnects and then
        /// still throws, as in AS_ApplyUpdates.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] arr = (Object[])pDataIN;
                var iRet = com.EjecutarSQL(arr, out var data, out pStError);
                pDataOUT = data;
                return iRet;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Cast again because the array declared inside the try is out of scope in the
                // catch block.
                Object[] arr = (Object[])pDataIN;
                var iRet = com.EjecutarSQL(arr, out var data, out pStError);
                pDataOUT = data;
                return iRet;
            }
            catch (TimeoutException tex)
            {
                InicializaServer();
                throw new COMException(tex.GetType().FullName + "  " + Message);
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
        /// Close ends the session gracefully but throws on a faulted channel, so a faulted channel
        /// is aborted instead. com keeps its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

        #endregion
    }
    #endregion impMetodos
}
