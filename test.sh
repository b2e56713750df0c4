#!/usr/bin/env bash
# Builds everything and runs all tests under Mono (xunit 2.9.3, xunit.runner.console's net48 console).
set -eo pipefail
cd "$(dirname "$0")"
dotnet build SOLRELIO.slnx -nologo -v q -clp:ErrorsOnly
RUNNER="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
TESTS=$(grep -o 'tests/[^"]*\.csproj' SOLRELIO.slnx | sed 's|.*/\([^/]*\)\.csproj|bin/\1.dll|')
export MONO_IOMAP=all
mono "$RUNNER" $TESTS -noshadow -parallel none
