#!/usr/bin/env bash
# Installs and starts what the example needs, then signs in the seeded admin, uploads
# example/users.csv and lists the users. Arguments, if given, replace the defaults:
# USER GROUP PASSWORD SHEET.csv
set -euo pipefail
cd "$(dirname "$0")/.."
source scripts/services.sh
dotnet build -v q -nologo example >/dev/null
if [ $# -eq 0 ]; then set -- ADMIN HO Admin@123 example/users.csv; fi
mono example/bin/Debug/net48/Example.exe "$@"
