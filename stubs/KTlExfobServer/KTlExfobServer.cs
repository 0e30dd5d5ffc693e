// Stand-in for the Kactus KTlExfob WCF application server: it answers IKTlExfobWCF from what each call sent
// and from a small in-memory state (providers and their records, logins, program exits). No database, no Kactus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KTlExfobBD.ServiceReference;

namespace Kactus
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KTlExfobServer : IKTlExfobWCF
    {
        static readonly SortedDictionary<string, List<byte[]>> Providers = new SortedDictionary<string, List<byte[]>>();
        public static readonly List<string> Salidas = new List<string>();
        public static int Logins;

        object empresa;

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KTlExfobServer), new Uri("net.tcp://localhost:" + port + "/"));
            host.AddServiceEndpoint(typeof(IKTlExfobWCF), new NetTcpBinding(SecurityMode.Transport), "IKTlExfobWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("KTlExfob stand-in server listening on net.tcp://localhost:" + args[0] + "/IKTlExfobWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        // Callers hold the lock on Providers.
        static List<byte[]> Records(string ProviderName)
        {
            List<byte[]> records;
            if (!Providers.TryGetValue(ProviderName, out records)) throw new FaultException("Proveedor desconocido: " + ProviderName);
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName)) Providers[ProviderName] = new List<byte[]>();
                Providers[ProviderName].Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Providers)
            {
                List<byte[]> records = Records(ProviderName);
                byte[][] read = records.Take(Count == -1 ? records.Count : Count).ToArray();
                RecsOut = read.Length;
                OwnerData = CommandText + ":" + string.Join(",", Params);
                return read.SelectMany(r => r).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            lock (Providers) return string.Join(";", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Providers) return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Providers) Records(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Providers)
            {
                List<byte[]> records = Records(ProviderName);
                Params = records.Count;
                records.Clear();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Interlocked.Increment(ref Logins);
            string user = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(user))
            {
                pDataOUT = new object[0];
                pStError = "Falta el usuario";
                return 1;
            }
            pDataOUT = empresa == null ? new object[] { user, DateTime.Now } : new object[] { user, DateTime.Now, empresa };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            lock (Salidas) Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = pDataIN[0] as string;
            if (string.IsNullOrEmpty(sql))
            {
                pDataOUT = new object[0];
                pStError = "Falta el texto SQL";
                return 1;
            }
            pDataOUT = new object[] { sql, sql.Length };
            pStError = "";
            return 0;
        }
    }
}
