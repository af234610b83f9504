/*
 * Runs each test against a live ServidorAplicacion hosted in the test process on port 8611,
 * reached through a KFdEnfun that has set the server and logged in. xUnit builds a new instance
 * per test, so each test opens a fresh host in the field initializers, logs in in the constructor,
 * and disposes the client and aborts the host in Dispose. All hosts share one static in-memory
 * SQLite database, so tables persist from test to test. Each test therefore uses its own table
 * names, and LLAMADAS is emptied before it is checked. Parallel runs are off because every
 * instance binds the same port.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KFdEnfunBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in server in-process and calls it through KFdEnfun, logged in.
    /// </summary>
    public class ServidorTests : IDisposable
    {
        const int Puerto = 8611;
        /// <summary>
        /// Field initializers run before the constructor, so the host is already listening when the
        /// constructor logs in.
        /// </summary>
        ServiceHost host = ServidorAplicacion.Abrir(Puerto);
        KFdEnfun cliente = new KFdEnfun();

        public ServidorTests()
        {
            Conectar(cliente);
        }

        static void Conectar(KFdEnfun kfd)
        {
            kfd.Set_Appserver("localhost:" + Puerto, "KFdEnfunWCF");
            object dataOut;
            string error;
            // A failed login fails the constructor, so every test body starts logged in as ana.
            Assert.Equal(0, kfd.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        /// <summary>
        /// Connects with a channel that gives up on a call after 100 ms.
        /// </summary>
        static void ConectarConTiempoCorto(KFdEnfun kfd)
        {
            Conectar(kfd);
            // Reads KFdEnfun's private field com by reflection, so renaming that field breaks this
            // helper. The cast expects the field to hold a WCF channel.
            object canal = typeof(KFdEnfun).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kfd);
            ((IContextChannel)canal).OperationTimeout = TimeSpan.FromMilliseconds(100);
        }

        public void Dispose()
        {
            cliente.Dispose();
            // Abort shuts the host at once instead of waiting for open sessions to close.
            host.Abort();
        }

        static string Texto(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete);
        }

        object[] Sql(params object[] dataIn)
        {
            object dataOut;
            string error;
            // A nonzero return fails the test, so callers only ever see the rows of a successful
            // statement, each row's fields joined by tabs.
            Assert.Equal(0, cliente.EjecutarSQL(dataIn, out dataOut, out error));
            return (object[])dataOut;
        }

        [Fact]
        public void ProgramLogin()
        {
            object dataOut;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal("ana", ((object[])dataOut)[0]);
            Assert.IsType<DateTime>(((object[])dataOut)[1]);

            Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        /// <summary>
        /// Makes the table and writes the records (1, Ana) and (2, Luis) to it.
        /// </summary>
        void Escribir(string tabla)
        {
            // CREATE TABLE has no IF NOT EXISTS, so it fails if the shared database already has
            // this name; each test passes its own.
            Sql("CREATE TABLE " + tabla + " (ID INTEGER, NOMBRE TEXT)");
            int errores;
            object ownerData = null;
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates(tabla, Encoding.UTF8.GetBytes("1\tAna\n2\tLuis"), -1, out errores, ref ownerData));
            Assert.Equal(0, errores);
        }

        string Leer(string tabla, int count, string sql, object parametros, out int registros)
        {
            object ownerData = null;
            object paquete = cliente.AS_GetRecords(tabla, count, out registros, 0, sql, ref parametros, ref ownerData);
            // Whatever was passed in, Params is expected to come back as an empty string.
            Assert.Equal("", parametros);
            return Texto(paquete);
        }

        [Fact]
        public void AS_ApplyUpdatesYAS_GetRecords()
        {
            Escribir("CLIENTES");
            int registros;
            // Count -1 keeps every row, and the records come back joined by newlines with no
            // trailing one.
            Assert.Equal("1\tAna\n2\tLuis", Leer("CLIENTES", -1, null, DBNull.Value, out registros));
            Assert.Equal(2, registros);
            // Count 1 keeps only the first of the two rows, and RecsOut reports 1.
            Assert.Equal("1\tAna", Leer("CLIENTES", 1, null, DBNull.Value, out registros));
            Assert.Equal(1, registros);
            // The single parameter Luis is expected to be bound as @1 of the given CommandText.
            Assert.Equal("2\tLuis", Leer("CLIENTES", -1, "SELECT * FROM CLIENTES WHERE NOMBRE = @1", "Luis", out registros));
            Assert.Contains("CLIENTES", (string)cliente.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParamsAS_RowRequestYAS_DataRequest()
        {
            Escribir("PRODUCTOS");
            object ownerData = null;
            // Column names come from SQLite's table_info, joined by commas in column order.
            Assert.Equal("ID,NOMBRE", cliente.AS_GetParams("PRODUCTOS", ref ownerData));
            // Only the row's first field, 2, serves as the key, so the x is ignored and the stored
            // record 2 Luis comes back.
            Assert.Equal("2\tLuis", Texto(cliente.AS_RowRequest("PRODUCTOS", Encoding.UTF8.GetBytes("2\tx"), 0, ref ownerData)));
            // The key 1 is compared as the text "1" with each row's first field and matches Ana.
            Assert.Equal("1\tAna", Texto(cliente.AS_DataRequest("PRODUCTOS", new object[] { 1 })));
        }

        [Fact]
        public void AS_Execute()
        {
            Escribir("CARGOS");
            object parametros = "Eva";
            object ownerData = null;
            cliente.AS_Execute("CARGOS", "UPDATE CARGOS SET NOMBRE = @1 WHERE ID = 1", ref parametros, ref ownerData);
            Assert.Equal(1, ownerData);
            int registros;
            Assert.Equal("1\tEva\n2\tLuis", Leer("CARGOS", -1, null, DBNull.Value, out registros));
        }

        [Fact]
        public void EjecutarSQL()
        {
            // The elements after the SQL are bound as @1 and @2: 2 + 1 gives 3, and x comes back
            // unchanged after a tab.
            Assert.Equal(new object[] { "3\tx" }, Sql("SELECT @1 + 1, @2", 2, "x"));
            object dataOut;
            string error;
            // The misspelled keyword makes SQLite fail, and the call returns 1 with SQLite's
            // message in error instead of throwing.
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELEC 1" }, out dataOut, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // Server and test share a clock, so the dates differ only by the call's duration, and
            // one minute leaves ample room.
            Assert.True(Math.Abs((cliente.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void LlamadasLleganAlServidor()
        {
            // The shared database keeps LLAMADAS rows from earlier tests, so they are removed
            // before the check at the end.
            Sql("DELETE FROM LLAMADAS");
            object dataOut;
            string error;
            Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, dataOut);
            // A DBNull argument is expected to reach the server as a one-element array holding an
            // empty string. That gives the count 1 and the logged row "Generic" plus a tab.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            cliente.BuscarPathProgramaArreglo(new object[] { "P1" }, "x", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P1" }, dataOut);
            Assert.Equal(3, cliente.GenerarRMT(new object[] { "r", "m", "t" }));
            cliente.AsignaEmpresa(new object[] { "E1" });
            cliente.ActualizarSalidas("PROG");
            Assert.Equal(0, cliente.DiviPol(new object[] { "05" }, out dataOut, out error));
            Assert.Equal(new object[] { "05" }, dataOut);

            // Each logged row is the operation name followed by its arguments, all joined by tabs.
            // EjecutarSQL and ProgramLogin log nothing, so only these seven calls appear.
            Assert.Equal(new object[]
            {
                "Generic\ta\tb", "Generic\t", "BuscarPathProgramaArreglo\tP1\tx\tA\tana", "GenerarRMT\tr\tm\tt",
                "AsignaEmpresa\tE1", "ActualizarSalidas\tPROG", "DiviPol\t05"
            }, Sql("SELECT * FROM LLAMADAS"));
        }

        [Fact]
        public void ReconectaTrasCaidaDelServidor()
        {
            Escribir("SEDES");
            // Aborting the host drops the connection, but the rows survive because the database
            // lives in a static field of ServidorAplicacion, not in the host.
            host.Abort();
            host = ServidorAplicacion.Abrir(Puerto);
            int registros;
            // The read is expected to succeed on the new host through the same client object.
            Assert.Equal("1\tAna\n2\tLuis", Leer("SEDES", -1, null, DBNull.Value, out registros));
        }

        /// <summary>
        /// A write that the server completes after the client has given up on it is not sent again.
        /// </summary>
        [Fact]
        public void EscrituraConTiempoAgotadoNoSeRepite()
        {
            // Each insert into LENTA counts 125 million rows before it ends.
            Sql("CREATE TABLE N (X INTEGER)");
            // The recursive query fills N with 1 to 500. The trigger's three-way join of N with
            // itself gives 500 × 500 × 500, the 125 million rows.
            Sql("INSERT INTO N WITH RECURSIVE C(X) AS (SELECT 1 UNION ALL SELECT X + 1 FROM C WHERE X < 500) SELECT X FROM C");
            Sql("CREATE TABLE LENTA (ID INTEGER, NOMBRE TEXT)");
            Sql("CREATE TRIGGER ESPERA AFTER INSERT ON LENTA BEGIN SELECT COUNT(*) FROM N A, N B, N C; END");

            // cliente reads; the writes go through escritor. Under Mono the stand-in may stop taking
            // connections that open while it is still busy with a call that timed out.
            KFdEnfun escritor = new KFdEnfun();
            ConectarConTiempoCorto(escritor);
            int errores;
            object ownerData = null;
            // With the 100 ms timeout the client stops waiting while the trigger still runs, and
            // that timeout is expected to surface as a COMException.
            Assert.Throws<COMException>(() => escritor.AS_ApplyUpdates("LENTA", Encoding.UTF8.GetBytes("1\tAna"), -1, out errores, ref ownerData));
            // The server runs one call at a time, so this waits for the insert to end.
            Assert.Equal(new object[] { "1\tAna" }, Sql("SELECT * FROM LENTA"));

            // escritor logs in again and gets the short timeout again before the second write.
            ConectarConTiempoCorto(escritor);
            object dataOut;
            string error;
            // This write also times out, this time through EjecutarSQL.
            Assert.Throws<COMException>(() => escritor.EjecutarSQL(new object[] { "INSERT INTO LENTA VALUES (2, 'Luis')" }, out dataOut, out error));

            // Exactly one row per ID shows that neither timed-out write was sent a second time.
            // ORDER BY fixes the row order for the comparison.
            Assert.Equal(new object[] { "1\tAna", "2\tLuis" }, Sql("SELECT * FROM LENTA ORDER BY ID"));
        }

        [Fact]
        public void ProgramLoginSinArregloEsComException()
        {
            object dataOut;
            string error;
            // A string where ProgramLogin expects an array is expected to be rejected with a
            // COMException.
            Assert.Throws<COMException>(() => cliente.ProgramLogin("ana", out dataOut, out error));
        }

        [Fact]
        public void LlamadaTrasDisposeEsComException()
        {
            // After Dispose, the next call on the same client is expected to fail with a
            // COMException.
            cliente.Dispose();
            int registros;
            Assert.Throws<COMException>(() => Leer("LLAMADAS", -1, null, DBNull.Value, out registros));
        }

        [Fact]
        public void ConsultaSobreTablaQueNoExisteEsComException()
        {
            int registros;
            // The server raises SQLite's error as a FaultException. It is expected to reach the
            // client as a COMException whose message still holds SQLite's text.
            COMException ex = Assert.Throws<COMException>(() => Leer("NO_EXISTE", -1, null, DBNull.Value, out registros));
            Assert.Contains("no such table", ex.Message);
        }
    }
}
