#!/usr/bin/env bash
# Builds MultiSearch and starts it from its output folder, with the stand-in search engine
# of stubs/ on 127.0.0.1:8765 while it runs. Without a desktop it runs under xvfb-run.
set -e
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/src/MultiSearch.csproj" -c Release -v quiet -nologo
python3 "$root/stubs/search_engine.py" 8765 &
engine=$!
trap 'kill $engine' EXIT
cd "$root/src/bin/Release/net48"
export PATH="$root/stubs:$PATH" MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then mono MultiSearch.exe; else xvfb-run -a mono MultiSearch.exe; fi
