#!/usr/bin/env bash
# Starts Inst here: builds it, fills stubs/site, serves it with http-server on 127.0.0.1 (the stand-in for the
# download hosts), points the three download addresses of Inst.exe.config at it and runs the installer under Mono.
# Usage: bash stubs/start.sh   (under X, or: xvfb-run -a bash stubs/start.sh)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${STUB_PORT:-8089}
dotnet build "$here/../src" -nologo -v q >/dev/null
[ -d "$here/node_modules/http-server" ] || (cd "$here" && npm install --no-audit --no-fund >/dev/null)
site=$(bash "$here/make-site.sh")
"$here/node_modules/.bin/http-server" "$site" -a 127.0.0.1 -p "$port" -s -c-1 &
server=$!
trap 'kill $server' EXIT
config="$here/../src/bin/Debug/net48/Inst.exe.config"
sed -i "s#value=\"https\?://[^\"]*/\([^\"/]*\)\"#value=\"http://127.0.0.1:$port/\1\"#" "$config"
MONO_IOMAP=all mono "$here/../src/bin/Debug/net48/Inst.exe"
