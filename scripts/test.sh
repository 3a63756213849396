#!/bin/bash
# Builds the library and runs every test with the database up (see with-db.sh).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/with-db.sh dotnet test tests/Vault.Tests "$@"
