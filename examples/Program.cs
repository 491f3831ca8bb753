// Plays the COM host's part: creates KNmPelrelio, connects, logs in and makes a few calls.
// Usage: mono Example.exe HOST PORT USER [SQL ...]
using System;
using System.Linq;
using KNmPelrelioBD;

class Example
{
    static void Main(string[] args)
    {
        KNmPelrelio server = new KNmPelrelio();
        server.Set_Appserver(args[0], args[1]);
        object data;
        string error;
        int login = server.ProgramLogin(new object[] { args[2] }, out data, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + (error != "" ? error : Text(data)));
        if (login == 0 && error == "")
        {
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            if (args.Length > 3)
            {
                int result = server.EjecutarSQL(args.Skip(3).ToArray<object>(), out data, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + Text(data));
            }
        }
        server.Dispose();
    }

    static string Text(object data)
    {
        object[] items = data as object[];
        return items == null ? Convert.ToString(data) : string.Join(", ", items);
    }
}
