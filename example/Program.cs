// Does with KTlExfob what the Kactus Delphi client does with the COM object.
// Usage: mono example/bin/Debug/net48/Example.exe host port user
using System;
using System.Text;
using KTlExfobBD;

class Program
{
    static void Main(string[] args)
    {
        // Set_Appserver takes the host and port as strings straight from the command line, and
        // args[2] is read on the next call, so all three arguments must be given or indexing
        // throws.
        KTlExfob server = new KTlExfob();
        server.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        int login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + string.Join(", ", (object[])dataOut) + error);

        // The same object also implements Midas.IAppServer, and these calls go through that
        // interface as a Delphi client's would.
        Midas.IAppServer appServer = server;
        int errorCount, recsOut;
        object ownerData = null, param = DBNull.Value;
        appServer.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("Ana;"), -1, out errorCount, ref ownerData);
        appServer.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("Luis;"), -1, out errorCount, ref ownerData);
        Console.WriteLine("Providers: " + appServer.AS_GetProviderNames());
        byte[] records = (byte[])appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref param, ref ownerData);
        Console.WriteLine("Records (" + recsOut + "): " + Encoding.UTF8.GetString(records));

        // IAppServerProxy gives the Kactus-specific calls on the same connection.
        IAppServerProxy proxy = server;
        Console.WriteLine("Server date: " + proxy.BuscarFechaServidor());
        int sql = proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
        Console.WriteLine("EjecutarSQL: " + sql + " " + string.Join(", ", (object[])dataOut) + error);

        server.Dispose();
    }
}
