#!/usr/bin/env bash
# Installs what a new machine lacks, starts the services the tests use, builds and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
source scripts/services.sh
# The rows only the tests use, one file per database, after the product's own from db/.
for file in tests/data/*.sql; do
  mysql --comments "${DB_PREFIX:-}$(basename "$file" .sql)" < "$file"
done
dotnet test tests/UserBL.Tests "$@"
