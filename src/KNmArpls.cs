/*
 * Exposes a COM object that forwards each call to a session-based WCF service over one channel,
 * converting COM variants such as DBNull and single values into the object[] arrays the service
 * contract expects. Set_Appserver must run first to build the channel, and ProgramLogin records
 * the login input. InicializaServer replays both to rebuild the channel and the server session
 * after a failure. Some methods reconnect and retry once after a communication failure or timeout;
 * others only report it, and most errors reach the caller as COMException. Dispose closes or
 * aborts whatever channel is current.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmArplsBD
{
    /// <summary>
    /// AutoDual exposes the class's own public members to COM as a dual interface alongside
    /// IKNmArpls; the Guid and ProgId are what COM clients use to locate this class.
    /// </summary>
    [ComVisible(true)]
    [Guid("612DC828-CC03-4303-AA06-93A19A17EE98")]
    [ProgId("KNmArplsBD.KNmArpls")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmArpls : IKNmArpls, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Leaves com null, so Set_Appserver must be called before any service method; until then
        /// the NullReferenceException from dereferencing com is rewrapped as a COMException by each
        /// method's catch-all handler.
        /// </summary>
        public KNmArpls()
        {
        }

        /// <summary>
        /// Sent in place of the exception text for most timeouts and for communication failures
        /// that are not retried; it tells the user that the inactivity time was exceeded and to log
        /// in again.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The channel to the service. It is cast to IClientChannel for Abort, Close and State,
        /// members the channel object supports although the contract interface does not declare
        /// them. Set_Appserver replaces it and Dispose ends it.
        /// </summary>
        private KNmArplsBD.ServiceReference.IAppServerService com;

        /// <summary>
        /// These fields hold the last Set_Appserver and ProgramLogin arguments so InicializaServer
        /// can rebuild the connection; g_data_out and g_Txterror only receive the replayed login's
        /// outputs.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Rebuilds the connection from the stored values and repeats the last login. It is only
        /// called inside catch blocks, so any exception it raises, including the COMException for a
        /// failed login, leaves the calling method directly without passing through that method's
        /// other handlers.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // A login result of 1 is a failure, also when the login call itself hits a
            // communication or timeout error.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built so a later reconnect uses the same values.
            g_valueA = valueA;
            g_valueB = valueB;

            // The channel is taken from the wrapper and the wrapper itself is not kept. Dispose
            // closes or aborts only the channel; a previous channel is aborted here.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<KNmArplsBD.ServiceReference.IAppServerService>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns DBNull.Value in place of a null result so COM callers get a variant Null. A
        /// communication failure or timeout leads to InicializaServer and one repeat of the call;
        /// an error from that repeat escapes unwrapped, because it is raised inside a catch block.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resul;

            try
            {
                resul = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resul == null)
                    return System.DBNull.Value;
                else
                    return resul;
            }
            catch (FaultException Ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the next one; otherwise a fault reported by the service would trigger a
                // reconnect and retry.
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // This repeat assigns ErrorCount, which is how the out parameter is satisfied on
                // the retry path.
                resul = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resul == null)
                    return System.DBNull.Value;
                else
                    return resul;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resul = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resul == null)
                    return System.DBNull.Value;
                else
                    return resul;
            }
            catch (Exception Ex)
            {
                // Any other exception, for example a NullReferenceException before Set_Appserver,
                // is reported as its type name directly followed by its message, with no
                // separator.
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM inputs before forwarding: a null CommandText becomes an empty string
        /// and Params becomes an object[], the type the service takes by reference.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string, which the next step wraps, so the service receives a
            // one-element array holding an empty string.
            if (Params is System.DBNull)
                Params = "";
            object[] parametro;
            object resul;
            // An array passes through as it is; any other value is wrapped, so Params = 5 is sent
            // as { 5 }.
            if (Params is object[])
                parametro = (object[])Params;
            else {
                parametro = new object[1];
                parametro[0] = Params;
            }
            try
            {
                resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                // The caller's Params is reset to an empty string, so whatever the service hands
                // back through ref parametro does not reach the caller; OwnerData is passed
                // straight through and does come back.
                Params = "";
                return resul;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                // Reuses the already converted parametro for the single repeat after reconnecting.
                InicializaServer();
                resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                Params = "";
                return resul;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resul = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                Params = "";
                return resul;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure, but a timeout is reported at once with the
        /// inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametro;
            // Data must be DBNull or an object[]: DBNull is replaced by an array holding one empty
            // string, and any other type fails this cast outside the try block, so that
            // InvalidCastException reaches the caller without COMException wrapping.
            if (!(Data is DBNull))
                parametro = (object[])Data;
            else
            {
                parametro = new object[1];
                parametro[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parametro);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametro);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// AS_GetParams and AS_RowRequest follow the same pattern: reconnect and repeat once on
        /// CommunicationException, and report a TimeoutException at once as its type name followed
        /// by the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // OwnerData from the failed first attempt is passed again as it stood, since a
                // call that throws does not assign its ref argument.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects: a communication failure is reported with the exception's own message
        /// and a timeout with the inactivity message. Params and OwnerData go by reference straight
        /// to the service, so any values it returns in them reach the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (TimeoutException Ex)
            {
                throw new COMException(Ex.GetType().FullName + this.Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so a reconnect replays this input even when this attempt
                // fails. A p_data_in that is not an object[] fails the cast inside the try and is
                // reported as a COMException carrying the cast's message.
                g_data_in = p_data_in;
                object[] aux;
                aux = (object[])p_data_in;
                object[] aux2;

                // The service's return value is passed through unchanged; InicializaServer treats
                // 1 as a failed login.
                int resul = com.ProgramLogin(aux, out aux2, out p_txtError);
                p_data_out = aux2;
                return resul;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // On a communication failure or timeout this returns 1 with the exception text in
                // p_txtError instead of throwing. p_data_out is the integer 0, not an array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// No reconnect: both communication failures and timeouts are reported as the exception
        /// type name directly followed by the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] aux;
            // DBNull becomes a one-element array holding an empty string; any other non-array
            // fails the cast before the try and so is not turned into a COMException.
            if (pDataIN is System.DBNull)
            {
                aux = new object[1];
                aux[0] = "";
            }
            else
                aux = (object[])pDataIN;

            try
            {
                object[] aux2;
                int resul = com.Generic(aux, out aux2);
                pDataOUT = aux2;
                return resul;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method and the four after it share one pattern: no reconnect, the inactivity
        /// message for communication failures and timeouts, and two spaces between the type name
        /// and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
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
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] aux;
                // The cast sits inside the try, as in GenerarRMT and AsignaEmpresa, so a non-array
                // argument surfaces as a COMException naming InvalidCastException.
                aux = (object[])pArrPrograma;
                object[] aux2;
                com.BuscarPathProgramaArreglo(aux, pStParams, pStTipUsua, pStCodUsua, out aux2);
                pDataOUT = aux2;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after either a communication failure or a timeout; pDataOUT and pStError
        /// then come from the repeated call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] aux;
            object[] aux2;
            int resul;
            try
            {
                // A non-array pDataIN fails this cast inside the try and is reported by the last
                // handler; the retry paths cast again from the original argument.
                aux = (object[])pDataIN;
                resul = com.EjecutarSQL(aux, out aux2, out pStError);
                pDataOUT = aux2;
                return resul;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and retries once.
                InicializaServer();
                aux = (object[])pDataIN;
                resul = com.EjecutarSQL(aux, out aux2, out pStError);
                pDataOUT = aux2;
                return resul;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                aux = (object[])pDataIN;
                resul = com.EjecutarSQL(aux, out aux2, out pStError);
                pDataOUT = aux2;
                return resul;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// A faulted channel is aborted because calling Close on a faulted WCF channel throws; any
        /// other state is closed normally. com is not cleared, so later calls still go to this
        /// channel until Set_Appserver replaces it.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
