#!/usr/bin/env bash
# Builds everything, then runs the tests under Mono; the last line is "N passed, N failed".
set -eu
cd "$(dirname "$0")"
dotnet build TA.slnx -c Release -nologo -v quiet
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Release/net48/TA.TAES.Common.Tests.dll | tee /tmp/ta-tests.log
rc=${PIPESTATUS[0]}
set -e
line=$(grep -E "^=== TEST EXECUTION SUMMARY ===" -A3 /tmp/ta-tests.log | grep -oE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" | tail -1)
total=$(echo "$line" | sed -E 's/Total: ([0-9]+).*/\1/'); errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/'); failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+)/\1/')
echo "$((total - failed - errors)) passed, $((failed + errors)) failed"
exit $rc
