#!/usr/bin/env bash
# Builds the library and runs the tests against the stand-ins (PostgreSQL for SQL Server), which
# it starts first and stops at the end.
set -euo pipefail
cd "$(dirname "$0")/.."
work=$(mktemp -d)
trap 'stubs/pg-stop.sh "$work/pg.env" >/dev/null 2>&1 || true; rm -rf "$work"' EXIT
stubs/pg-start.sh "$work/pg.env" belte=src/Database/Schema.sql surveyor=src/Database/SurveyorSchema.sql
set -a; . "$work/pg.env"; set +a

dotnet build tests/BelteDor.Business.Tests
perl -pe 's/%(\w+)%/$ENV{$1}/g' tests/BelteDor.Business.Tests/App.config >tests/BelteDor.Business.Tests/bin/Debug/net48/BelteDor.Business.Tests.dll.config
dotnet test --no-build tests/BelteDor.Business.Tests
