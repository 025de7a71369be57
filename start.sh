#!/usr/bin/env bash
# Starts the User Utility with the given switches, talking to the stand-ins: builds it if needed,
# starts the stand-ins (stubs/standins.sh) and, when no DISPLAY is set, Xvfb :77 with a tray; stops
# what it started when the program exits. Needs root for the router's network namespace.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PririRen.csproj -nologo -v q -clp:ErrorsOnly
out=bin/Debug/net48
cp stubs/PririRen.exe.config $out/
# Mono names another process after its runtime binary; a copy of the runtime named PririRen lets
# the program's single-instance check see a running PririRen.
[ -x $out/PririRen ] || cp "$(readlink -f "$(command -v mono)")" $out/PririRen

started=""
stop() {
    if [ -n "$started" ]; then
        kill $started
        wait $started 2>/dev/null || true
    fi
    standins_down
}
trap stop EXIT

if ! pgrep -f "PririRen PririRen.exe" >/dev/null; then
    source stubs/standins.sh
    standins_up stubs/.state
else
    standins_down() { :; }
fi
if [ -z "${DISPLAY:-}" ]; then
    export DISPLAY=:77
    if ! kill -0 "$(cat /tmp/.X77-lock 2>/dev/null)" 2>/dev/null; then
        Xvfb :77 -screen 0 1024x768x24 >/dev/null 2>&1 &
        started="$!"
        sleep 1
        trayer --edge bottom --align right >/dev/null 2>&1 &
        started="$started $!"
    fi
fi
(cd $out && ./PririRen PririRen.exe "$@")
