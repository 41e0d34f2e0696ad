/*
 * Declares the COM-visible interface, fixed by its GUID, for the login, generic, lookup and SQL
 * calls; its object parameters carry COM variants that the implementing class turns into the
 * object[] arrays the service takes.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmArplsBD
{
    [ComVisible(true)]
    [GuidAttribute("E6A5A340-2327-45CC-8667-08A195B10766")]
    public interface IKNmArpls
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
