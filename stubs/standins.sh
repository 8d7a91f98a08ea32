# Sourced by tests/run.sh and example/run.sh: starts the stand-ins and stops them when the calling
# script exits. PostgreSQL stands in for SQL Server, Debian's aiosmtpd for the SMTP server and
# stubs/ServiceStandIn for the insurer's web services, FCM push and the picture host. Exports
# PGPORT, SMTP_PORT, MAILDIR, STUB_PORT, PUSH_DIR and PICTURE_DIR.
standins_work=$(mktemp -d)
standins_pids=()
trap 'kill "${standins_pids[@]}" 2>/dev/null || true; stubs/pg-stop.sh "$standins_work/pg.env" >/dev/null 2>&1 || true; rm -rf "$standins_work"' EXIT
free_port() { /usr/bin/python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])'; }
wait_port() { for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return; sleep 0.1; done; return 1; }

stubs/pg-start.sh "$standins_work/pg.env" belte=src/Database/Schema.sql surveyor=src/Database/SurveyorSchema.sql
set -a; . "$standins_work/pg.env"; set +a

export SMTP_PORT=$(free_port) MAILDIR="$standins_work/maildir"
/usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" -c aiosmtpd.handlers.Mailbox "$MAILDIR" & standins_pids+=($!)
wait_port "$SMTP_PORT"

dotnet build stubs/ServiceStandIn
export STUB_PORT=$(free_port) PUSH_DIR="$standins_work/pushes" PICTURE_DIR="$standins_work/pictures"
mono stubs/ServiceStandIn/bin/Debug/net48/ServiceStandIn.exe "$STUB_PORT" "$PUSH_DIR" "$PICTURE_DIR" & standins_pids+=($!)
wait_port "$STUB_PORT"

# Writes a host's configuration file from its App.config, filling %NAME% from the environment.
write_config() { perl -pe 's/%(\w+)%/$ENV{$1}/g' "$1" >"$2"; }
