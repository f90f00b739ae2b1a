// Update-server stand-in: plays the maker's software and firmware update server on 127.0.0.1, for the
// program's WebUpdateService and its firmware upgrade notifications (point the program's UpdateServerUri
// setting at the address it prints). It answers from the files in the folder it is given:
//   versions.txt       the software and firmware version list, one "KEY;release;date" record a line
//                      (get_sw_fw_ver.php serves the records joined by ';')
//   fw_update_log.txt  the firmware update log (get_fw_update_log.php): two header lines, then one record
//                      a line; a posted notification (fw_upgrade_notification.php) with the right access
//                      code is appended as "time;DeviceType;ConverterID;Old_FW;New_FW;CRC32;PowerMode"
//   any other file     served by its name (the release zips)
//   dotnet UpdateServerStandIn.dll <folder> [--port 8765 (0: a free one)] [--access-code CODE]
using System.Net;
using System.Net.Sockets;
using System.Text;

string dir = args[0];
Dictionary<string, string> opt = new();
for (int i = 1; i + 1 < args.Length; i += 2) opt[args[i]] = args[i + 1];
int port = int.Parse(opt.GetValueOrDefault("--port", "8765"));
if (port == 0)
{
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    port = ((IPEndPoint)probe.LocalEndpoint).Port;
    probe.Stop();
}
string accessCode = opt.GetValueOrDefault("--access-code", "<FW_UPGRADE_ACCESS_CODE>");
string logFile = Path.Combine(dir, "fw_update_log.txt");
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"ready http://127.0.0.1:{port}/");

while (true)
{
    HttpListenerContext c = listener.GetContext();
    try { Answer(c.Request, c.Response); }
    catch (Exception ex) { Console.Error.WriteLine(ex.Message); c.Response.StatusCode = 500; }
    c.Response.Close();
}

void Answer(HttpListenerRequest q, HttpListenerResponse r)
{
    string name = Path.GetFileName(q.Url.AbsolutePath);
    if (name == "get_sw_fw_ver.php")
        Send(r, Encoding.UTF8.GetBytes(string.Join(";", Lines(Path.Combine(dir, "versions.txt")))));
    else if (name == "get_fw_update_log.php")
        Send(r, Encoding.UTF8.GetBytes(string.Join("\n", Lines(logFile))));
    else if (name == "fw_upgrade_notification.php" && q.HttpMethod == "POST")
    {
        Dictionary<string, string> form = new StreamReader(q.InputStream).ReadToEnd().Split('&')
            .Select(p => p.Split('=')).ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p.ElementAtOrDefault(1) ?? ""));
        if (form.GetValueOrDefault("FW_upgrade_access_code") != accessCode) { r.StatusCode = 403; return; }
        string record = form.GetValueOrDefault("FW_upgrade_notification", "");
        if (record.Split(';').Length != 6) { r.StatusCode = 400; return; }
        if (!File.Exists(logFile)) File.WriteAllText(logFile, "Firmware update log\ntime;DeviceType;ConverterID;Old_FW;New_FW;CRC32;PowerMode\n");
        File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ";" + record + "\n");
    }
    else if (File.Exists(Path.Combine(dir, name)))
        Send(r, File.ReadAllBytes(Path.Combine(dir, name)));
    else
        r.StatusCode = 404;
}

static IEnumerable<string> Lines(string file) => File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Trim() != "") : [];

static void Send(HttpListenerResponse r, byte[] body)
{
    r.ContentLength64 = body.Length;
    r.OutputStream.Write(body);
}
