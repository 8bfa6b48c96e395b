#!/usr/bin/env bash
# Builds the tests, then runs each test class in a process of its own: the game keeps static state
# (the input library, the network session, singletons) for a whole run, as in one play session.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj --nologo -v q -clp:ErrorsOnly || exit 1
classes=$(dotnet test tests/Tests.csproj --no-build --list-tests 2>/dev/null | sed -n 's/^    //p' | sed 's/(.*//; s/\.[^.]*$//' | sort -u)
passed=0; failed=0
for c in $classes; do
  out=$(dotnet test tests/Tests.csproj --no-build --filter "FullyQualifiedName~$c." 2>&1)
  p=$(sed -n 's/.*Passed: *\([0-9]*\),.*/\1/p' <<<"$out" | tail -1)
  f=$(sed -n 's/.*Failed: *\([0-9]*\),.*/\1/p' <<<"$out" | tail -1)
  if [ -z "$p" ]; then echo "$out"; f=1; p=0; fi
  [ "$f" != 0 ] && grep -E "^\s+Failed |Error Message|^\s+at .* in .*/(src|tests|stubs)/" -A1 <<<"$out"
  echo "$c: $p passed, $f failed"
  passed=$((passed + p)); failed=$((failed + f))
done
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
