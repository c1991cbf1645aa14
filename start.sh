#!/usr/bin/env bash
# Starts the stand-in server on 127.0.0.1, runs the player against it (UNITY_SERVER), and stops
# the server when the player ends. PORT picks the server's port (default 5080). A scene name given
# as the argument starts there instead of LaunchScene (HostScene, FacebookScene, BraintreeScene).
set -e
cd "$(dirname "$0")"
port="${PORT:-5080}"
dotnet build player -nologo -v q
dotnet build stubs/server -nologo -v q
dotnet stubs/server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
UNITY_SERVER="http://127.0.0.1:$port" dotnet player/bin/Debug/net10.0/Player.dll "$@"
