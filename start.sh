#!/usr/bin/env bash
# Starts the User Utility with the given switches: builds it if needed, and gives it a display
# (Xvfb :99 with a tray) when none is set.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PririRen.csproj -nologo -v q
out=bin/Debug/net48
# Mono names another process after its runtime binary; a copy of the runtime named PririRen lets
# the program's single-instance check see a running PririRen.
[ -x $out/PririRen ] || cp "$(readlink -f "$(command -v mono)")" $out/PririRen

if [ -z "${DISPLAY:-}" ]; then
    export DISPLAY=:99
    if [ ! -e /tmp/.X99-lock ]; then
        Xvfb :99 -screen 0 1024x768x24 >/dev/null 2>&1 &
        xvfb=$!
        sleep 1
        trayer --edge bottom --align right >/dev/null 2>&1 &
        tray=$!
        trap 'kill $tray $xvfb' EXIT
    fi
fi
cd $out
./PririRen PririRen.exe "$@"
