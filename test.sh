#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono; prints "N passed, N failed".
# The tests run one at a time: the shell sessions share one output folder.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Ops.sln -nologo -v q -c Debug
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mkdir -p out
set +e
MONO_IOMAP=all mono "$runner" tests/Ops.Tests/bin/Debug/net48/Ops.Tests.dll -noshadow -parallel none -xml out/tests.xml
rc=$?
set -e
passed=$(grep -o 'passed="[0-9]*"' out/tests.xml | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' out/tests.xml | head -1 | tr -dc 0-9)
echo "${passed:-0} passed, ${failed:-0} failed"
exit $rc
