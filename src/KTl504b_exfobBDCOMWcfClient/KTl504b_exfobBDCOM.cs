/*
 * Exposes a WCF session service to COM clients: KTlExfob is registered under a ProgID and forwards
 * each call to an IKTlExfobWCF channel. On the way in it converts COM variants to object arrays,
 * and on the way out it turns WCF failures into COMException. Set_Appserver must run first to
 * create the channel, and ProgramLogin should follow, because its input is kept and replayed
 * later. For several calls, a CommunicationException or TimeoutException triggers
 * InicializaServer, which builds a fresh channel from the stored host and port, logs in again with
 * the saved data and then retries the call once. Dispose closes or aborts the channel.
 */
using System;

using System.Runtime.InteropServices;

using System.ServiceModel;
using KactusDiscovery;
using KTlExfobBD.ServiceReference;
namespace KTlExfobBD
{
    /// <summary>
    /// COM-visible contract with a fixed interface GUID; object parameters arrive as variants, and
    /// the implementation expects most of them to hold object arrays.
    /// </summary>
    [ComVisible(true)]
    [Guid("FD75FCD2-C233-4510-80B5-80119A343168")]
    public interface IAppServerProxy
    {
        void Set_Appserver(String host, String port);

        /// <summary>
        /// Returns the service's status code; when KTlExfob reconnects, it treats 1 as a failed
        /// login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes a dual class interface, so late-bound and early-bound COM clients can reach
    /// every public method, including the AS_ methods that IAppServerProxy does not declare.
    /// </summary>
    [ComVisible(true)]
    [Guid("7B57C6E9-E4CB-48CB-9845-F7ABF49E8A07")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KTlExfobBD.KTlExfob")]
    public class KTlExfob : IAppServerProxy, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed user-facing text about an inactivity timeout, appended to the exception type name
        /// when a timeout, or in some methods a communication error, is reported instead of
        /// retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel proxy shared by every call and replaced by Set_Appserver; a call made before
        /// Set_Appserver hits a NullReferenceException, which the final handler reports as a
        /// COMException beginning with that type name.
        /// </summary>
        IKTlExfobWCF com;

        public KTlExfob()
        {
        }

        /// <summary>
        /// Last login input and its results; g_data_in is replayed by InicializaServer, and
        /// g_Txterror supplies the COMException text when that relogin returns 1.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint from the latest Set_Appserver call, reused to rebuild the channel after a
        /// failure.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Reconnects after a transport failure by creating a new channel and then sending the
        /// saved login data again, because the contract requires a session and a new channel starts
        /// a new one. A login that returns 0, including a transport failure swallowed by
        /// ProgramLogin, does not throw, so the caller's retry still proceeds.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) throw new COMException(g_Txterror);
        }

        public void Set_Appserver(String host, String port)
        {
            g_host = host;
            g_port = port;

            // Replaces the shared channel; every later call, including retries, goes through the
            // new one.
            com = new ServiceWrapper<IKTlExfobWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        #region IAppServerProxy Members


        /// <summary>
        /// Forwards a delta to the service; on a transport failure or timeout it reconnects and
        /// retries once. An exception raised by that retry leaves the catch block as its original
        /// type, not as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a null variant
                // rather than an empty one.
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (FaultException e)
            {
                // FaultException carries the server's error and derives from
                // CommunicationException, so this handler must precede the reconnect handler, as
                // C# requires; server errors therefore never trigger a retry.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (Exception e)
            {
                // Any other failure reports the full exception type name followed directly by its
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Normalizes COM inputs before the call: a null CommandText becomes an empty string, and a
        /// non-array Params is wrapped in an array. For example, Params = 5 gives l_params {5}, and
        /// DBNull gives {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] l_params;
            if (Params is object[]) l_params = (object[])Params;
            else
            {
                l_params = new object[1];
                l_params[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                // Params is reset to an empty string on return, so values the service writes into
                // l_params are not passed back to the caller.
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry reuses the already wrapped l_params, so the normalization above is not
                // repeated.
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// DBNull Data becomes a one-element array holding an empty string; any other value must
        /// already be an object array. Because this cast runs before the try, an
        /// InvalidCastException reaches the caller unwrapped.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] l_params;
            if (!(Data is DBNull)) l_params = (object[])Data;
            else
            {
                l_params = new object[1];
                l_params[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, l_params);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication failure reconnects and retries; a timeout is reported with
                // the inactivity text instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, l_params);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: reconnect and retry once on a communication
        /// failure, inactivity text on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row and OwnerData pass through unchanged; only the error handling is added here.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never retries: a communication error becomes a COMException with only its own message,
        /// and a timeout uses the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Stores the input before casting, so InicializaServer can replay it; a non-array input
        /// then fails the cast and is reported by the final handler.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] l_params = (object[])p_data_in;
                object[] l_params1;
                int result = com.ProgramLogin(l_params, out l_params1, out p_txtError);
                p_data_out = l_params1;
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Transport failures and timeouts are not thrown. Instead, p_data_out becomes the
                // boxed integer 0, the error text is returned, and the result is 0, which
                // InicializaServer does not treat as a failure.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes {""}, and the cast of any other value happens outside the try.
        /// Nothing here reconnects: communication errors and timeouts both surface as the type name
        /// plus the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p_pData_in;

            if (pDataIN is DBNull)
            {
                p_pData_in = new object[1];
                p_pData_in[0] = "";
            }
            else p_pData_in = (object[])pDataIN;


            try
            {
                object[] l_params;
                int result = com.Generic(p_pData_in, out l_params);
                pDataOUT = l_params;
                return result;

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// From here on, messages separate the type name from the text with two spaces, and only
        /// EjecutarSQL reconnects.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The program array cast sits inside the try, so a non-array argument becomes a
        /// COMException starting with System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] p_pArrPrograma = (object[])pArrPrograma;
                object[] l_params;
                com.BuscarPathProgramaArreglo(p_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out l_params);
                pDataOUT = l_params;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] p_pDataIN = (object[])pDataIN;
                return com.GenerarRMT(p_pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] p_pDataIN = (object[])pDataIN;
                com.AsignaEmpresa(p_pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, it reconnects and retries once on a transport failure or timeout.
        /// The cast is repeated in each handler because variables declared in the try block are out
        /// of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] p_pDataIN = (object[])pDataIN;
                object[] l_params;
                int result = com.EjecutarSQL(p_pDataIN, out l_params, out pStError);
                pDataOUT = l_params;
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] p_pDataIN = (object[])pDataIN;
                object[] l_params;
                int result = com.EjecutarSQL(p_pDataIN, out l_params, out pStError);
                pDataOUT = l_params;
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] p_pDataIN = (object[])pDataIN;
                object[] l_params;
                int result = com.EjecutarSQL(p_pDataIN, out l_params, out pStError);
                pDataOUT = l_params;
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, so it is aborted; otherwise Close
        /// ends the session normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted) channel.Abort();
                else channel.Close();
            }
        }

        #endregion
    }
}
