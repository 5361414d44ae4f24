#!/usr/bin/env bash
# Starts the updater against the stand-ins in stubs/: the update server offering VERSION
# (1.0.1.0 by default) on 127.0.0.1:PORT (8765 by default), and the main program at 1.0.0.0.
# usage: stubs/start.sh [VERSION]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
version=${1:-1.0.1.0}
port=${PORT:-8765}
app=$(mktemp -d)
dotnet build "$here/../src/Updater.csproj" -o "$app" >/dev/null
dotnet build "$here/MainProgram" -p:FileVersion=1.0.0.0 -o "$app" >/dev/null
echo "{\"host\": \"http://127.0.0.1:$port/\"}" > "$app/global.db"
"$here/update-server.sh" "$port" "$version" &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
    kill -0 $server
    sleep 0.5
done
cd "$app"
export PATH="$here:$PATH"
if [ -n "${DISPLAY:-}" ]; then mono Updater.exe; else xvfb-run -a mono Updater.exe; fi
echo "The updater ran in $app"
