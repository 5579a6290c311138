using System;
using System.Net;
using System.Net.Sockets;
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
            TcpListener _libre = new TcpListener(IPAddress.Loopback, 0);
            _libre.Start();
            _puerto = ((IPEndPoint)_libre.LocalEndpoint).Port;
            _libre.Stop();
            _host = ServidorAplicacion.Abrir(_puerto);
        }

        public void Dispose()
        {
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
        public void ProgramLogin_acepta_y_Generic_responde_en_la_misma_sesion()
        {
            KNmPrple _cliente = Conectar();
            object _datos;
            string _error;
            Assert.Equal(0, _cliente.ProgramLogin(new object[] { "ana", "clave" }, out _datos, out _error));
            Assert.Equal("ana", ((object[])_datos)[0]);
            Assert.Equal(1, _cliente.Generic(new object[] { "x" }, out _datos));
            Assert.Equal(new object[] { "ana", "", "x" }, (object[])_datos);
        }
    }
}
