#!/usr/bin/env bash
# Builds MultiSearch and its tests, then runs the tests under Mono in a virtual X display.
set -eo pipefail
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/tests/MultiSearch.Tests.csproj" -c Release -v quiet -nologo
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
cd "$root/tests/bin/Release/net48"
MONO_IOMAP=all timeout 300 xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" MultiSearch.Tests.dll "$@" |
    awk '{ print } /Total: / { gsub(",", ""); print "tests: " $3 - $5 - $7 - $9 " passed, " $5 + $7 " failed, " $9 " skipped" }'
