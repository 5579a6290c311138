// Stand-in for the application server, which is another program and is not rebuilt here: a plain
// WCF service on net.tcp that answers each call from its request or from what earlier requests
// stored. Only primitives go into object slots (Mono's WCF can't send an object[] there).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPrpleBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmPrpleWCF
    {
        /// <summary>Provider name to stored packet, shared by all sessions.</summary>
        static readonly Dictionary<string, object> _proveedores = new Dictionary<string, object> { { "dspDatos", null } };
        /// <summary>Provider name to the Params of its last AS_Execute.</summary>
        static readonly Dictionary<string, object> _parametros = new Dictionary<string, object>();

        string _usuario = "";
        string _empresa = "";

        public static ServiceHost Abrir(int pPuerto)
        {
            ServiceHost _host = new ServiceHost(typeof(ServidorAplicacion));
            _host.AddServiceEndpoint(typeof(IKNmPrpleWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pPuerto + "/IKNmPrpleWCF");
            _host.Open();
            return _host;
        }

        static void Main(string[] args)
        {
            int _puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost _host = Abrir(_puerto);
            Console.WriteLine("Servidor de aplicación escuchando en " + _host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Item(object[] pDatos, int pIndice)
        {
            return pDatos != null && pDatos.Length > pIndice ? Convert.ToString(pDatos[pIndice]) : "";
        }

        void Verificar()
        {
            if (_usuario == "") throw new FaultException("Debe ingresar primero");
        }

        void Verificar(string pProveedor)
        {
            Verificar();
            lock (_proveedores)
                if (!_proveedores.ContainsKey(pProveedor)) throw new FaultException("Proveedor desconocido: " + pProveedor);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (Item(pDataIN, 0) == "" || Item(pDataIN, 1) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            _usuario = Item(pDataIN, 0);
            pDataOUT = new object[] { _usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = new object[] { _usuario, _empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Verificar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar();
            Console.WriteLine("ActualizarSalidas " + _usuario + " " + pStCodProg);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar();
            Console.WriteLine("GenerarRMT " + _usuario + " " + string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar();
            string _sufijo = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe" + _sufijo)).ToArray();
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar();
            _empresa = Item(pDataIN, 0);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar();
            string _sentencia = Item(pDataIN, 0);
            if (_sentencia == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { _sentencia, _usuario };
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            Verificar();
            lock (_proveedores)
                return string.Join(",", _proveedores.Keys);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Verificar(ProviderName);
            lock (_proveedores)
                _proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Verificar(ProviderName);
            object _paquete;
            lock (_proveedores)
                _paquete = _proveedores[ProviderName];
            RecsOut = _paquete == null ? 0 : 1;
            OwnerData = string.Join(",", Params);
            return _paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verificar(ProviderName);
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Verificar(ProviderName);
            lock (_proveedores)
                _parametros[ProviderName] = Params;
            Params = CommandText;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Verificar(ProviderName);
            object _valor;
            lock (_proveedores)
                _parametros.TryGetValue(ProviderName, out _valor);
            return _valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Verificar(ProviderName);
            return Row;
        }
    }
}
