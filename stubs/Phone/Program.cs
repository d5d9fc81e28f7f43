// The phone stand-in (stands in for the phone that hosts the app): reads a person's commands, one a line, and
// shows the screen after each. Usage: dotnet run --project stubs/Phone [club API base URL]
using System;
using Phone;

Host.Start(args.Length > 0 ? args[0] : null);
Console.Write(Host.Launch());
var tty = !Console.IsInputRedirected;
while (!Host.Quitting)
{
    if (tty) Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null) break;
    if (!tty) Console.WriteLine("> " + line);
    if (line.Trim() == "quit") break;
    Console.Write(Host.Run(line));
}
Host.Stop();
