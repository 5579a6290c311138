/*
 * Exposes a COM-visible object that forwards each call to a sessionful WCF channel of type
 * IKNmPrpleWCF. It converts COM variants such as DBNull and boxed arrays into the object[]
 * arguments the contract takes, and turns service errors into COMException. Set_Appserver must run
 * first, because it creates the channel. ProgramLogin keeps its input so InicializaServer can
 * rebuild the channel and log in again. After a communication failure or timeout, some methods
 * retry their call once after that re-login, while the rest report a fixed inactivity message.
 * Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPrpleBD.ServiceReference;
using Midas;
using System.ServiceModel.Channels;
using KactusDiscovery;
namespace KNmPrpleBD
{
    /// <summary>
    /// COM-facing interface whose fixed GUID gives COM clients a stable identity for it; the AS_
    /// methods of the class are reached through IAppServer instead.
    /// </summary>
    [Guid("EC8103C5-FD8A-4657-8700-70FE3AD7C33C")]
    [ComVisible(true)] 
    public interface IKNmPrple
    {
        void Set_Appserver(String pStServidor, String pStPuerto);
        int ProgramLogin([In] object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN); 
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError); 
    }

    /// <summary>
    /// AutoDual exposes the class to both early- and late-bound COM clients, and the ProgId lets
    /// scripts create it by name. No constructor sets com, so any forwarding call made before
    /// Set_Appserver fails on a null channel and reaches the caller as a COMException.
    /// </summary>
    [ComVisible(true), Guid("553624A8-8109-4FC4-A4FA-5C3A05905B16"), ProgId("KNmPrpleBD.KNmPrple"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmPrple : IKNmPrple, IAppServer, IDisposable
    {
        /// <summary>
        /// Current service channel; Set_Appserver replaces it, and InicializaServer replaces it
        /// through Set_Appserver.
        /// </summary>
        IKNmPrpleWCF com;

        /// <summary>
        /// Last login input, kept so InicializaServer can replay the same login on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the outputs of a replayed login; nothing else in the class reads them except
        /// the error check in InicializaServer.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Server and port of the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        string g_servidor;
        string g_puerto;

        /// <summary>
        /// User-facing text appended after the exception type name when a method reports a timeout
        /// or lost connection instead of retrying.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// A null result becomes DBNull.Value, so the COM caller receives a null variant rather
        /// than an empty reference.
        /// </summary>
        public object AS_ApplyUpdates([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [In] object Delta, [In] int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object _resultado;

            try
            {
                _resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (_resultado == null)
                    return System.DBNull.Value;
                return _resultado;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // first; moving it down would treat a service-side error as a lost connection and
                // retry it.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Re-logs in on a fresh channel and retries once. The retried call sits inside the
                // catch block, so an exception it raises is not converted by the handlers below.
                InicializaServer();
                _resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (_resultado == null)
                    return System.DBNull.Value;
                return _resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                _resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (_resultado == null)
                    return System.DBNull.Value;
                return _resultado;
            }
            catch (Exception e)
            {
                // Type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" followed directly by the message text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [In] int Count, out int RecsOut, [In] int Options, [MarshalAs(UnmanagedType.BStr), In] string CommandText, ref object Params, ref object OwnerData)
        {
            object _resultado;
            object[] _params;

            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // A DBNull Params becomes "", which the next lines wrap into the one-element array
            // {""}.
            if (Params is DBNull) Params = "";
            // An array is passed as it is, and any other value is wrapped. For example, Params = 5
            // is sent as {5}.
            if (Params is object[]) _params = (object[])Params;
            else _params = new object[] { Params };

            try
            {
                _resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                // The array the service hands back through _params is not copied out; the caller's
                // Params always comes back as an empty string.
                Params = "";
                return _resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                _resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return _resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                _resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return _resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The cast runs before the try, so a Data value that is neither DBNull nor an array raises
        /// InvalidCastException straight to the caller, not as a COMException.
        /// </summary>
        public object AS_DataRequest([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [In] object Data)
        {
            object[] _data;
            if (!(Data is DBNull)) _data = (object[])Data;
            else _data = new object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, _data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _data);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: it retries once after re-login on a lost connection and
        /// reports timeouts with the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by reference both ways, so the service can change what the caller
        /// passed.
        /// </summary>
        public object AS_GetParams([MarshalAs(UnmanagedType.BStr), In] string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as given, without the DBNull conversion used by AS_DataRequest.
        /// </summary>
        public object AS_RowRequest([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [In] object Row, [In] int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method never retries. A lost connection is reported with the channel's own message,
        /// and a timeout with the inactivity message.
        /// </summary>
        public void AS_Execute([MarshalAs(UnmanagedType.BStr), In] string ProviderName, [MarshalAs(UnmanagedType.BStr), In] string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public int ProgramLogin([In] object p_data_in, out object p_data_out, out string p_txtError)
        {
            int _resultado;
            object[] _data_in;
            object[] _data_out;
            try
            {
                // Stored before the cast and before the call, so InicializaServer replays this
                // input even if this login itself fails.
                g_data_in = p_data_in;
                _data_in = (object[])p_data_in;
                _resultado = com.ProgramLogin(_data_in, out _data_out, out p_txtError);
                p_data_out = _data_out;
                return _resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Connection problems during login are not thrown. The caller gets 0, a boxed 0 as
                // data and the exception message as error text, and InicializaServer treats only a
                // result of 1 as a failed re-login.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Unlike the other methods, only the message is kept here, without the exception
                // type name.
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _arreglo;
            // DBNull becomes {""}. Like AS_DataRequest, this cast runs before the try, so a
            // non-array value escapes as InvalidCastException.
            if (pDataIN is System.DBNull) _arreglo = new object[1] { "" };
            else _arreglo = (object[])pDataIN;
            try
            {
                object[] _respuesta;
                int _resultado = com.Generic(_arreglo, out _respuesta);
                pDataOUT = _respuesta;
                return _resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic never retries; both a lost connection and a timeout produce the
                // inactivity message.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// From here on, the messages put two spaces between the type name and the text.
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
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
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
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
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
                // The cast is inside the try, so a non-array argument comes back as a COMException
                // that names InvalidCastException.
                object[] _arreglo = (object[])pArrPrograma;
                object[] _respuesta;
                com.BuscarPathProgramaArreglo(_arreglo, pStParams, pStTipUsua, pStCodUsua, out _respuesta);
                pDataOUT = _respuesta;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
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
                // The integer result from the service is returned unchanged to the COM caller.
                object[] _arreglo = (object[])pDataIN;
                return com.GenerarRMT(_arreglo);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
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
                // The input array is forwarded unchanged; nothing is returned.
                object[] _arreglo = (object[])pDataIN;
                com.AsignaEmpresa(_arreglo);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // The error text comes directly from the service through pStError; the method
                // itself does not throw for errors the service reports that way.
                object[] _arreglo = (object[])pDataIN;
                object[] _respuesta;
                int _result = com.EjecutarSQL(_arreglo, out _respuesta, out pStError);
                pDataOUT = _respuesta;
                return _result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the locals declared in the try block are out of
                // scope in this handler.
                object[] _arreglo = (object[])pDataIN;
                object[] _respuesta;
                int _result = com.EjecutarSQL(_arreglo, out _respuesta, out pStError);
                pDataOUT = _respuesta;
                return _result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] _arreglo = (object[])pDataIN;
                object[] _respuesta;
                int _result = com.EjecutarSQL(_arreglo, out _respuesta, out pStError);
                pDataOUT = _respuesta;
                return _result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void InicializaServer()
        {
            // Rebuilds the channel for the saved server and port, which also aborts the old
            // channel and ends its session.
            Set_Appserver(g_servidor, g_puerto);

            // Replays the saved login through ProgramLogin, so a lost connection during the replay
            // returns 0 with text rather than throwing.
            int _resultado = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // A result of 1 stops the retry; the service's error text becomes the COMException
            // message.
            if (_resultado == 1) throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Saved for InicializaServer, so later rebuilds reach the same endpoint.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // The previous channel is aborted once the new one exists, so its server session ends.
            IKNmPrpleWCF _anterior = com;
            // The new channel is created before the old one is released, so com never points to an
            // aborted channel.
            com = new ServiceWrapper<IKNmPrpleWCF>(pStServidor, pStPuerto).Channel;
            if (_anterior != null) ((IClientChannel)_anterior).Abort();
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel would throw, so a faulted channel is aborted and any other is
        /// closed normally. A null com, meaning Set_Appserver never ran, is skipped.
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
                    ((IClientChannel)com).Close();
            }
        }
    }
}
