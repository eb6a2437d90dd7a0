#!/bin/sh
# Starts PostgreSQL (in a temporary folder) and parse-server, both on 127.0.0.1, in the background.
# `start.sh stop` ends both and removes the folder.
# Settings: PARSE_PORT (1337), PARSE_PG_PORT (5433), PARSE_APP_ID (poker).
set -e
cd "$(dirname "$0")"
PORT=${PARSE_PORT:-1337}
PG_PORT=${PARSE_PG_PORT:-5433}
APP_ID=${PARSE_APP_ID:-poker}
STATE=${TMPDIR:-/tmp}/poker-parse-server-$PORT.state

as_postgres()
{
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

stop()
{
    [ -f "$STATE" ] || return 0
    . "$STATE"
    kill "$NODE_PID" 2>/dev/null || true
    as_postgres "$PG_BIN/pg_ctl" -D "$RUN/data" -m fast stop >/dev/null 2>&1 || true
    rm -rf "$RUN" "$STATE"
}

stop
[ "$1" = stop ] && exit 0

PG_BIN=$(dirname "$(command -v initdb 2>/dev/null || ls -d /usr/lib/postgresql/*/bin/initdb 2>/dev/null | sort -V | tail -n 1)")
if [ ! -x "$PG_BIN/initdb" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
    PG_BIN=$(dirname "$(ls -d /usr/lib/postgresql/*/bin/initdb | sort -V | tail -n 1)")
fi
[ "$(id -u)" = 0 ] && ! id postgres >/dev/null 2>&1 && useradd -r -M -s /bin/sh postgres
[ -d node_modules ] || npm ci --no-audit --no-fund >/dev/null

RUN=$(mktemp -d)
[ "$(id -u)" = 0 ] && chown postgres "$RUN"
as_postgres "$PG_BIN/initdb" -D "$RUN/data" -U postgres -A trust >"$RUN/initdb.log"
printf 'local all all trust\nhost all all 127.0.0.1/32 trust\n' >"$RUN/data/pg_hba.conf"
as_postgres "$PG_BIN/pg_ctl" -D "$RUN/data" -l "$RUN/postgres.log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $PG_PORT -k $RUN" start >/dev/null

MASTER_KEY=$(head -c 16 /dev/urandom | od -An -tx1 | tr -d ' \n')
nohup node node_modules/parse-server/bin/parse-server --appId "$APP_ID" --masterKey "$MASTER_KEY" \
    --databaseURI "postgres://postgres@127.0.0.1:$PG_PORT/postgres" --host 127.0.0.1 --port "$PORT" \
    --mountPath /parse --allowClientClassCreation true </dev/null >"$RUN/parse-server.log" 2>&1 &
printf 'RUN=%s\nNODE_PID=%s\nPG_BIN=%s\n' "$RUN" "$!" "$PG_BIN" >"$STATE"

for i in $(seq 90); do
    if node -e "fetch('http://127.0.0.1:$PORT/parse/health').then(r => process.exit(r.ok ? 0 : 1), () => process.exit(1))"; then
        echo "parse-server: http://127.0.0.1:$PORT/parse (app id $APP_ID), logs in $RUN"
        exit 0
    fi
    sleep 1
done
tail -n 30 "$RUN/parse-server.log" >&2
stop
echo "parse-server did not start" >&2
exit 1
