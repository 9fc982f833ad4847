#!/bin/sh
# Builds ResetPro into the stand-in handheld device/ and runs it there.
set -e
cd "$(dirname "$0")"
dotnet build src/ResetPro.csproj -o "device/Program Files/ResetPro"
mkdir -p device/Windows
cp stubs/Windows/iexplore.exe device/Windows/
cd device
MONO_IOMAP=all exec mono "Program Files/ResetPro/ResetPro.exe"
