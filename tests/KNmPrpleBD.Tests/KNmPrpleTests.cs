using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmPrpleBD;
using Xunit;

namespace KNmPrpleBD.Tests
{
    /// <summary>
    /// Each test opens the application-server stand-in on its own loopback port and drives KNmPrple
    /// as a COM client does. The tests of one class run one after another.
    /// </summary>
    public class KNmPrpleTests : IDisposable
    {
        readonly int _puerto;
        ServiceHost _host;

        public KNmPrpleTests()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so that the service host can take that port.
            TcpListener _libre = new TcpListener(IPAddress.Loopback, 0);
            _libre.Start();
            _puerto = ((IPEndPoint)_libre.LocalEndpoint).Port;
            _libre.Stop();
            _host = ServidorAplicacion.Abrir(_puerto);
        }

        public void Dispose()
        {
            // Abort tears the host down at once without waiting for open client sessions to close.
            _host.Abort();
        }

        KNmPrple Conectar()
        {
            KNmPrple _cliente = new KNmPrple();
            _cliente.Set_Appserver("localhost", _puerto.ToString());
            return _cliente;
        }

        KNmPrple Ingresar(string pUsuario = "ana")
        {
            KNmPrple _cliente = Conectar();
            object _datos;
            string _error;
            Assert.Equal(0, _cliente.ProgramLogin(new object[] { pUsuario, "clave" }, out _datos, out _error));
            return _cliente;
        }

        [Fact]
        public void ProgramLogin_acepta_o_rechaza_y_Generic_responde_en_la_misma_sesion()
        {
            KNmPrple _cliente = Conectar();
            object _datos;
            string _error;
            Assert.Equal(1, _cliente.ProgramLogin(new object[] { "ana", "" }, out _datos, out _error));
            Assert.Equal("Usuario o clave no válidos", _error);
            Assert.Equal(0, _cliente.ProgramLogin(new object[] { "ana", "clave" }, out _datos, out _error));
            Assert.Equal("ana", ((object[])_datos)[0]);
            // The stub returns the input length and prefixes user and company, so {"x"} gives 1
            // and {"ana", "", "x"}; the company is still empty because none was assigned.
            Assert.Equal(1, _cliente.Generic(new object[] { "x" }, out _datos));
            Assert.Equal(new object[] { "ana", "", "x" }, (object[])_datos);
        }

