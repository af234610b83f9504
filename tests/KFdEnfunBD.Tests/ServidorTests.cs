using System;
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
        ServiceHost host = ServidorAplicacion.Abrir(Puerto);
        KFdEnfun cliente = new KFdEnfun();

        public ServidorTests()
        {
            cliente.Set_Appserver("localhost:" + Puerto, "KFdEnfunWCF");
            object dataOut;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        public void Dispose()
        {
            cliente.Dispose();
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

        [Fact]
        public void AS_ApplyUpdatesYAS_GetRecords()
        {
            Sql("CREATE TABLE CLIENTES (ID INTEGER, NOMBRE TEXT)");
            int errores;
            object ownerData = null;
            object resultado = cliente.AS_ApplyUpdates("CLIENTES", Encoding.UTF8.GetBytes("1\tAna\n2\tLuis"), -1, out errores, ref ownerData);
            Assert.Equal(DBNull.Value, resultado);
            Assert.Equal(0, errores);

            int registros;
            object parametros = DBNull.Value;
            Assert.Equal("1\tAna\n2\tLuis", Texto(cliente.AS_GetRecords("CLIENTES", -1, out registros, 0, null, ref parametros, ref ownerData)));
            Assert.Equal(2, registros);
            Assert.Equal("1\tAna", Texto(cliente.AS_GetRecords("CLIENTES", 1, out registros, 0, null, ref parametros, ref ownerData)));
            Assert.Equal(1, registros);
        }

        [Fact]
        public void ConsultaSobreTablaQueNoExisteEsComException()
        {
            int registros;
            object parametros = DBNull.Value;
            object ownerData = null;
            COMException ex = Assert.Throws<COMException>(() => cliente.AS_GetRecords("NO_EXISTE", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Contains("no such table", ex.Message);
        }
    }
}
