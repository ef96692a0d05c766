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
# Without gdb's backtrace and the telemetry dump a native crash ends the process at once, so its part runs again below.
export MONO_DEBUG=no-gdb-backtrace
results=$(mktemp -d)
# Each part's tests run in a process of their own, with a HOME of their own, as the program, the add-in and the tools do.
rc=0
parts=${PARTS:-$(sed -n 's/.*<Parts Condition=.*>\(.*\)<\/Parts>.*/\1/p' tests/Ralvotro.Tests/Ralvotro.Tests.csproj)}
for ns in $(for part in ${parts//,/ }; do grep -h '^namespace Ralvotro\.Tests\.' tests/Ralvotro.Tests/$part/*.cs; done | awk '{print $2}' | sort -u); do
  # A part whose process dies before its results are written (a native crash or a lost X connection in Mono's
  # libgdiplus/X11 layer, seen now and then) runs once more.
  for try in 1 2; do
    rm -f "$results/$ns.xml"
    # A process that hangs after its tests (Mono's test-domain unload waiting on the runner's Exit, seen now and then)
    # is ended by the time limit, well above the longest part's two minutes, and its part runs once more too.
    HOME=$(mktemp -d) xvfb-run -a timeout -k 10 600 mono "$runner" "$root/bin/Tests/Ralvotro.Tests.dll" -namespace "$ns" -parallel none -noshadow -xml "$results/$ns.xml"
    code=$?
    [ $code -lt 128 ] && grep -q '<assembly ' "$results/$ns.xml" 2>/dev/null && break
  done
  [ $code -eq 0 ] || { rc=1; failed_parts="${failed_parts:-} $ns($code)"; }
done
[ -z "${failed_parts:-}" ] || echo "Test processes that ended with an error code:$failed_parts"
python3 - "$results" <<'PY'
import glob, sys, xml.etree.ElementTree as ET
counts = [0, 0, 0]
for f in glob.glob(sys.argv[1] + "/*.xml"):
    a = ET.parse(f).getroot().find("assembly")
    for i, k in enumerate(("passed", "failed", "skipped")):
        counts[i] += int(a.get(k) or 0)
print("%d passed, %d failed, %d skipped" % tuple(counts))
PY
exit $rc
