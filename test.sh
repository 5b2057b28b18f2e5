#!/usr/bin/env bash
# Builds MultiSearch and its tests, then runs the tests under Mono in a virtual X display.
set -e
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/tests/MultiSearch.Tests.csproj" -c Release -v quiet -nologo
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
cd "$root/tests/bin/Release/net48"
MONO_IOMAP=all timeout 300 xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" MultiSearch.Tests.dll "$@"
