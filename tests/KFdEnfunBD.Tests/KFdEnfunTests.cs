/*
 * Checks that calling KFdEnfun before Set_Appserver has named a server fails with a COMException.
 */
using System.Runtime.InteropServices;
using KFdEnfunBD;
using Xunit;

namespace KFdEnfunBD.Tests
{
    public class KFdEnfunTests
    {
        [Fact]
        public void CallBeforeSetAppserverIsComException()
        {
            KFdEnfun cliente = new KFdEnfun();
            object dataOut;
            string error;
            Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        }
    }
}
