#!/usr/bin/env bash
# Builds if needed, starts the account/progress/score server stand-in on 127.0.0.1 and runs the game host (commands on stdin).
set -eu
cd "$(dirname "$0")"
HOST_DLL=example/bin/Debug/net10.0/Example.dll
SERVER_DLL=stubs/Server/bin/Debug/net10.0/Server.dll

stale() { [ ! -f "$1" ] || [ -n "$(find "${@:2}" -type f ! -path '*/bin/*' ! -path '*/obj/*' -newer "$1" -print -quit)" ]; }
build() {
    echo "building $1 ..." >&2
    dotnet build "$1" -v q -nologo >&2 || { echo "build of $1 failed" >&2; exit 1; }
    touch "$2"
}
if stale "$SERVER_DLL" stubs/Server; then build stubs/Server/Server.csproj "$SERVER_DLL"; fi
if stale "$HOST_DLL" src stubs example; then build example/Example.csproj "$HOST_DLL"; fi

RUN=$(mktemp -d)
SERVER_PID=
cleanup() {
    if [ -n "$SERVER_PID" ]; then kill "$SERVER_PID" 2>/dev/null || true; wait "$SERVER_PID" 2>/dev/null || true; fi
    rm -rf "$RUN"
}
trap cleanup EXIT
trap 'exit 130' INT
trap 'exit 143' TERM

# The server reads this fifo as stdin; only this script holds it open for writing, so the server
# also stops if the script is killed outright.
mkfifo "$RUN/in"
exec 3<>"$RUN/in"
export GAME_DATA_DIR="${GAME_DATA_DIR:-$HOME/.towerdefence}"
mkdir -p "$GAME_DATA_DIR"
# Port 0: the server takes a free port and prints its URL once it listens; its records live beside the saved game.
dotnet "$SERVER_DLL" --port 0 --data "$GAME_DATA_DIR/server.json" <"$RUN/in" >"$RUN/server.log" 2>&1 3>&- &
SERVER_PID=$!
URL=
for i in $(seq 100); do
    URL=$(sed -n 's/^listening on //p' "$RUN/server.log")
    if [ -n "$URL" ] || ! kill -0 "$SERVER_PID" 2>/dev/null; then break; fi
    sleep 0.1
done
if [ -z "$URL" ]; then
    echo "the server stand-in did not start:" >&2
    cat "$RUN/server.log" >&2
    exit 1
fi

export BRAROLIN_URL="$URL"
export EG_SERVER_URL="${URL%api/1/}KRC/index.php"
echo "server stand-in: $BRAROLIN_URL   saved data: $GAME_DATA_DIR" >&2
dotnet "$HOST_DLL" "$@" 3>&-
