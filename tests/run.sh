#!/usr/bin/env bash
# Builds the library and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet test tests/BelteDor.Business.Tests
