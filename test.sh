#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono (xvfb-run, MONO_IOMAP=all, HOME in a temporary folder).
# PARTS=Name1,Name2 ./test.sh builds and runs only those parts' tests (names: see tests/Ralvotro.Tests/Ralvotro.Tests.csproj).
set -uo pipefail
cd "$(dirname "$0")"
root=$(pwd)
if [ -z "${PARTS:-}" ]; then
  dotnet build Ralvotro.sln -c Release -nologo -v q || exit 1
else
  dotnet build tests/Ralvotro.Tests/Ralvotro.Tests.csproj -c Release -nologo -v q "-p:Parts=\"$PARTS\"" || exit 1
fi
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
HOME=$(mktemp -d)
export HOME
result="$HOME/results.xml"
xvfb-run -a mono "$runner" "$root/bin/Tests/Ralvotro.Tests.dll" -parallel none -noshadow -xml "$result"
rc=$?
python3 - "$result" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find("assembly")
    print("%s passed, %s failed, %s skipped" % (a.get("passed"), a.get("failed"), a.get("skipped")))
except Exception as e:
    print("no test results:", e)
PY
exit $rc
