#!/usr/bin/env bash
# Comandos do projeto: ./welbevel.sh install | test | start | stop
set -euo pipefail
cd "$(dirname "$0")"
RAIZ=$(pwd)
XUNIT=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

PACOTES="mono-complete mariadb-server"

install() {
  dpkg -s $PACOTES >/dev/null 2>&1 && return
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q $PACOTES
}

# MariaDB no ar, banco e usuario welbevel criados e banco.sql carregado na primeira vez.
banco() {
  mysqladmin ping --silent 2>/dev/null || service mariadb start
  mysql -e "CREATE DATABASE IF NOT EXISTS welbevel CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'welbevel'@'localhost' IDENTIFIED BY 'welbevel';
    CREATE USER IF NOT EXISTS 'welbevel'@'127.0.0.1' IDENTIFIED BY 'welbevel';
    GRANT ALL ON welbevel.* TO 'welbevel'@'localhost';
    GRANT ALL ON welbevel.* TO 'welbevel'@'127.0.0.1';"
  mysql welbevel -e "SELECT 1 FROM USUARIO LIMIT 1" >/dev/null 2>&1 || mysql welbevel < "$RAIZ/001_WelbevelCMS/banco.sql"
}

build() {
  dotnet build "$RAIZ/001_WelbevelCMS/src/Welbevel.CMS.csproj" -nologo -v q
  dotnet build "$RAIZ/tests/Welbevel.Tests/Welbevel.Tests.csproj" -nologo -v q
}

test() {
  install
  build
  banco
  mono "$XUNIT" "$RAIZ/tests/Welbevel.Tests/bin/Debug/net48/Welbevel.Tests.dll"
}

"${1:-test}"
