#!/bin/sh
# Builds the program if needed and starts it with Mono from run/, where the stand-in browser stands
# at the path LaunchStandaloneWindow tries first for Edge (Program Files is empty under Mono).
set -e
cd "$(dirname "$0")/.."
dotnet build src -nologo -v q
exe=src/bin/Debug/net48/RetroChatPreAlpha.exe
mkdir -p run/Microsoft/Edge/Application
cp stubs/browser 'run/Microsoft\Edge\Application\msedge.exe'
cp stubs/browser run/Microsoft/Edge/Application/msedge.exe
cd run
if [ -n "$DISPLAY" ]; then exec mono "../$exe"; else exec xvfb-run -a mono "../$exe"; fi
