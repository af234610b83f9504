// Stand-in for the application server: it serves ServiceReference.IKFdEnfunWCF over net.tcp so that
// KFdEnfun has a server to reach. Data providers are the tables of one in-memory SQLite database
// shared by every session; a data packet is a byte[] of UTF-8 text, one record a line, fields
// separated by tabs. The calls whose real rules are not known are recorded in the table LLAMADAS and
// answered with what they received.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KFdEnfunBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    // Mono sends a FaultException's text to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKFdEnfunWCF
    {
        static readonly SqliteConnection conexion = AbrirBaseDatos();

        static SqliteConnection AbrirBaseDatos()
        {
            SqliteConnection nueva = new SqliteConnection("Data Source=:memory:");
            nueva.Open();
            new SqliteCommand("CREATE TABLE LLAMADAS (OPERACION TEXT, DATOS TEXT)", nueva).ExecuteNonQuery();
            return nueva;
        }

        /// <summary>
        /// Opens the service on net.tcp://localhost:{puerto}/KFdEnfunWCF. The caller closes the host.
        /// </summary>
        public static ServiceHost Abrir(int puerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion));
            host.AddServiceEndpoint(typeof(IKFdEnfunWCF), binding, "net.tcp://localhost:" + puerto + "/KFdEnfunWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Abrir(puerto);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + puerto + "/KFdEnfunWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Runs sql with parametros bound as @1, @2, …; SQLite's errors become a FaultException.
        /// Returns the records, each as its fields joined by tabs, and the count of rows changed.
        /// </summary>
        static List<string> Ejecutar(string sql, object[] parametros, out int cambiadas)
        {
            lock (conexion)
            {
                try
                {
                    SqliteCommand comando = new SqliteCommand(sql, conexion);
                    for (int i = 0; parametros != null && i < parametros.Length; i++)
                    {
                        comando.Parameters.AddWithValue("@" + (i + 1), parametros[i]);
                    }
                    List<string> registros = new List<string>();
                    using (SqliteDataReader lector = comando.ExecuteReader())
                    {
                        while (lector.Read())
                        {
                            object[] campos = new object[lector.FieldCount];
                            lector.GetValues(campos);
                            registros.Add(string.Join("\t", campos));
                        }
                        lector.Close();
                        cambiadas = lector.RecordsAffected;
                    }
                    return registros;
                }
                catch (SqliteException ex)
                {
                    throw new FaultException(ex.Message);
                }
            }
        }

        static List<string> Ejecutar(string sql, object[] parametros)
        {
            int cambiadas;
            return Ejecutar(sql, parametros, out cambiadas);
        }

        static byte[] Paquete(IEnumerable<string> registros)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", registros));
        }

        static string[] Registros(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static byte[] PorClave(string ProviderName, object clave)
        {
            return Paquete(Ejecutar("SELECT * FROM " + ProviderName, null).Where(r => r.Split('\t')[0] == Convert.ToString(clave)));
        }

        static void Registrar(string operacion, params object[] datos)
        {
            Ejecutar("INSERT INTO LLAMADAS VALUES (@1, @2)", new object[] { operacion, string.Join("\t", datos) });
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<string> errores = new List<string>();
            foreach (string registro in Registros(Delta))
            {
                string[] campos = registro.Split('\t');
                string valores = string.Join(", ", campos.Select((c, i) => "@" + (i + 1)));
                try
                {
                    Ejecutar("INSERT INTO " + ProviderName + " VALUES (" + valores + ")", campos);
                }
                catch (FaultException ex)
                {
                    errores.Add(ex.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : string.Join("\n", errores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> registros = Ejecutar(CommandText != "" ? CommandText : "SELECT * FROM " + ProviderName, Params);
            if (Count != -1 && registros.Count > Count)
            {
                registros = registros.GetRange(0, Count);
            }
            RecsOut = registros.Count;
            return Paquete(registros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return PorClave(ProviderName, Data[0]);
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Ejecutar("SELECT name FROM sqlite_master WHERE type = 'table'", null));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return string.Join(",", Ejecutar("PRAGMA table_info(" + ProviderName + ")", null).Select(c => c.Split('\t')[1]));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return PorClave(ProviderName, Registros(Row)[0].Split('\t')[0]);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            int cambiadas;
            Ejecutar(CommandText, Params == null ? null : new object[] { Params }, out cambiadas);
            OwnerData = cambiadas;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = Convert.ToString(pDataIN[0]);
            if (usuario == "")
            {
                pDataOUT = null;
                pStError = "Usuario o clave no validos";
                return 1;
            }
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = Ejecutar(Convert.ToString(pDataIN[0]), pDataIN.Skip(1).ToArray()).ToArray<object>();
                pStError = "";
                return 0;
            }
            catch (FaultException ex)
            {
                pDataOUT = null;
                pStError = ex.Message;
                return 1;
            }
        }

        public int DiviPol(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("DiviPol", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
