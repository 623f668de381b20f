/*
 * Declares the COM-visible interface, fixed by its GUID, that KEd3rela implements next to
 * Midas.IAppServer. Set_Appserver prepares the connection, and the other members pass login,
 * generic requests, server date, program paths and SQL execution through as untyped object
 * arguments.
 */
using System;
using Midas;
using System.Runtime.InteropServices;

namespace KEd3relaBD
{
    [Guid("117A4E69-7AB5-43CB-9E11-8A46B7607CE4")]
    [ComVisible(true)]
    public interface IKEd3rela
    {
       void  Set_Appserver(string valueA, string valueB);

       #region comunes

       int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
       int Generic(object pDataIN, out object pDataOUT);
       DateTime BuscarFechaServidor();
       void ActualizarSalidas(string pStCodProg);
       void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
       int GenerarRMT(object pDataIN);
       void AsignaEmpresa(object pDataIN);
       int EjecutarSQL(object pDataIN, out  object pDataOUT, out string pStError);

       #endregion
    }
}
