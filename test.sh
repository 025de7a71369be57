#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Xvfb against the stand-ins, which
# work from fresh copies of their data files in a temporary folder (PRIRIREN_STANDINS). Needs root.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/PririRen.Tests.csproj -nologo -v q -clp:ErrorsOnly
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export PRIRIREN_STANDINS=$(mktemp -d) XDG_CONFIG_HOME=$(mktemp -d)
source stubs/standins.sh
trap standins_down EXIT
standins_up "$PRIRIREN_STANDINS"
timeout 600 xvfb-run -a mono "$runner" tests/bin/Debug/net48/PririRen.Tests.dll "$@"
