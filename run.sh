#!/usr/bin/env bash
# Starts what the site needs on 127.0.0.1 and runs until stopped (Ctrl+C):
# the SQL Server stand-in, fastcgi-mono-server4 serving the site, and nginx in front.
# Settings (environment): SITE_PORT (8080), FASTCGI_PORT (9000), SQL_PORT (1433),
# SITE_DIR (src), DB_FILE (var/Project_Monitor.db; a new file gets db/schema.sql and db/data.sql),
# RUN_DIR (var/run), SKIP_BUILD=1 to use what is built.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
SITE_PORT="${SITE_PORT:-8080}"; FASTCGI_PORT="${FASTCGI_PORT:-9000}"; SQL_PORT="${SQL_PORT:-1433}"
SITE_DIR="$(realpath "${SITE_DIR:-$ROOT/src}")"
DB_FILE="${DB_FILE:-$ROOT/var/Project_Monitor.db}"; RUN_DIR="${RUN_DIR:-$ROOT/var/run}"
mkdir -p "$RUN_DIR" "$(dirname "$DB_FILE")"
RUN_DIR="$(realpath "$RUN_DIR")"
mkdir -p "$SITE_DIR/App_Data"   # web.config's FolderPath: where the Excel import keeps the uploaded file

if [ "${SKIP_BUILD:-}" != 1 ]; then
    dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -c Release -v q -nologo
    dotnet build "$ROOT/src/Project_Monitor.csproj" -v q -nologo
fi

# The site's connection strings name the stand-in's port.
sed -i -E "s/(Data Source=127\.0\.0\.1,)[0-9]+/\1$SQL_PORT/g" "$SITE_DIR/web.config"

pids=()
stop() { trap - EXIT INT TERM; for p in "${pids[@]}"; do kill "$p" 2>/dev/null || true; done; wait 2>/dev/null || true; }
trap stop EXIT INT TERM

wait_port() { for _ in $(seq 1 300); do (echo >"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; return 1; }

dotnet "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll" --port "$SQL_PORT" --db "$DB_FILE" \
    --schema "$ROOT/db/schema.sql" --data "$ROOT/db/data.sql" & pids+=($!)
wait_port "$SQL_PORT"

MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SITE_DIR" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" \
    >"$RUN_DIR/fastcgi.log" 2>&1 & pids+=($!)
wait_port "$FASTCGI_PORT"

sed -e "s|@SITE_PORT@|$SITE_PORT|g" -e "s|@FASTCGI_PORT@|$FASTCGI_PORT|g" -e "s|@SITE_DIR@|$SITE_DIR|g" \
    -e "s|@RUN_DIR@|$RUN_DIR|g" "$ROOT/host/nginx.conf" >"$RUN_DIR/nginx.conf"
nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR" & pids+=($!)
wait_port "$SITE_PORT"
echo "site at http://127.0.0.1:$SITE_PORT/index.aspx"
wait -n "${pids[@]}"
