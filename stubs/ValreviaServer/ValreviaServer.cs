// Stand-in for the Valrevia app server, which can't be had here: it hosts the IKGnLnespWCF service over net.tcp
// and answers from what it is sent, with one in-memory list of rows per MIDAS provider. No part of the library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using LoginGateway.ServiceReference;
using ValreviaDiscovery;

namespace ValreviaServer
{
    /// <summary>
    /// Each client session gets its own instance, which remembers the user name set by a successful
    /// ProgramLogin; every other operation first calls CheckLogin and faults until that happens.
    /// The provider rows sit in one static dictionary shared by all sessions and guarded by a lock
    /// on it. AS_ApplyUpdates appends the Delta array to the rows of a provider, creating that
    /// provider on first use, and AS_GetRecords returns all rows or the first Count of them. Open
    /// builds the host and applies the known-types serializer to the endpoint before it opens.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnLnespService : IKGnLnespWCF
    {
        private static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();
        private string user;

        public static void Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : "localhost:8090";
            using (Open(address))
            {
                Console.WriteLine("Valrevia stand-in listening on net.tcp://" + address + "/KGnLnesp");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static ServiceHost Open(string address)
        {
            var host = new ServiceHost(typeof(KGnLnespService));
            var endpoint = host.AddServiceEndpoint(typeof(IKGnLnespWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/KGnLnesp");
            KnownTypesSerializerBehavior.ApplyTo(endpoint);
            host.Open();
            return host;
        }

        private void CheckLogin()
        {
            if (user == null)
                throw new FaultException("Sesion no iniciada");
        }

        private static List<object> Rows(string providerName)
        {
            if (!providers.TryGetValue(providerName, out var rows))
                providers[providerName] = rows = new List<object>();
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacio";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (providers)
                Rows(ProviderName).AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            lock (providers)
            {
                var rows = Rows(ProviderName);
                var records = (Count < 0 ? rows : rows.Take(Count)).ToArray();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[] { pArrPrograma[0], pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            Console.WriteLine("AsignaEmpresa " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }
    }
}
