#!/usr/bin/env bash
# Starts the desktop program (bin/Release/Ralvotro.exe, built by `dotnet build Ralvotro.sln -c Release`) under Mono.
# MONO_IOMAP=all maps the program's "\" paths; the data folder is <Documents>/RalvotroData ($HOME/RalvotroData under Mono; created at start).
# Without a display the program runs under Xvfb. Arguments are passed on (e.g. /INITIALSEARCH budget).
set -uo pipefail
cd "$(dirname "$0")/bin/Release"   # tracedata.log lands beside the program
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a mono Ralvotro.exe "$@"
fi
exec mono Ralvotro.exe "$@"
