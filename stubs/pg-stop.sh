#!/bin/bash
# Part of a stand-in for SQL Server used for tests and the example: stops the cluster pg-start.sh started.
# Usage: pg-stop.sh ENVFILE
ENVFILE=${1:?usage: pg-stop.sh ENVFILE}
[ -f "$ENVFILE" ] || exit 0
. "$ENVFILE"
case "$PGDATA_DIR" in /tmp/pgstandin.*) ;; *) echo "pg-stop: no stand-in cluster in $ENVFILE" >&2; exit 1;; esac
runuser -u postgres -- /usr/lib/postgresql/15/bin/pg_ctl -D "$PGDATA_DIR/data" -m fast -w stop >/dev/null || true
rm -rf "$PGDATA_DIR" "$ENVFILE"
