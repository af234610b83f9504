/*
 * Declares the COM-visible contract, under a fixed interface GUID, that COM clients use to reach
 * the application server. Callers pick the server and service, log in, then pass object arrays to
 * login, generic, SQL and other calls that return results and error text.
 */
using System;
using System.Runtime.InteropServices;

namespace KFdEnfunBD
{
    [ComVisible(true),
    Guid("36A3D070-7070-433F-85C4-44E33F760A81")]
    public interface IKFdEnfun
    {
        void Set_Appserver(string server, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int DiviPol(object pDataIn, out object pDataOut, out string pStError);
    }
}
