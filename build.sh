#!/bin/bash
# Builds everything: the native device/Windows API stand-ins (gcc), the ComponentOne stand-in,
# the program (bin/VELVATIX.exe) and the tests.
set -e
cd "$(dirname "$0")"
mkdir -p stubs/native/out
for c in stubs/native/*.c; do
  gcc -shared -fPIC -O2 -o "stubs/native/out/lib$(basename "$c" .c).so" "$c" -lpthread -lm
done
dotnet build tests/VELVATIX.Tests.csproj -nologo -v q -clp:ErrorsOnly
