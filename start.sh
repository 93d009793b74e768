#!/usr/bin/env bash
# Builds the game, starts the game server stand-in on a loopback port, then the Player against it.
# The Player reads commands on stdin (see README); the server stops when the Player ends.
set -euo pipefail
cd "$(dirname "$0")"
PORT="${PORT:-8080}"
dotnet build ElriVex.sln -v quiet -nologo >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$PORT" </dev/null >&2 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
dotnet Player/bin/Debug/net10.0/Player.dll "http://127.0.0.1:$PORT" "${DATA_DIR:-.data}"
