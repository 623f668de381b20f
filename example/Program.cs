// Does the COM client's part: creates KEd3rela, connects and signs in, then makes a few calls.
// Usage: dotnet run --project example -- HOST:PORT SERVICE USER PASSWORD
using System.Runtime.InteropServices;
using KEd3relaBD;

var bridge = new KEd3rela();
try
{
    bridge.Set_Appserver(args[0], args[1]);
    int result = bridge.ProgramLogin(new object[] { args[2], args[3] }, out _, out string error);
    Console.WriteLine($"ProgramLogin: {result} {error}");
    if (result == 0)
    {
        object ownerData = null;
        object applied = bridge.AS_ApplyUpdates("Usuarios", new object[] { args[2] }, -1, out int errorCount, ref ownerData);
        Console.WriteLine($"AS_ApplyUpdates: {(applied is DBNull ? "DBNull" : applied)}, ErrorCount {errorCount}");
        object parameters = DBNull.Value;
        var records = (object[])bridge.AS_GetRecords("Usuarios", -1, out int recsOut, 0, null, ref parameters, ref ownerData);
        Console.WriteLine($"AS_GetRecords: {string.Join(",", records)}, RecsOut {recsOut}");
        Console.WriteLine($"AS_GetProviderNames: {bridge.AS_GetProviderNames()}");
        Console.WriteLine($"BuscarFechaServidor: {bridge.BuscarFechaServidor()}");
    }
    bridge.Dispose();
    return 0;
}
catch (COMException e)
{
    Console.WriteLine(e.Message);
    return 1;
}
