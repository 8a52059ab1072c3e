// Stand-in for the multiplayer relay server the game posts to; not the real server.
// Usage: dotnet run --project stubs/GameServer [PORT]   (listens on http://127.0.0.1:PORT/, default 8080)
//
// POST /eq_player.php with form fields ff (the next id the client expects, 0 at first) and msg (the
// client's commands "<frame>-<cmd>" joined by '.', may be empty). Each command is appended to the one
// log of the game, in arrival order; a command's id is its place in that log. The reply is every
// command whose id is ff or more, joined by '.', then '|' and the next id (the length of the log):
// "0-NewOrder.0-NewChaos|2", or "|2" when nothing is new. The game runs in lockstep, so each player
// gets back both players' commands, its own too: the two "0-New<Side>" commands tell it that two
// players joined, and "<frame>-<Side>Frame" how far each side may run. A "0-New..." arriving when the
// game already has two players starts a new game with an empty log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
var log = new List<string>();
int players = 0;

var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
listener.Start();
Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/eq_player.php");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    HttpListenerRequest request = context.Request;
    if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/eq_player.php")
    {
        context.Response.StatusCode = 404;
        context.Response.Close();
        continue;
    }

    string body;
    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
    {
        body = reader.ReadToEnd();
    }
    var form = HttpUtility.ParseQueryString(body);
    int.TryParse(form["ff"], out int ff);

    foreach (string command in (form["msg"] ?? string.Empty).Split('.', StringSplitOptions.RemoveEmptyEntries))
    {
        if (command.StartsWith("0-New"))
        {
            if (players == 2)
            {
                log.Clear();
                players = 0;
            }
            players++;
            Console.WriteLine("Player joined: " + command.Substring(2) + " (" + players + " of 2)");
        }
        log.Add(command);
    }

    ff = Math.Clamp(ff, 0, log.Count);
    string reply = string.Join(".", log.GetRange(ff, log.Count - ff)) + "|" + log.Count;
    context.Response.ContentType = "text/plain";
    context.Response.Close(Encoding.UTF8.GetBytes(reply), false);
}
