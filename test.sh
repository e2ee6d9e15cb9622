#!/usr/bin/env bash
# Builds and starts both sample applications (./start.sh) on 127.0.0.1, runs the tests against them, then stops the host.
# Usage: ./test.sh [port]    (default: $SYVEVIA_PORT, else 8080)
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
port=${1:-${SYVEVIA_PORT:-8080}}
export SYVEVIA_URL=http://127.0.0.1:$port
log=$(mktemp)

"$root/start.sh" "$port" > "$log" 2>&1 &
host=$!
trap 'kill $host 2>/dev/null; wait $host; rm -f "$log"' EXIT

for i in $(seq 120); do
    curl -sf -o /dev/null "$SYVEVIA_URL/DataServiceSample.aspx" && break
    kill -0 $host 2>/dev/null || { cat "$log"; exit 1; }
    sleep 1
done

dotnet test "$root/Tests/Syvevia.Tests.csproj"
