# Sourced by start.sh and test.sh: starts and stops the stand-ins. The router runs as its own host,
# 10.77.0.2 in the network namespace pririren-router, reached over a veth pair, so that this
# computer's side has a MAC address; the web service and the update server run on 127.0.0.1.
# Needs root.

stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)

# standins_up DIR: the stand-ins work from the data files in DIR; router.json is copied there from
# stubs/ only when it is missing, so the router keeps its state from one start to the next.
standins_up() {
    mkdir -p "$1"
    local dir=$(cd "$1" && pwd)
    [ -f "$dir/router.json" ] || cp "$stubs/router.json" "$dir/"
    cp "$stubs/accounts.json" "$stubs/updates.json" "$dir/"
    ip netns del pririren-router 2>/dev/null || true
    ip netns add pririren-router
    ip link add pririren0 address 02:70:72:69:72:01 type veth peer name pririren1
    ip link set pririren1 netns pririren-router
    ip addr add 10.77.0.1/24 dev pririren0
    ip link set pririren0 up
    ip netns exec pririren-router ip addr add 10.77.0.2/24 dev pririren1
    ip netns exec pririren-router ip link set pririren1 up
    ip netns exec pririren-router ip link set lo up
    standin_pids=""
    if [ "${PRIRIREN_ROUTER:-on}" != off ]; then
        ip netns exec pririren-router python3 "$stubs/standins.py" router 10.77.0.2 80 "$dir/router.json" 2>>"$dir/standins.log" &
        standin_pids="$!"
    fi
    python3 "$stubs/standins.py" web 127.0.0.1 18080 "$dir/accounts.json" 2>>"$dir/standins.log" &
    standin_pids="$standin_pids $!"
    python3 "$stubs/standins.py" update 127.0.0.1 18081 "$dir/updates.json" 2>>"$dir/standins.log" &
    standin_pids="$standin_pids $!"
    export PATH="$stubs/bin:$PATH" PRIRIREN_BROWSER_LOG="$dir/browser.log"
    sleep 1
}

standins_down() {
    kill $standin_pids 2>/dev/null || true
    wait $standin_pids 2>/dev/null || true
    ip netns del pririren-router 2>/dev/null || true
}
