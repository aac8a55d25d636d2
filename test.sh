#!/bin/bash
# Builds everything and runs the tests; ends with "N passed, N failed".
cd "$(dirname "$0")"
export MONO_IOMAP=all
out=$(mktemp)
dotnet test RaldaRel.slnx 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
line=$(grep -E "(Passed|Failed)! +- +Failed: +[0-9]+, +Passed: +[0-9]+" "$out" | tail -1)
failed=$(echo "$line" | sed -E 's/.*Failed: +([0-9]+),.*/\1/')
passed=$(echo "$line" | sed -E 's/.*Passed: +([0-9]+),.*/\1/')
rm -f "$out"
if [ -z "$line" ]; then passed=0; failed=1; fi
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
