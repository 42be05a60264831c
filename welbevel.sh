#!/usr/bin/env bash
# Comandos do projeto: ./welbevel.sh install | test | start | stop
set -euo pipefail
cd "$(dirname "$0")"
RAIZ=$(pwd)
XUNIT=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

install() {
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q mono-complete
}

build() {
  dotnet build "$RAIZ/001_WelbevelCMS/src/Welbevel.CMS.csproj" -nologo -v q
  dotnet build "$RAIZ/tests/Welbevel.Tests/Welbevel.Tests.csproj" -nologo -v q
}

test() {
  build
  mono "$XUNIT" "$RAIZ/tests/Welbevel.Tests/bin/Debug/net48/Welbevel.Tests.dll"
}

"${1:-test}"
