#!/usr/bin/env bash
# Runs the example against the stand-ins (stubs/standins.sh), which are started first and stopped
# at the end, then lists the e-mails the SMTP stand-in received.
set -euo pipefail
cd "$(dirname "$0")/.."
. stubs/standins.sh

dotnet build example/BelteDor.Example
write_config example/BelteDor.Example/App.config example/BelteDor.Example/bin/Debug/net48/BelteDor.Example.exe.config
mono example/BelteDor.Example/bin/Debug/net48/BelteDor.Example.exe
echo "E-mails sent: $(ls "$MAILDIR/new" 2>/dev/null | wc -l)"
