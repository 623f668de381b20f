// Stand-in for the application server's service, which can't be had here (its business logic and
// database): answers each call from its input; one object per connection, as the contract's session.
using KEd3relaBD.ServiceReference;

namespace KEd3relaBD.Stubs
{
    class KEd3relaService : IKEd3relaWCF
    {
        readonly Dictionary<string, object> deltas = new Dictionary<string, object>();

        static void CheckProvider(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Proveedor vacío");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            deltas[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            RecsOut = Count;
            return deltas.TryGetValue(ProviderName, out var delta) ? delta : new object[] { CommandText }.Concat(Params).ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckProvider(ProviderName);
            return Data;
        }

        public object AS_GetProviderNames() => string.Join(",", deltas.Keys);

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            return new object[] { ProviderName };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckProvider(ProviderName);
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            bool accepted = !string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) && !string.IsNullOrEmpty(Convert.ToString(pDataIN[1]));
            pDataOUT = accepted ? new[] { pDataIN[0] } : new object[0];
            pStError = accepted ? "" : "Usuario o clave no válidos";
            return accepted ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() => DateTime.Now;

        public void ActualizarSalidas(string pStCodProg) { }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN) => pDataIN.Length;

        public void AsignaEmpresa(object[] pDataIN) { }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            bool empty = string.IsNullOrEmpty(Convert.ToString(pDataIN[0]));
            pDataOUT = empty ? new object[0] : pDataIN;
            pStError = empty ? "Sentencia SQL vacía" : "";
            return empty ? 1 : 0;
        }
    }
}
