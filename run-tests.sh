#!/usr/bin/env bash
# Builds the program, its stand-ins and the tests, then runs the tests under Mono on an X display.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/IXMENEX.Tests/IXMENEX.Tests.csproj -c Release -nologo -v q -clp:ErrorsOnly
export XDG_CONFIG_HOME="$(mktemp -d)"
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
if [ -n "${DISPLAY:-}" ]; then
  mono "$runner" tests/IXMENEX.Tests/bin/Release/net48/IXMENEX.Tests.dll -noshadow -parallel none
else
  xvfb-run -a mono "$runner" tests/IXMENEX.Tests/bin/Release/net48/IXMENEX.Tests.dll -noshadow -parallel none
fi
