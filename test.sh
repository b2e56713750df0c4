#!/usr/bin/env bash
# Builds everything and runs all tests under Mono (xunit 2.9.3, xunit.runner.console's net48 console),
# one test assembly per runner process.
set -o pipefail
cd "$(dirname "$0")"
dotnet build SOLRELIO.slnx -nologo -v q -clp:ErrorsOnly || exit 1
RUNNER="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
status=0
for dll in $(grep -o 'tests/[^"]*\.csproj' SOLRELIO.slnx | sed 's|.*/\([^/]*\)\.csproj|bin/\1.dll|'); do
    mono "$RUNNER" "$dll" -noshadow -parallel none || status=1
done
exit $status
