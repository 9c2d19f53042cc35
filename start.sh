#!/usr/bin/env bash
# Builds and starts the program under Mono; with no X display it runs under xvfb-run.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/IXMENEX.csproj -c Release -nologo -v q -clp:ErrorsOnly
export MONO_HELP_VIEWER="${MONO_HELP_VIEWER:-xchm}"
if [ -n "${DISPLAY:-}" ]; then
  exec mono src/bin/Release/net48/IXMENEX.exe "$@"
else
  exec xvfb-run -a mono src/bin/Release/net48/IXMENEX.exe "$@"
fi
