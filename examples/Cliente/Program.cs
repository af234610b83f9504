/*
 * Runs one sample session against the application server. It takes server, user and password from
 * the arguments, with defaults, and logs in. It then creates EMPLEADOS if it is missing, writes
 * two records, reads the table back and prints the server date.
 */
using System;
using System.Text;
using KFdEnfunBD;

namespace Cliente
{
    /// <summary>
    /// Does a COM client's part: connects, logs in, writes two records and reads them back.
    /// Arguments: server (host:port), user, password.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KFdEnfun kfd = new KFdEnfun();
            kfd.Set_Appserver(args.Length > 0 ? args[0] : "localhost:8523", "KFdEnfunWCF");

            object dataOut;
            string error;
            object[] login = { args.Length > 1 ? args[1] : "", args.Length > 2 ? args[2] : "" };
            // A rejected login returns 1 with the reason in error. On success dataOut holds an
            // array, printed here with its items joined by spaces.
            if (kfd.ProgramLogin(login, out dataOut, out error) == 1)
            {
                Console.WriteLine("Login rechazado: " + error);
                kfd.Dispose();
                return;
            }
            Console.WriteLine("Login: " + string.Join(" ", (object[])dataOut));

            kfd.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS EMPLEADOS (CODIGO TEXT, NOMBRE TEXT)" }, out dataOut, out error);

            int errores;
            object ownerData = null;
            // The packet is UTF-8 text with one record per line and fields separated by tabs, and
            // MaxErrors is passed as -1.
            kfd.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("E1\tAna Perez\nE2\tLuis Gomez"), -1, out errores, ref ownerData);
            Console.WriteLine("Errores al escribir: " + errores);

            int registros;
            object parametros = DBNull.Value;
            object paquete = kfd.AS_GetRecords("EMPLEADOS", -1, out registros, 0, "", ref parametros, ref ownerData);
            Console.WriteLine(Encoding.UTF8.GetString((byte[])paquete));
            Console.WriteLine("Registros: " + registros);

            Console.WriteLine("Fecha del servidor: " + kfd.BuscarFechaServidor());
            kfd.Dispose();
        }
    }
}
