#!/bin/bash
# Builds everything (stubs included) and runs the tests under Xvfb with Mono.
# Last line: "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")/.."
bash build.sh || { echo "0 passed, 1 failed"; exit 1; }
cd bin
MONO_IOMAP=all timeout 2400 xvfb-run -a mono xunit/xunit.console.exe VELVATIX.Tests.dll -noshadow -parallel none 2>&1 | tee /tmp/xunit-out.txt
rc=$?
line=$(grep -E '=== TEST EXECUTION SUMMARY ===' -A3 /tmp/xunit-out.txt | grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' | tail -1)
total=$(echo "$line" | sed -E 's/Total: ([0-9]+).*/\1/'); failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/'); skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
if [ -z "$line" ]; then echo "0 passed, 1 failed"; exit 1; fi
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
