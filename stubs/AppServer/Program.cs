// Stand-in for the application server, which can't be had here: serves IKEd3relaWCF over net.tcp
// on loopback, at net.tcp://localhost:PORT/KEd3rela, until it is stopped (Ctrl+C).
using KEd3relaBD.Stubs;

var server = new AppServer(int.Parse(args[0]), Console.Out);
server.Start();
Console.WriteLine($"net.tcp://localhost:{server.Port}/{AppServer.ServiceName}");
Thread.Sleep(Timeout.Infinite);
