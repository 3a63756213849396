#!/bin/bash
# Runs a command with the database up: installs what is missing (mono-complete, postgresql),
# makes a private PostgreSQL cluster on loopback, loads db/, starts the SQL Server stand-in
# (stubs/SqlServer) in front of it, runs the command, then stops both.
# Ports: PostgreSQL 54329, the stand-in 14330 (what the tests' and the example's .config use).
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
PG_PORT=54329
SQL_PORT=14330

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || missing+=(postgresql)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi
PGBIN="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)"

# One run at a time on this machine: the ports are fixed.
exec 9>/tmp/vault-with-db.lock
flock 9

WORK="$(mktemp -d /tmp/vault-db.XXXXXX)"
chmod 755 "$WORK"
chown postgres "$WORK"
STANDIN_PID=""
cleanup() {
  [ -n "$STANDIN_PID" ] && kill "$STANDIN_PID" 2>/dev/null && wait "$STANDIN_PID" 2>/dev/null || true
  runuser -u postgres -- "$PGBIN/pg_ctl" -D "$WORK/data" -m fast stop >/dev/null 2>&1 || true
  rm -rf "$WORK"
}
trap cleanup EXIT

runuser -u postgres -- "$PGBIN/initdb" -D "$WORK/data" -U postgres --auth=trust >/dev/null
runuser -u postgres -- "$PGBIN/pg_ctl" -D "$WORK/data" -l "$WORK/pg.log" -w \
  -o "-c listen_addresses=127.0.0.1 -p $PG_PORT -k $WORK" start >/dev/null
psql -h 127.0.0.1 -p $PG_PORT -U postgres -q -c "CREATE DATABASE vault"
(cd "$ROOT/db" && psql -h 127.0.0.1 -p $PG_PORT -U postgres -d vault -q -v ON_ERROR_STOP=1 -f load.sql)

dotnet build "$ROOT/stubs/SqlServer" -c Release -v q -nologo >/dev/null
dotnet "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll" --port $SQL_PORT \
  --pg "Host=127.0.0.1;Port=$PG_PORT;Username=postgres;Database=vault" > "$WORK/standin.log" 2>&1 &
STANDIN_PID=$!
for _ in $(seq 1 100); do
  grep -q listening "$WORK/standin.log" && break
  kill -0 "$STANDIN_PID" 2>/dev/null || { cat "$WORK/standin.log"; exit 1; }
  sleep 0.2
done

"$@"
