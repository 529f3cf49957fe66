#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono; the last line is "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
dotnet build FENLAVIK.sln -nologo -v q || exit 1
# The auto-detect test opens the ECU stand-in's pty as a serial port, which Mono needs the shim for.
shim=tests/FENLAVIK.Tests/bin/libptyshim.so
gcc -shared -fPIC -o "$shim" stubs/EcuSim/ptyshim.c -ldl || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=$(mktemp)
MONO_IOMAP=all xvfb-run -a env LD_PRELOAD="$PWD/$shim" mono "$runner" tests/FENLAVIK.Tests/bin/Debug/net48/FENLAVIK.Tests.dll -noshadow -parallel none "$@" 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
awk '/=== TEST EXECUTION SUMMARY ===/{s=1} s && /Total:/{for(i=1;i<=NF;i++){if($i=="Total:")t=$(i+1);if($i=="Failed:")f=$(i+1);if($i=="Errors:")e=$(i+1)}} END{gsub(",","",t);gsub(",","",f);gsub(",","",e); if(t=="") {print "0 passed, 1 failed"; exit} printf "%d passed, %d failed\n", t-f-e, f+e}' "$out"
rm -f "$out"
exit $rc
