#!/usr/bin/env bash
# Installs what a new machine lacks, starts the services the tests use, builds and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
source scripts/services.sh
dotnet test tests/UserBL.Tests "$@"
