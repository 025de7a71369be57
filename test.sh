#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/PririRen.Tests.csproj -nologo -v q -clp:ErrorsOnly
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
XDG_CONFIG_HOME=$(mktemp -d) xvfb-run -a mono "$runner" tests/bin/Debug/net48/PririRen.Tests.dll
