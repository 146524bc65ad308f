#!/usr/bin/env bash
# Starts the stand-in for the Oracle back end, loads the tests' rows, then builds and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/oracle/start.sh
PGPASSWORD=${IVR_DB_PASSWORD:-ivr} psql -h 127.0.0.1 -p "${IVR_DB_PORT:-55432}" -U "${IVR_DB_USER:-ivr}" -d "${IVR_DB_NAME:-ivr}" \
  -v ON_ERROR_STOP=1 -q -f tests/data.sql
dotnet test tests
