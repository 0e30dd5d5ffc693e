using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Kactus;
using KTlExfobBD;
using Xunit;

// One class, so one xunit collection: the tests share the stand-in server's state and port.
public class KTlExfobTests : IDisposable
{
    const int Port = 8766;
    /// <summary>
    /// Field initializers run before the constructor, so the host is listening before the login;
    /// with a fixed port, one host must close before the next one opens.
    /// </summary>
    ServiceHost host = KTlExfobServer.Start(Port);
    KTlExfob client = new KTlExfob();
    int login;
    object dataOut;
    string error;

    public KTlExfobTests()
    {
        client.Set_Appserver("localhost", Port.ToString());
        // The result is kept for the first test; the other tests reuse dataOut and error as
        // scratch.
        login = client.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
    }

    public void Dispose()
    {
        client.Dispose();
        host.Close();
    }

    /// <summary>
    /// Closing and reopening the host drops every session the clients hold, while the static
    /// Providers, Salidas and Logins stay.
    /// </summary>
    void Restart()
    {
        host.Close();
        host = KTlExfobServer.Start(Port);
    }

    [Fact]
    public void ProgramLoginReturnsTheUserOrTheServersError()
    {
        Assert.Equal(0, login);
        Assert.Equal("ana", ((object[])dataOut)[0]);
        Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
        Assert.Equal("Falta el usuario", error);
    }

    [Fact]
    public void ProviderDataGoesThroughIAppServer()
    {
        Midas.IAppServer app = client;
        int errorCount, recsOut;
        object ownerData = null, param = new object[] { 1 };
        Assert.Equal(DBNull.Value, app.AS_ApplyUpdates("Datos", new byte[] { 1 }, -1, out errorCount, ref ownerData));
        app.AS_ApplyUpdates("Datos", new byte[] { 2 }, -1, out errorCount, ref ownerData);
        Assert.Equal(0, errorCount);
        Assert.Contains("Datos", ((string)app.AS_GetProviderNames()).Split(';'));
        Assert.Equal(2, app.AS_GetParams("Datos", ref ownerData));
        // Count -1 takes every record, and their bytes are joined in order: {1} then {2} give {1,
        // 2}.
        Assert.Equal(new byte[] { 1, 2 }, app.AS_GetRecords("Datos", -1, out recsOut, 0, "", ref param, ref ownerData));
        Assert.Equal(2, recsOut);
        Assert.Equal("fila", app.AS_RowRequest("Datos", "fila", 0, ref ownerData));
        // AS_Execute writes the number of records into param and then empties the list, so the
        // next AS_GetParams gives 0.
        app.AS_Execute("Datos", "", ref param, ref ownerData);
        Assert.Equal(2, param);
        Assert.Equal(0, app.AS_GetParams("Datos", ref ownerData));
    }

    [Fact]
    public void DBNullAndSingleValuesAreSentAsArrays()
    {
        int errorCount, recsOut;
        object ownerData = null, param = DBNull.Value;
        client.AS_ApplyUpdates("Entrada", new byte[] { 1 }, -1, out errorCount, ref ownerData);
        client.AS_GetRecords("Entrada", -1, out recsOut, 0, "sel", ref param, ref ownerData);
        Assert.Equal("sel:", ownerData);
        param = 5;
        client.AS_GetRecords("Entrada", -1, out recsOut, 0, "sel", ref param, ref ownerData);
        Assert.Equal("sel:5", ownerData);
        Assert.Equal("", client.AS_DataRequest("Entrada", DBNull.Value));
        // Generic returns the input array's length, so 1 shows that DBNull went over as a
        // one-element array.
        Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void KactusCallsReachTheServer()
    {
        IAppServerProxy proxy = client;
        // The server runs on the same machine, so its clock agrees to within a minute.
        Assert.True(Math.Abs((proxy.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        proxy.ActualizarSalidas("PRG1");
        // Salidas is static on the in-process server, so the test reads it directly.
        Assert.Contains("PRG1", KTlExfobServer.Salidas);
        proxy.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "/A/ana/P1", "/A/ana/P2" }, (object[])dataOut);
        Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, 2, 3 }));
        // empresa lives in the server instance, and PerSession keeps that instance for this
        // client's channel, so the next login returns it as the third element.
        proxy.AsignaEmpresa(new object[] { "EMP1" });
        proxy.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
        Assert.Equal("EMP1", ((object[])dataOut)[2]);
        Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        // 8 is the length of "SELECT 1".
        Assert.Equal(new object[] { "SELECT 1", 8 }, (object[])dataOut);
        Assert.Equal(1, proxy.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("Falta el texto SQL", error);
    }

    [Fact]
    public void ServerFaultReachesTheCallerAsCOMException()
    {
        object ownerData = null;
        // Records throws a FaultException for an unknown provider, and the test expects the client
        // to raise it as a COMException with the same message.
        COMException e = Assert.Throws<COMException>(() => client.AS_GetParams("Nadie", ref ownerData));
        Assert.Equal("Proveedor desconocido: Nadie", e.Message);
    }

    [Fact]
    public void LostSessionLogsInAgainOrReportsIt()
    {
        int errorCount, recsOut;
        object ownerData = null, param = DBNull.Value;
        // This record sits in the static Providers, so it is still there after the restart.
        client.AS_ApplyUpdates("Sesion", new byte[] { 7 }, -1, out errorCount, ref ownerData);
        KTlExfob refused = new KTlExfob();
        refused.Set_Appserver("localhost", Port.ToString());
        // This client's login is refused because the user is empty.
        refused.ProgramLogin(new object[] { "" }, out dataOut, out error);
        int logins = KTlExfobServer.Logins;
        Restart();

        Assert.Equal(new byte[] { 7 }, client.AS_GetRecords("Sesion", -1, out recsOut, 0, "", ref param, ref ownerData));
        // Exactly one more login than before: the client logged in again on its own before
        // reading.
        Assert.Equal(logins + 1, KTlExfobServer.Logins);
        // The refused client's renewed login fails, and the test expects the server's login error
        // as the exception message.
        Assert.Equal("Falta el usuario", Assert.Throws<COMException>(() => refused.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
        Restart();

        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        // After the second restart the test expects a different message for the refused client,
        // not the login error.
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => refused.Generic(new object[] { 1 }, out dataOut)).Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        client.Dispose();
        Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out dataOut));
    }
}
