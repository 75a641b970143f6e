#!/usr/bin/env bash
# Starts EnviaWS.exe from the current (working) folder as the ERP does, through stubs/Host:
#   stubs/run.sh 1.04880 Hashabc Sha256 Base64
here=$(cd "$(dirname "$0")" && pwd)
export MONO_IOMAP=all LANG=pt_BR.ISO-8859-1
# On the caller's display when DISPLAY is set (there a user sees the dialogs), else under xvfb-run on one of its own;
# -n: each run starts its search for a free display at its own number, so parallel runs do not take the same one
x="xvfb-run -a -n $(($$ % 5000 + 100))"; [ -n "$DISPLAY" ] && x=
exec $x mono "$here/Host/bin/Debug/net48/Host.exe" "$here/../EnviaWS/bin/Debug/net48/EnviaWS.exe" "$@"
