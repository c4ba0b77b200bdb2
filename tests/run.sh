#!/bin/bash
# Builds everything (stubs included) and runs the tests under Xvfb with Mono, one process per test
# class (the program keeps one main window and one device scan per process).
# Last line: "N passed, N failed".
cd "$(dirname "$0")/.."
bash build.sh || { echo "0 passed, 1 failed"; exit 1; }
cd bin
passed=0; failed=0
for f in ../tests/*Tests.cs; do
  cls=$(basename "$f" .cs)
  MONO_IOMAP=all timeout 1200 xvfb-run -a mono xunit/xunit.console.exe VELVATIX.Tests.dll -noshadow -parallel none \
    -class "VELVATIX.Tests.$cls" > "/tmp/xunit-$cls.txt" 2>&1
  cat "/tmp/xunit-$cls.txt"
  line=$(grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "/tmp/xunit-$cls.txt" | tail -1)
  if [ -z "$line" ]; then failed=$((failed + 1)); continue; fi
  read -r t e fl s <<< "$(echo "$line" | grep -oE '[0-9]+' | tr '\n' ' ')"
  failed=$((failed + e + fl)); passed=$((passed + t - e - fl - s))
done
# The failures again, last, where a short tail of the output still shows them.
for f in ../tests/*Tests.cs; do grep -A12 '\[FAIL\]' "/tmp/xunit-$(basename "$f" .cs).txt" | grep -v '^ *at System\.\|^ *at Xunit\.' || true; done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
