// Stand-in for the calling program (the ERP) that starts EnviaWS.exe on Windows with a raw command line:
// no program name, "1.04NNN" and items "TagValue", each ended by the byte 0x01. Mono can't pass such a line,
// so this launcher hands it to Mono with mono_runtime_set_main_args and runs EnviaWS.exe in its own process.
// Use: mono Host.exe EnviaWS.exe ITEM... ; the exit code is the value that EnviaWS's Main returns.
using System;
using System.Runtime.InteropServices;

class Host
{
 [DllImport("__Internal")]
 static extern int mono_runtime_set_main_args(int argc, string[] argv);

 static int Main(string[] args)
 {
  string line = string.Join("\x1", args, 1, args.Length - 1) + "\x1";
  string[] argv = line.Split(' ');

  mono_runtime_set_main_args(argv.Length, argv);

  return AppDomain.CurrentDomain.ExecuteAssembly(args[0]);
 }
}
