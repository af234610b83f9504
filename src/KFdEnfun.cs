/*
 * Exposes a COM-creatable application-server class that forwards each service call to a
 * session-based WCF channel and turns most failures into a COMException. Set_Appserver must run
 * first: it saves the server and service names and builds the channel held in com. ProgramLogin
 * saves its input. When AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames,
 * AS_GetParams, AS_RowRequest or EjecutarSQL hit a CommunicationException, InicializaServer builds
 * a new channel and logs in again with that input, and the call is retried once. The other methods
 * report the error, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;

namespace KFdEnfunBD
{
    [ComVisible(true),
    ClassInterface(ClassInterfaceType.AutoDual),
     Guid("F56120AF-2144-493F-BDDA-441F917A92E4"),
     ProgId("KFdEnfunBD.KFdEnfun")]
    public class KFdEnfun : IKFdEnfun,Midas.IAppServer,IDisposable
    {
        /// <summary>
        /// Every service method calls through this channel. Set_Appserver replaces it, so a
        /// reconnect changes it for all later calls. It is null until Set_Appserver runs, and until
        /// then any service call fails with a COMException.
        /// </summary>
        ServiceReference.IKFdEnfunWCF com;
        /// <summary>
        /// Appended after the exception type name when a communication or timeout error is reported
        /// instead of retried.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer to open a new session
        /// after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Outputs of the replayed login, used only to check its outcome; g_Txterror becomes the
        /// COMException message when that login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild a channel for the same endpoint.
        /// </summary>
        string g_server;
        string g_service;

        /// <summary>
        /// The public parameterless constructor lets COM create the object through its ProgId. No
        /// channel exists until Set_Appserver is called.
        /// </summary>
        public KFdEnfun()
        { }

        /// <summary>
        /// Runs from catch blocks after a communication error, and in AS_GetRecords after a timeout
        /// as well. It throws if the new login fails, so the caller's retry runs only after a
        /// successful login.
        /// </summary>
        void InicializaServer()
        {
            // The contract requires a session, so the new channel starts a new session that must
            // log in before the call is retried.
            Set_Appserver(g_server, g_service);
            // Login result 1 is treated as failure and raised with the service's error text. So is
            // a login call that hits a communication or timeout error, which ProgramLogin reports
            // as 0 with the integer 0 in place of the output array.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Must be called before any service method. Each call builds a fresh channel from the
        /// server and service pair and keeps only its Channel.
        /// </summary>
        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;

            ServiceWrapper<ServiceReference.IKFdEnfunWCF> serviceWrapper = new ServiceWrapper<ServiceReference.IKFdEnfunWCF>(server, service);

            com = serviceWrapper.Channel;
        }

        void OnChannelFaulted(object sender,EventArgs e)
        {
        }

        #region IKFdEnfun Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a Null variant
                // rather than Empty.
                return data == null ? DBNull.Value : data;

            }
            catch (FaultException x)
            {
                // A fault sent by the service keeps its own message, with no type name in front of
                // it.
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block, so an exception from it skips the clauses
                // below and reaches the caller unwrapped.
                InicializaServer();
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return data == null ? DBNull.Value : data;
            }
            catch (TimeoutException t)
            {
                // A timeout is not retried: the server may already have applied the Delta.
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                // The type name and the message are joined with no separator here.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Adapts COM arguments to the contract's object[] Params. A null CommandText becomes "",
        /// DBNull becomes "", and any non-array value is wrapped in a one-element array. For
        /// example, Params = 5 is sent as {5}, DBNull as {""}, and an object[] as it is. This is
        /// the one method that reconnects and retries on a timeout as well as on a communication
        /// error.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }

            object[] arrParams;
            if (Params is object[])
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }


            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Params is reset to "" after the call, so whatever the service writes back into
                // arrParams does not reach the caller.
                Params = "";
                return ret;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be an object[] or DBNull, and DBNull is sent as {""}. The cast runs before the
        /// try, so any other value raises InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataIn;
            if (!(Data is DBNull))
                dataIn = (object[])Data;
            else
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            try { return com.AS_DataRequest(ProviderName, dataIn); }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern with no arguments: one reconnect and retry on a communication
        /// error, and the inactivity message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try { return com.AS_GetProviderNames(); }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by ref, so values the service sets in it reach the caller, including
        /// on the retried call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed through without the DBNull or array conversion used by AS_GetRecords and
        /// AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication error is not retried here; only its
        /// message is passed on.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                throw new COMException(x.Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Communication and timeout failures come back as the return value 0, with the integer 0
        /// in p_data_out and the error text in p_txtError, instead of being thrown. Any other
        /// failure, including a non-array p_data_in, is thrown as a COMException that carries only
        /// the message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so the input is kept for later reconnects
                // even when this attempt fails.
                g_data_in = p_data_in;
                object[] dataIn = (object[])p_data_in;
                object[] dataOut;

                int intResult = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return intResult;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                p_data_out = 0;
                p_txtError = x.Message;

                return 0;
            }
            catch (TimeoutException ti)
            {
                p_data_out = 0;
                p_txtError = ti.Message;

                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        /// <summary>
        /// DBNull input is sent as {""}; any other value must be an object[], because the cast runs
        /// before the try. Communication and timeout errors are not retried, and both report the
        /// inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }

            try
            {
                object[] dataOUT;
                int intResult = com.Generic(dataIn, out dataOUT);
                pDataOUT = dataOUT;
                return intResult;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException xr)
            {
                throw new COMException(xr.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time. This method and every later one put two spaces
        /// between the type name and the text in wrapped messages.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try { return com.BuscarFechaServidor(); }

            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                throw new COMException(x.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the code to the service with no retry.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try { com.ActualizarSalidas(pStCodProg); }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                throw new COMException(x.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast runs inside the try, so a non-array pArrPrograma is thrown as a COMException
        /// that starts with the InvalidCastException type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                throw new COMException(x.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result unchanged. A non-array input ends up as a COMException,
        /// because the cast runs inside the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] dataIN = (object[])pDataIN;
                return com.GenerarRMT(dataIN);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                throw new COMException(x.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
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
                object[] dataIn = (object[])pDataIN;
                com.AsignaEmpresa(dataIn);
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                throw new COMException(x.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result, output array and error text. A communication error
        /// triggers one reconnect and retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                object[] dataOUT;
                int intResult = com.EjecutarSQL(dataIn, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return intResult;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the dataIn declared in the try block is out of
                // scope inside the catch.
                object[] dataIn = (object[])pDataIN;
                object[] dataOUT;
                int intResult = com.EjecutarSQL(dataIn, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return intResult;
            }
            catch (TimeoutException t)
            {
                // A timeout is not retried: the first attempt may already have run on the server.
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Has the same shape as EjecutarSQL, but a communication error is reported with the
        /// inactivity message instead of being retried.
        /// </summary>
        public int DiviPol(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] dataIn = (object[])pDataIn;
                object[] dataOUT;
                int intResult = com.DiviPol(dataIn, out dataOUT, out pStError);
                pDataOut = dataOUT;
                return intResult;
            }
            catch (FaultException x)
            {
                throw new COMException(x.Message);
            }
            catch (CommunicationException x)
            {
                throw new COMException(x.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Releases the channel if one was built. A faulted WCF channel is aborted because Close on
        /// it throws; any other channel is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The cast relies on the channel also implementing IClientChannel, as WCF client
                // channels do.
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

        #endregion
    }
}
