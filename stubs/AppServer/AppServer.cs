// Stand-in for the application server (the IKNmArplsWCF service), which can't be had here. No database:
// every answer is computed from the request. Data packets are UTF-8 text, one record a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmArplsBD.ServiceReference;

namespace AppServer
{
    // Under Mono a FaultException's reason reaches the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IAppServerService
    {
        static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        string user;
        string company;

        public static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("Listening on net.tcp://" + args[0] + ":" + args[1] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(string host, string port)
        {
            ServiceHost server = new ServiceHost(typeof(AppServer));
            server.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/");
            server.Open();
            return server;
        }

        // Writes the call on the console and refuses it while the session has not logged in.
        void Call(string operation, params object[] arguments)
        {
            Console.WriteLine(operation + " user=" + user + " company=" + company + " " + string.Join(" ", arguments).Replace("\n", " | "));
            if (user == null && operation != "ProgramLogin" && operation != "BuscarFechaServidor")
                throw new FaultException(operation + ": the session has not logged in");
        }

        static byte[] Packet(IEnumerable<string> records)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", records));
        }

        static string Text(object packet)
        {
            return packet is byte[] ? Encoding.UTF8.GetString((byte[])packet) : Convert.ToString(packet);
        }

        // Callers hold the lock on providers.
        static List<string> Provider(string name)
        {
            List<string> records;
            if (!providers.TryGetValue(name, out records))
                providers[name] = records = new List<string>();
            return records;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Text(Delta));
            lock (providers)
                Provider(ProviderName).AddRange(Text(Delta).Split('\n'));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, CommandText);
            lock (providers)
            {
                List<string> found = Provider(ProviderName).Where(r => r.Contains(CommandText)).Take(Count < 0 ? int.MaxValue : Count).ToList();
                RecsOut = found.Count;
                return Packet(found);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data.Length);
            return Packet(Data.Select(Text));
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers)
                return Packet(providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            lock (providers)
                return Packet(new[] { Provider(ProviderName).Count.ToString() });
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Text(Row));
            lock (providers)
                return Packet(Provider(ProviderName).Where(r => r.Contains(Text(Row))).ToList());
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("AS_Execute: the command is empty");
            lock (providers)
                Provider(ProviderName).RemoveAll(r => r.Contains(CommandText));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma.Length, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN[0]);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "EjecutarSQL: the statement is empty";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0] };
            return 0;
        }
    }
}
