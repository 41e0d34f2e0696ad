/*
 * Configures the server's address before logging in, and stops with exit code 1 after printing the
 * error text when ProgramLogin returns nonzero. The connection is disposed only after the last
 * call.
 */
using System;
using System.Text;
using KNmArplsBD;

namespace Example
{
    // Usage: Example HOST PORT USER PASSWORD. Logs in, adds two records, reads them back and prints
    // them with the server's date.
    class Program
    {
        static int Main(string[] args)
        {
            KNmArpls server = new KNmArpls();
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) != 0)
            {
                Console.WriteLine(error);
                return 1;
            }
            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            server.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("1001 Ana Torres\n1002 Luis Gomez"), 0, out errorCount, ref ownerData);
            // Count -1 returns all records, as the tests show. The result is a byte array of UTF-8
            // text with one record per line.
            object records = server.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine(Encoding.UTF8.GetString((byte[])records));
            Console.WriteLine(server.BuscarFechaServidor());
            server.Dispose();
            return 0;
        }
    }
}
