// Shared test helper: a temporary working folder with its own certificate store, in which EnviaWS.exe is
// started through stubs/run.sh (the launcher that stands in for the ERP), as the calling program does.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

// One action at a time, as the ERP runs them: parallel runs raced for X displays
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Run : IDisposable
{
 public static readonly string Top = FindTop(AppDomain.CurrentDomain.BaseDirectory);
 public static readonly Encoding Ansi = Encoding.GetEncoding(28591);
 static readonly object Lock = new object();
 static string certs;

 public readonly string Dir = Path.Combine(Path.GetTempPath(), "ews" + Guid.NewGuid().ToString("N"));
 public string Proxy = "";  // http_proxy for the run
 public string Keys = "";   // keys that xdotool gives the run's certificate dialog, on an Xvfb display shared with it
 readonly System.Collections.Generic.List<Process> servers = new System.Collections.Generic.List<Process>();

 public Run(bool cert = true)
 {
  // Without a certificate an empty MY store is made, so the run finds no certificate to pick.
  Directory.CreateDirectory(Path.Combine(Dir, cert ? "cfg" : "cfg/.mono/certs/MY"));
  if (cert) Sh("cp -r " + Certs() + "/.mono " + Dir + "/cfg/");
 }

 static string FindTop(string d)
 {
  while (!File.Exists(Path.Combine(d, "stubs/run.sh"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
  return d;
 }

 static string Certs()
 {
  lock (Lock)
  {
   // Certificates are generated once per test process and then copied into each run's folder.
   if (certs == null) { certs = Path.Combine(Path.GetTempPath(), "ewscert" + Guid.NewGuid().ToString("N")); Sh(Top + "/stubs/cert.sh " + certs); }
   return certs;
  }
 }

 public static void Sh(string cmd) => Process.Start(new ProcessStartInfo("bash", "-c \"" + cmd + "\"") { UseShellExecute = false }).WaitForExit();

 // Runs one action: items as the ERP writes them ("1.04880", "Hashabc", ...); returns the exit code
 public int Go(params string[] items)
 {
  string run = Top + "/stubs/run.sh", args = " '" + string.Join("' '", items) + "'";
  // xvfb-run -a takes a free display. The background subshell waits for the dialog window and then
  // types Keys. exec replaces bash with run.sh, passing $0 and the items.
  var si = Keys == "" ? new ProcessStartInfo("bash", run + args) : new ProcessStartInfo("xvfb-run", "-a bash -c '(w=$(xdotool search --sync --name " +
   "Certificado.Digital | head -1); xdotool windowfocus --sync $w key " + Keys + ") & exec \"$0\" \"$@\"' " + run + args);
  si.UseShellExecute = false;
  si.WorkingDirectory = Dir;
  // Points the run at the .mono store under its own cfg folder.
  si.EnvironmentVariables["XDG_CONFIG_HOME"] = Dir + "/cfg";
  if (Proxy != "") si.EnvironmentVariables["http_proxy"] = Proxy;
  var p = Process.Start(si);
  p.WaitForExit();
  return p.ExitCode;
 }

 public static int FreePort()
 {
  var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
  // Port 0 lets the system choose. The listener is stopped so the server can bind that port.
  l.Start(); int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
  return port;
 }

 // Starts a server (a shell command run with exec), stopped with this Run, and waits until it takes connections on the port
 public void Serve(string cmd, int port)
 {
  // exec makes the started process the server itself, so Kill in Dispose stops it rather than just
  // bash.
  var p = Process.Start(new ProcessStartInfo("bash", "-c \"exec " + cmd + "\"") { UseShellExecute = false });
  servers.Add(p);
  // Tries 200 times at 100 ms, about 20 seconds, before giving up.
  for (int i = 0; i < 200; i++)
  {
   try { new System.Net.Sockets.TcpClient("127.0.0.1", port).Close(); return; }
   catch { System.Threading.Thread.Sleep(100); }
  }
  throw new Exception("server did not start: " + cmd);
 }

 // Starts the web-service stand-in on a free port, with stubs/D13.DEN pointed at it in the working folder
 public int Ws()
 {
  int port = FreePort();
  File.WriteAllText(P("D13.DEN"), File.ReadAllText(Top + "/stubs/D13.DEN").Replace(":8090/", ":" + port + "/"));
  Serve("mono " + Top + "/stubs/WebServices/bin/Debug/net48/WebServices.exe " + port + " " + P("area"), port);
  return port;
 }

 // Starts Debian's aiosmtpd into the Maildir "mail"; returns the e-mail items (of action 130) that point at it
 public string[] Smtp()
 {
  int port = FreePort();
  Serve("/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + P("mail"), port);
  return new[] { "Fromerp@empresa.example", "NameEmpresa Teste", "Passsenha", "Smtp127.0.0.1", "Port" + port, "Ssl0" };
 }

 public string P(string name) => Path.Combine(Dir, name);
 public string Read(string name) => File.Exists(P(name)) ? File.ReadAllText(P(name), Ansi) : "";
 /// <summary>
 /// E(3) reads "E03" + machine name + ".tmp", or "" if it is absent.
 /// </summary>
 public string E(int n) => Read("E0" + n + Environment.MachineName + ".tmp");
 public void Write(string name, string text) { Directory.CreateDirectory(Path.GetDirectoryName(P(name))); File.WriteAllText(P(name), text, Ansi); }

 /// <summary>
 /// Servers are killed before the folder is deleted, and a failed delete is ignored.
 /// </summary>
 public void Dispose() { servers.ForEach(p => p.Kill()); try { Directory.Delete(Dir, true); } catch { } }
}
