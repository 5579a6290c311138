/*
 * Drives one KNmPrple instance through a fixed sequence of server calls from the command line and
 * prints each result. It connects and logs in, and returns exit code 1 if the login is refused. It
 * then sets the company and calls Generic, EjecutarSQL and the MIDAS provider calls, disposes the
 * client and returns 0. A COMException from any call is printed and also gives exit code 1.
 */
using System;
using System.Runtime.InteropServices;
using KNmPrpleBD;

namespace Example
{
    /// <summary>
    /// Does what a MIDAS client does through COM: creates KNmPrple, points it at the application
    /// server, logs in and calls each job once. Arguments: server port user password [company] [statement].
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            KNmPrple _servidor = new KNmPrple();
            try
            {
                // With fewer than four arguments an IndexOutOfRangeException escapes Main, since
                // only COMException is caught.
                _servidor.Set_Appserver(args[0], args[1]);
                object _datos;
                string _error;
                if (_servidor.ProgramLogin(new object[] { args[2], args[3] }, out _datos, out _error) != 0)
                {
                    Console.WriteLine(_error);
                    return 1;
                }
                Console.WriteLine("ProgramLogin: " + Texto(_datos));
                Console.WriteLine("BuscarFechaServidor: " + _servidor.BuscarFechaServidor());
                string _empresa = args.Length > 4 ? args[4] : "01";
                _servidor.AsignaEmpresa(new object[] { _empresa });
                Console.WriteLine("AsignaEmpresa: " + _empresa);
                int _resultado = _servidor.Generic(DBNull.Value, out _datos);
                Console.WriteLine("Generic: " + _resultado + " " + Texto(_datos));
                _resultado = _servidor.EjecutarSQL(new object[] { args.Length > 5 ? args[5] : "select 1" }, out _datos, out _error);
                Console.WriteLine("EjecutarSQL: " + _resultado + " " + Texto(_datos) + " " + _error);
                string _proveedores = (string)_servidor.AS_GetProviderNames();
                Console.WriteLine("AS_GetProviderNames: " + _proveedores);
                int _registros;
                object _params = DBNull.Value;
                object _owner = null;
                // Queries the first name in the comma-separated provider list with Count -1, no
                // command text and DBNull params; the record count comes back in _registros.
                object _paquete = _servidor.AS_GetRecords(_proveedores.Split(',')[0], -1, out _registros, 0, null, ref _params, ref _owner);
                Console.WriteLine("AS_GetRecords: " + _registros + " " + _paquete);
                _servidor.Dispose();
                return 0;
            }
            catch (COMException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
        }

        static string Texto(object pDatos)
        {
            // Object arrays print as their items joined by spaces; any other value goes through
            // Convert.ToString, so null prints as an empty string.
            return pDatos is object[] ? string.Join(" ", (object[])pDatos) : Convert.ToString(pDatos);
        }
    }
}
