#!/bin/bash
# Builds the library and runs every test: installs what is missing, then `dotnet test`.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v mono >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi

dotnet test tests/Vault.Tests
