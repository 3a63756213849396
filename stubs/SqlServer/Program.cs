// Stand-in for SQL Server: a small TDS server that hands stored procedure calls on to PostgreSQL (test/example infrastructure, not part of the library).
// This file: command line, listener on 127.0.0.1 and shutdown on SIGTERM / Ctrl-C.
// Usage: SqlServerStandIn --port 14330 --pg "Host=127.0.0.1;Port=54329;Username=postgres;Database=vault"
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using SqlServerStandIn;

int port = 0;
string? pg = null;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--pg") pg = args[i + 1];
    else { Console.Error.WriteLine($"unknown option {args[i]}"); return 2; }
}
if (port <= 0 || pg == null)
{
    Console.Error.WriteLine("usage: SqlServerStandIn --port N --pg \"<Npgsql connection string>\"");
    return 2;
}

using var stop = new CancellationTokenSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };
using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; stop.Cancel(); });

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"listening on 127.0.0.1:{port}");
try
{
    while (true)
    {
        var socket = await listener.AcceptSocketAsync(stop.Token);
        socket.NoDelay = true;
        _ = Task.Run(() => new Session(socket, pg).RunAsync(stop.Token));
    }
}
catch (OperationCanceledException) { }
finally { listener.Stop(); }
return 0;
