#!/bin/bash
# Builds the program, the example plug-in and the tests, runs the tests under Xvfb (with the pty
# shim, for the tests that go through a socat pty pair) and prints "N passed, N failed".
cd "$(dirname "$0")/.." || exit 1
dotnet build SerialWizard.slnx -nologo -v q || exit 1
out=tests/SerialWizard.Tests/bin/Debug/net48
runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
export XDG_CONFIG_HOME=$(mktemp -d)
xvfb-run -a env LD_PRELOAD="$PWD/$out/libptyshim.so" mono "$runner" "$out/SerialWizard.Tests.dll" \
    -noshadow -parallel none -xml "$XDG_CONFIG_HOME/results.xml"
rc=$?
sed -n 's/.*<assembly .* passed="\([0-9]*\)" failed="\([0-9]*\)".*/\1 passed, \2 failed/p' "$XDG_CONFIG_HOME/results.xml"
exit $rc