        [Fact]
        public void Generic_envia_Null_como_vacio_y_muestra_la_empresa_asignada()
        {
            KNmPrple _cliente = Ingresar();
            object _datos;
            // The expected 1 and {"ana", "", ""} mean that the DBNull arrived at the server as a
            // one-element array holding an empty string.
            Assert.Equal(1, _cliente.Generic(DBNull.Value, out _datos));
            Assert.Equal(new object[] { "ana", "", "" }, (object[])_datos);
            _cliente.AsignaEmpresa(new object[] { "07" });
            _cliente.Generic(DBNull.Value, out _datos);
            Assert.Equal("07", ((object[])_datos)[1]);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            // Client and host share one clock here, so a one-minute window on either side absorbs
            // the call's latency.
            Assert.InRange(Ingresar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_y_GenerarRMT_exigen_ingreso()
        {
            KNmPrple _cliente = Ingresar();
            _cliente.ActualizarSalidas("NM001");
            Assert.Equal(2, _cliente.GenerarRMT(new object[] { "a", "b" }));
            COMException _error = Assert.Throws<COMException>(() => Conectar().ActualizarSalidas("NM001"));
            Assert.Contains("Debe ingresar primero", _error.Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_una_ruta_por_programa()
        {
            object _datos;
            Ingresar().BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-x", "A", "ana", out _datos);
            // Each program name gets ".exe", then a space and the params: NM001 with -x gives
            // NM001.exe -x.
            Assert.Equal(new object[] { "NM001.exe -x", "NM002.exe -x" }, (object[])_datos);
        }

        [Fact]
        public void EjecutarSQL_responde_la_sentencia_o_el_error()
        {
            KNmPrple _cliente = Ingresar();
            object _datos;
            string _error;
            Assert.Equal(0, _cliente.EjecutarSQL(new object[] { "select 1" }, out _datos, out _error));
            Assert.Equal(new object[] { "select 1", "ana" }, (object[])_datos);
            Assert.Equal(1, _cliente.EjecutarSQL(new object[] { "" }, out _datos, out _error));
            Assert.Equal("Sentencia vacía", _error);
        }

        [Fact]
        public void Llamadas_MIDAS_llegan_al_proveedor()
        {
            KNmPrple _cliente = Ingresar();
            Assert.Contains("dspDatos", ((string)_cliente.AS_GetProviderNames()).Split(','));

            int _cuenta;
            object _owner = null;
            byte[] _paquete = { 1, 2, 3 };
            // The stub stores the delta as the provider's packet and returns null, which reaches
            // the client as DBNull.Value.
            Assert.Equal(DBNull.Value, _cliente.AS_ApplyUpdates("dspDatos", _paquete, 0, out _cuenta, ref _owner));
            object _params = DBNull.Value;
            Assert.Equal(_paquete, _cliente.AS_GetRecords("dspDatos", -1, out _cuenta, 0, null, ref _params, ref _owner));
            Assert.Equal(1, _cuenta);
            // The stub writes the comma-joined Params into OwnerData, so DBNull params give an
            // empty string and the 5 below gives "5".
            Assert.Equal("", _owner);
            _params = 5;
            _cliente.AS_GetRecords("dspDatos", -1, out _cuenta, 0, null, ref _params, ref _owner);
            Assert.Equal("5", _owner);
            // The stub leaves Params as sent, yet the client's Params comes back as an empty
            // string.
            Assert.Equal("", _params);

            Assert.Equal("", _cliente.AS_DataRequest("dspDatos", DBNull.Value));
            Assert.Equal("a,b", _cliente.AS_DataRequest("dspDatos", new object[] { "a", "b" }));

            _params = "p1";
            _cliente.AS_Execute("dspDatos", "select 2", ref _params, ref _owner);
            // AS_Execute returns the command text in Params and keeps the value that was sent,
            // which AS_GetParams then returns.
            Assert.Equal("select 2", _params);
            Assert.Equal("p1", _cliente.AS_GetParams("dspDatos", ref _owner));
            Assert.Equal("fila", _cliente.AS_RowRequest("dspDatos", "fila", 0, ref _owner));

            COMException _error = Assert.Throws<COMException>(() => _cliente.AS_GetParams("otro", ref _owner));
            Assert.Contains("Proveedor desconocido: otro", _error.Message);
        }

        [Fact]
        public void Sesion_perdida_reingresa_o_informa()
        {
            KNmPrple _sql = Ingresar("sql");
            KNmPrple _registros = Ingresar("registros");
            KNmPrple _generic = Ingresar();
            KNmPrple _login = Ingresar();
            // Keeps the old channel from KNmPrple's private field com so that the test can check
            // it is closed after the reconnection.
            IClientChannel _canalAnterior = (IClientChannel)typeof(KNmPrple).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_sql);
            // Closing and reopening the host drops every server session; the new service instances
            // have no logged-in user.
            _host.Close();
            _host = ServidorAplicacion.Abrir(_puerto);

            object _datos;
            string _error;
            // The stub answers EjecutarSQL only after a login, so success with "sql" as the user
            // means the client logged in again as "sql" on a new channel.
            Assert.Equal(0, _sql.EjecutarSQL(new object[] { "select 1" }, out _datos, out _error));
            Assert.Equal("sql", ((object[])_datos)[1]);
            Assert.Equal(CommunicationState.Closed, _canalAnterior.State);

            int _cuenta;
            object _params = "r";
            object _owner = null;
            _registros.AS_GetRecords("dspDatos", -1, out _cuenta, 0, null, ref _params, ref _owner);
            Assert.Equal("r", _owner);
            Assert.Equal("", _params);

            // For Generic the lost session surfaces as a COMException whose text does not appear
            // in the stub, so it comes from KNmPrple.
            COMException _inactivo = Assert.Throws<COMException>(() => _generic.Generic(DBNull.Value, out _datos));
            Assert.Contains("El tiempo de inactividad ha sido superado", _inactivo.Message);

            // A new login after the restart still returns 0, but with 0 in place of the login data
            // and a non-empty error text.
            Assert.Equal(0, _login.ProgramLogin(new object[] { "ana", "clave" }, out _datos, out _error));
            Assert.Equal(0, _datos);
            Assert.NotEmpty(_error);
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            KNmPrple _cliente = Ingresar();
            _cliente.Dispose();
            Assert.Throws<COMException>(() => _cliente.BuscarFechaServidor());
        }
    }
}
