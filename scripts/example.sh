#!/bin/bash
# Builds and runs the example with the database up (see with-db.sh): bash scripts/example.sh [COUNTRY]
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build examples/Vault.Example -v q -nologo
bash scripts/with-db.sh mono examples/Vault.Example/bin/Debug/net48/Vault.Example.exe "$@"
