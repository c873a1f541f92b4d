#!/bin/sh
# Builds everything (the stand-in in stubs/ included) and runs the tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")/.."
dotnet build Cherry.sln
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono --debug "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/Cherry.Tests.dll -noshadow "$@"
