#!/usr/bin/env bash
# Builds everything, starts the SQL Server stand-in and the site on loopback (ports 11433, 19000, 18080)
# with a fresh database and a fresh copy of the site, runs the tests and stops what it started.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -c Release -v q -nologo
dotnet build "$ROOT/src/Project_Monitor.csproj" -v q -nologo
dotnet build "$ROOT/tests/Project_Monitor.Tests.csproj" -v q -nologo

WORK="$(mktemp -d)"; chmod 755 "$WORK"
cp -r "$ROOT/src" "$WORK/site"
export SKIP_BUILD=1 SITE_DIR="$WORK/site" DB_FILE="$WORK/test.db" RUN_DIR="$WORK/run" \
       SITE_PORT="${TEST_SITE_PORT:-18080}" FASTCGI_PORT="${TEST_FASTCGI_PORT:-19000}" SQL_PORT="${TEST_SQL_PORT:-11433}"
"$ROOT/run.sh" >"$WORK/run.log" 2>&1 &
RUN=$!
cleanup() { kill "$RUN" 2>/dev/null || true; wait "$RUN" 2>/dev/null || true; rm -rf "$WORK"; }
trap cleanup EXIT
for _ in $(seq 1 600); do
    grep -q "site at" "$WORK/run.log" && break
    kill -0 "$RUN" 2>/dev/null || { cat "$WORK/run.log"; exit 1; }
    sleep 0.5
done
export SITE_URL="http://127.0.0.1:$SITE_PORT/" SQL_PORT
set +e
dotnet test "$ROOT/tests/Project_Monitor.Tests.csproj" --no-build -nologo "$@" | tee "$WORK/test.log"
status=${PIPESTATUS[0]}
sed -n -E 's/.*Failed: +([0-9]+), Passed: +([0-9]+).*/\2 passed, \1 failed/p' "$WORK/test.log"
[ $status -eq 0 ] || { echo "--- run.log"; cat "$WORK/run.log"; echo "--- site errors"; cat "$WORK/site/App_Data/ErrorLog.txt" 2>/dev/null | tail -50; }
exit $status
