#!/usr/bin/env bash
# Builds the library and runs the tests against the stand-ins (stubs/standins.sh), which are
# started first and stopped at the end.
set -euo pipefail
cd "$(dirname "$0")/.."
. stubs/standins.sh

dotnet build tests/BelteDor.Business.Tests
write_config tests/BelteDor.Business.Tests/App.config tests/BelteDor.Business.Tests/bin/Debug/net48/BelteDor.Business.Tests.dll.config
dotnet test --no-build tests/BelteDor.Business.Tests
