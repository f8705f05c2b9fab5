#!/bin/bash
# The project's commands: "./run.sh test" builds and runs every test.
set -euo pipefail
cd "$(dirname "$0")"

case "${1:-}" in
  test)
    dotnet test tests/Tests.csproj
    ;;
  *)
    echo "usage: ./run.sh test" >&2
    exit 2
    ;;
esac
