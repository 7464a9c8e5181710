/*
 * Runs KGnLnesp against the server named on the command line. It points KGnLnesp at that server's
 * KGnLnesp service and logs in. It then stores two rows under the clientes provider, reads them
 * back and runs one statement, printing each answer. It exits with 2 when there are too few
 * arguments, 1 when the login gives no session array and 0 otherwise, and the finally block
 * disposes the object on every path.
 */
using System;
using LoginGateway;

namespace Example
{
    // Calls the library the way the Delphi/Progress host does: connect, log in, then the app server's jobs.
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: Example <host:port> <user> <password>");
                return 2;
            }
            var server = new KGnLnesp();
            try
            {
                server.Set_Appserver(args[0], "KGnLnesp");
                var login = server.ProgramLogin(new object[] { args[1], args[2] }, out var dataOut, out var error);
                // Success is judged by dataOut being an object array, not by the numeric result in
                // login.
                if (!(dataOut is object[] session))
                {
                    Console.WriteLine("ProgramLogin " + login + ": " + error);
                    return 1;
                }
                Console.WriteLine("ProgramLogin " + login + ": " + string.Join(", ", session));
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                object ownerData = null;
                server.AS_ApplyUpdates("clientes", new object[] { "1;Ana", "2;Luis" }, 0, out _, ref ownerData);
                object parameters = DBNull.Value;
                // The cast throws InvalidCastException if the records come back as anything other
                // than an object array.
                var rows = (object[])server.AS_GetRecords("clientes", -1, out var count, 0, "", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords " + count + ": " + string.Join(" | ", rows));

                var sql = server.EjecutarSQL(new object[] { "select * from clientes" }, out _, out var sqlError);
                Console.WriteLine("EjecutarSQL " + sql + ": " + sqlError);
                return 0;
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}
