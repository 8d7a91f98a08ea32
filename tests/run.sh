#!/usr/bin/env bash
# Builds the library and runs the tests against the stand-ins, which it starts first and stops at
# the end: PostgreSQL for SQL Server, Debian's aiosmtpd for the SMTP server, stubs/ServiceStandIn
# for the insurer's web services, FCM push and the picture host.
set -euo pipefail
cd "$(dirname "$0")/.."
work=$(mktemp -d)
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true; stubs/pg-stop.sh "$work/pg.env" >/dev/null 2>&1 || true; rm -rf "$work"' EXIT
free_port() { /usr/bin/python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])'; }
wait_port() { for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return; sleep 0.1; done; return 1; }

stubs/pg-start.sh "$work/pg.env" belte=src/Database/Schema.sql surveyor=src/Database/SurveyorSchema.sql
set -a; . "$work/pg.env"; set +a

export SMTP_PORT=$(free_port) MAILDIR="$work/maildir"
/usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" -c aiosmtpd.handlers.Mailbox "$MAILDIR" & pids+=($!)
wait_port "$SMTP_PORT"

dotnet build tests/BelteDor.Business.Tests
dotnet build stubs/ServiceStandIn
export STUB_PORT=$(free_port) PUSH_DIR="$work/pushes" PICTURE_DIR="$work/pictures"
mono stubs/ServiceStandIn/bin/Debug/net48/ServiceStandIn.exe "$STUB_PORT" "$PUSH_DIR" "$PICTURE_DIR" & pids+=($!)
wait_port "$STUB_PORT"

perl -pe 's/%(\w+)%/$ENV{$1}/g' tests/BelteDor.Business.Tests/App.config >tests/BelteDor.Business.Tests/bin/Debug/net48/BelteDor.Business.Tests.dll.config
dotnet test --no-build tests/BelteDor.Business.Tests
