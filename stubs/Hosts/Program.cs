// Starts the stand-ins that RBSApi talks to: SQL Server (TDS on 127.0.0.1,1433), the KOT printers
// (port 9100 of the printer addresses in src/Web.config) and the bill-printing program (localhost:8080).
// Usage: Hosts <project folder> [data.sql ...]; without data files it loads the sample restaurant.
using System.Net;

string root = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
string[] dataFiles = args.Length > 1 ? args.Skip(1).ToArray() : new[] { Path.Combine(root, "stubs", "Hosts", "sample-data.sql") };

new SqlServer(Path.Combine(root, "src", "App_Data", "schema.sql"), dataFiles).Start(IPAddress.Loopback, 1433);
new KotPrinters(Path.Combine(root, "run", "prints")).Start(Path.Combine(root, "src", "Web.config"));
new BillPrinter().Start(8080);
Console.WriteLine("Stand-ins ready");
Thread.Sleep(Timeout.Infinite);
