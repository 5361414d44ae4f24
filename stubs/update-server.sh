#!/usr/bin/env bash
# Stand-in for the update server: builds the main program's stand-in at VERSION, packs it with the
# archive password that the updater hands to 7-Zip, writes the manifest where the updater asks for
# it and serves that folder on 127.0.0.1:PORT with Python's http.server.
# usage: stubs/update-server.sh PORT VERSION
set -euo pipefail
port=$1
version=$2
here=$(cd "$(dirname "$0")" && pwd)
site=$(mktemp -d)
dotnet build "$here/MainProgram" -p:FileVersion="$version" -o "$site/build" >/dev/null
(cd "$site/build" && 7z a -pYOUR_ARCHIVE_PASSWORD "$site/package.7z" GearMaster.exe >/dev/null)
mkdir "$site/GE9d81a31a3a0d1fb0ea0abc816de00e46"
echo "{\"version\": \"$version\", \"package\": \"http://127.0.0.1:$port/package.7z\"}" \
    > "$site/GE9d81a31a3a0d1fb0ea0abc816de00e46/uku48GA4XQ.tc7zOq0"
cd "$site"
python3 -m http.server --bind 127.0.0.1 "$port" &
server=$!
trap 'rm -rf "$site"; kill $server 2>/dev/null' EXIT
wait $server
