#!/bin/bash
# Part of a stand-in for SQL Server used for tests and the example: starts a throw-away PostgreSQL 15 cluster.
# Usage: pg-start.sh ENVFILE [DB[=SCHEMA.sql[,SCHEMA2.sql...]] ...]   (no DB given: $PG_DATABASES or "belte surveyor")
# Each DB gets SqlServerStandIn/setup.sql, then its schema files. ENVFILE gets PGHOST, PGPORT, PGUSER, PGDATA_DIR.
set -e
ENVFILE=$(realpath -m "${1:?usage: pg-start.sh ENVFILE [DB[=schema.sql,...]] ...}"); shift
[ $# -gt 0 ] || set -- ${PG_DATABASES:-belte surveyor}
BIN=/usr/lib/postgresql/15/bin; HERE=$(cd "$(dirname "$0")" && pwd)
DIR=$(mktemp -d /tmp/pgstandin.XXXXXX); chown postgres: "$DIR"
as_pg() { runuser -u postgres -- "$@"; }
as_pg "$BIN/initdb" -D "$DIR/data" -U postgres -A trust -E UTF8 --locale=C.UTF-8 \
  --locale-provider=icu --icu-locale=en-US >"$DIR/initdb.log"
for try in $(seq 20); do
  PORT=$((20000 + RANDOM % 40000))
  (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && continue
  as_pg "$BIN/pg_ctl" -D "$DIR/data" -l "$DIR/server.log" -w -t 60 \
    -o "-c listen_addresses=127.0.0.1 -p $PORT -k $DIR -c fsync=off" start >/dev/null && break
  PORT=
done
[ -n "$PORT" ] || { cat "$DIR/server.log" >&2; rm -rf "$DIR"; exit 1; }
printf 'PGHOST=127.0.0.1\nPGPORT=%s\nPGUSER=postgres\nPGDATA_DIR=%s\n' "$PORT" "$DIR" >"$ENVFILE"
trap '"$HERE/pg-stop.sh" "$ENVFILE"' EXIT   # a failed start leaves no cluster behind
psql() { "$BIN/psql" -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$PORT" -U postgres "$@"; }
for spec in "$@"; do
  db=${spec%%=*}
  psql -d postgres -c "CREATE DATABASE \"$db\"" >/dev/null
  psql -d "$db" -f "$HERE/SqlServerStandIn/setup.sql" >/dev/null
  if [ "$spec" != "$db" ]; then
    IFS=, read -ra files <<<"${spec#*=}"
    for f in "${files[@]}"; do psql -d "$db" -f "$f" >/dev/null; done
  fi
done
trap - EXIT
echo "PostgreSQL stand-in on 127.0.0.1:$PORT (data in $DIR)"
