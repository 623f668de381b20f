/*
 * Exposes a WCF session channel to COM clients as a Midas IAppServer and IKEd3rela object. Each
 * call goes to the matching operation on the channel held in com, after COM variants are turned
 * into the object arrays the contract expects. Set_Appserver must run first, because it creates
 * that channel and stores the endpoint values that reconnection reuses. ProgramLogin records its
 * input, so InicializaServer can rebuild the channel and log in again when a call fails with a
 * connection error or timeout. Only some methods retry that way, and only once; the others report
 * every failure as a COMException.
 */
using System;
using KactusDiscovery;

using KEd3relaBD.ServiceReference;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KEd3relaBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("92D119A8-02AC-4654-8850-1377A026FF92")]
    [System.Runtime.InteropServices.ProgId("KEd3relaBD.KEd3rela")]
    public class KEd3rela : IKEd3rela, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Client channel built by Set_Appserver. It stays null until then, so a service call made
        /// earlier throws a NullReferenceException inside the try block, which the general handler
        /// reports as a COMException.
        /// </summary>
        private IKEd3relaWCF com;
        /// <summary>
        /// Fixed user-facing text asking the user to log in again after inactivity. The timeout and
        /// connection handlers append it to the exception type name in place of the exception's own
        /// message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KEd3rela()
            : base()
        {
        }

        #region el_metodo_de_inicializacion


        /// <summary>
        /// g_data_in holds the login payload from the last ProgramLogin call. g_data_out and
        /// g_Txterror receive the output and error text of the login that InicializaServer replays,
        /// and only that method fills them.
        /// </summary>
        object g_data_in, g_data_out;
        string g_Txterror;
        /// <summary>
        /// Rebuilds the session after a failed call and logs in again. Each caller then repeats its
        /// own service call once on the new channel now held in com.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver builds a new channel from the stored endpoint values, so it replaces
            // the faulted one in com; the old channel is aborted first to release it.
            ((IClientChannel)com).Abort();
            Set_Appserver(g_valueA, g_valueB);
            // Login replays the last payload stored in g_data_in by ProgramLogin, so reconnection
            // only works after one ProgramLogin call; a result of 1 means the service rejected the
            // login or could not be reached.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // The retrying caller gets this instead of its own result, carrying the error text
                // in g_Txterror.
                throw new COMException(g_Txterror);
            }
        }


        /// <summary>
        /// Endpoint values kept from the last Set_Appserver call, so that InicializaServer can
        /// build a channel to the same endpoint.
        /// </summary>
        string g_valueA;
        string g_valueB;
        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are stored before the channel is created so that a later reconnect reuses
            // them. Each call replaces com and subscribes the Faulted handler on the new channel.
            g_valueA = valueA;
            g_valueB = valueB;
            // ServiceWrapper supplies the typed channel. The cast to IClientChannel on the next
            // line relies on the WCF proxy implementing that interface, as WCF channels do.
            com = new ServiceWrapper<IKEd3relaWCF>(valueA, valueB).Channel;
            ((IClientChannel)com).Faulted += OnChannelFaulted;

        }
        #endregion
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        public void Dispose()
        {
            // A null com means Set_Appserver never ran, so there is nothing to release.
            if (com != null)
            {
                // Close throws on a faulted WCF channel, so a faulted channel is aborted instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #region Midas IAppServer Members
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its handler must stay above
            // that one. Errors reported by the service surface as a COMException without a
            // reconnect, while transport failures and timeouts trigger one reconnect and one
            // retry.
            try
            {
                
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a Null variant
                // rather than Empty.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;

            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                // The retry runs inside the catch block, so the handlers below do not cover a
                // second failure. A failed replayed login ends here as the COMException thrown by
                // InicializaServer.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException timeex)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (Exception myEx)
            {
                // Any other exception, such as InvalidCastException or NullReferenceException,
                // reaches COM with its full type name placed directly before the message.
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + myEx.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM inputs are normalized before the call: a null CommandText becomes an empty
            // string, and a DBNull Params becomes an empty string that is then wrapped as the
            // single element of a one-item array.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] arrayParametros;
            // Examples: Params = DBNull gives arrayParametros = [""], Params = 5 gives [5], and
            // Params = null gives [null]. An object[] is passed on as that same array.
            if (Params is System.Object[] && !(Params is DBNull))
                arrayParametros = (object[])Params;
            else
            {
                arrayParametros = new object[1];
                arrayParametros[0] = Params;
            }

                object result;
            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParametros, ref OwnerData);
                // Params goes back to COM as an empty string after every successful call. Whatever
                // the service writes into arrayParametros through the ref argument is not copied
                // to Params.
                Params="";
                return result;
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                // Both connection errors and timeouts reconnect and repeat the call with the
                // already normalized array.
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException timeex)
            {
                InicializaServer();

                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + myEx.Message);
            }
        }

        //****************************
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrayParametros;
            // Any Data that is not DBNull is cast to object[] outside the try block, so a scalar
            // raises InvalidCastException with no COMException wrapping. A null Data passes
            // through as a null array, and DBNull becomes the one-item array [""].
            if (!(Data is DBNull))
                arrayParametros = (object[])Data;
            else
            {
                arrayParametros = new object[1];
                arrayParametros[0] = "";
            }



            try
            {
                return com.AS_DataRequest(ProviderName, arrayParametros);
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                // Here only connection errors get a reconnect and retry. A timeout is reported
                // with the inactivity text and no retry.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrayParametros);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + myEx.Message);
            }
        }

        //****************************
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {

                // Follows the same rule as AS_DataRequest: a connection error reconnects and
                // retries once, while a timeout is only reported.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + myEx.Message);
            }
        }

        //****************************
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference to the service, so the value it returns
                // replaces the caller's. Connection errors are retried once and timeouts are not.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + myEx.Message);
            }
        }

        //****************************
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row goes to the service as received, without the array conversion used
                // elsewhere. Only connection errors are retried.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + myEx.Message);
            }
        }

        //****************************
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // There is no reconnect here. Connection errors and timeouts both become a
                // COMException; the connection case keeps the exception's own message instead of
                // the inactivity text.
                com.AS_Execute(ProviderName, CommandText, ref  Params, ref  OwnerData);
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.Message);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + myEx.Message);
            }
        }
        #endregion

        #region IKEd3rela Members
        //****************************
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast so that InicializaServer can replay exactly
                // what the COM caller passed. The next line requires an object[], and any other
                // value ends in the general handler.
                g_data_in = p_data_in;
                Object[] p_data_inN = (Object[])p_data_in;
                Object[] p_data_outN;

                // The service's result code and error text pass through unchanged. The output
                // array is returned as an object, which COM receives as a variant array.
                int nResult = com.ProgramLogin(p_data_inN, out p_data_outN, out p_txtError);
                p_data_out = p_data_outN;
                return nResult;
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                // On a connection failure or timeout this returns 1 with the error text and 0 as
                // the output, so InicializaServer treats it as a failed login.
                p_data_out = 0;
                p_txtError = comex.Message;
                return 1;
            }
            catch (TimeoutException timeex)
            {
                p_data_out = 0;
                p_txtError = timeex.Message;
                return 1;
            }
            catch (Exception myEx)
            {
                // Unlike the other methods, this handler reports only the message, without the
                // exception type name.
                throw new System.Runtime.InteropServices.COMException(myEx.Message);
            }
        }

        //****************************
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] pDataINN;
            // DBNull input becomes the one-item array [""]. Any other value must be an object[],
            // and this cast runs before the try block, so a mismatch is not turned into a
            // COMException.
            if (pDataIN is DBNull)
            {
                pDataINN = new object[1];
                pDataINN[0] = "";
            }
            else
                pDataINN = (Object[])pDataIN;

            try
            {
                Object[] pDataOUTN;
                int nResult = com.Generic(pDataINN, out pDataOUTN);
                pDataOUT = pDataOUTN;
                return nResult;
            }

            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                // Generic never reconnects. Connection errors and timeouts both report the type
                // name followed directly by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + Message);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + myEx.Message);
            }
        }

        //****************************
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // From here on, messages put two spaces between the type name and the text. The
                // methods down to AsignaEmpresa never reconnect, and they report every failure as
                // a COMException.
                return com.BuscarFechaServidor();
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + "  " + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + "  " + myEx.Message);
            }
        }



        //****************************
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {

                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + "  " + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + "  " + myEx.Message);
            }
        }

        //****************************
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[]. The cast sits inside the try block, so a
                // mismatch comes back as a COMException naming InvalidCastException. pDataOUT is
                // assigned only when the call succeeds.
                object[] pArrPrograma1 = (object[])pArrPrograma;
                Object[] arrDatosOUT;
                com.BuscarPathProgramaArreglo(pArrPrograma1, pStParams, pStTipUsua, pStCodUsua, out arrDatosOUT);
                pDataOUT = arrDatosOUT;

                
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + "  " + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + "  " + myEx.Message);
            }
        }

        //****************************
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input must be an object[], and the service's integer result is returned
                // unchanged.
                Object[] pDataINN = (Object[])pDataIN;
                return com.GenerarRMT(pDataINN);
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + "  " + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + "  " + myEx.Message);
            }
        }

        //****************************
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The input must be an object[]. Nothing is returned, so the caller sees a failure
                // only as a COMException.
                Object[] pDataINN = (Object[])pDataIN;
                com.AsignaEmpresa(pDataINN);
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                throw new System.Runtime.InteropServices.COMException(comex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeex)
            {
                throw new System.Runtime.InteropServices.COMException(timeex.GetType().FullName + "  " + Message);
            }
            catch (Exception myEx)
            {
                throw new System.Runtime.InteropServices.COMException(myEx.GetType().FullName + "  " + myEx.Message);
            }
        }

        //****************************
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // The request array and the service's output array pass through unchanged, and the
                // service fills pStError.
                Object[] pDataINN = (Object[])pDataIN;
                Object[] pDataOUTN;

                int nResult = com.EjecutarSQL(pDataINN, out pDataOUTN, out pStError);
                pDataOUT = pDataOUTN;
                return nResult;
            }
            catch (FaultException myFEx)
            {
                throw new System.Runtime.InteropServices.COMException(myFEx.Message);
            }
            catch (CommunicationException comex)
            {
                // Connection errors and timeouts both reconnect and rerun the request once.
                // pDataIN is cast again because the first attempt's locals, declared in the try
                // block, are out of scope in the catch block.
                InicializaServer();

                Object[] pDataINN = (Object[])pDataIN;
                Object[] pDataOUTN;

                int nResult = com.EjecutarSQL(pDataINN, out pDataOUTN, out pStError);
                pDataOUT = pDataOUTN;
                return nResult;
            }
            catch (TimeoutException timeex)
            {
                InicializaServer();

                Object[] pDataINN = (Object[])pDataIN;
                Object[] pDataOUTN;

                int nResult = com.EjecutarSQL(pDataINN, out pDataOUTN, out pStError);
                pDataOUT = pDataOUTN;
                return nResult;
            }
            catch (Exception myEx)
            {
                // Any other failure, including a COMException from a failed replayed login, is
                // rewrapped with its type name and two spaces before its message.
                throw new COMException(myEx.GetType().FullName + "  " + myEx.Message);
            }
        }

        #endregion
    }
}
