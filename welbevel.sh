#!/usr/bin/env bash
# Comandos do projeto: ./welbevel.sh install | test | start | stop | correio
set -euo pipefail
cd "$(dirname "$0")"
RAIZ=$(pwd)

PACOTES="mono-complete mono-fastcgi-server4 nginx-light mariadb-server curl python3 python3-aiosmtpd"
RUN=/tmp/welbevel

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
  dotnet build "$RAIZ/tests/Welbevel.Notificacao.Tests/Welbevel.Notificacao.Tests.csproj" -nologo -v q
}

# Servidor SMTP local (aiosmtpd do Debian, porta 2525): guarda o que recebe no Maildir $RUN/correio.
correio() {
  [ -f $RUN/smtp.pid ] && kill "$(cat $RUN/smtp.pid)" 2>/dev/null || true
  mkdir -p $RUN
  setsid /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox $RUN/correio \
    > $RUN/smtp.log 2>&1 < /dev/null &
  echo $! > $RUN/smtp.pid
  sleep 1
}

# Sobe o site: MariaDB, o SMTP local, o stand-in da API dos sensores (porta 8090),
# fastcgi-mono-server4 e nginx em http://127.0.0.1:8080/
start() {
  install
  build
  banco
  stop
  correio
  setsid /usr/bin/python3 "$RAIZ/stubs/sensor-api/sensor_api.py" 8090 > $RUN/sensor-api.log 2>&1 < /dev/null &
  echo $! > $RUN/sensor-api.pid
  MONO_MANAGED_WATCHER=disabled setsid fastcgi-mono-server4 --applications=/:"$RAIZ/001_WelbevelCMS/src" \
    --socket=tcp:127.0.0.1:9000 --nonstop > $RUN/fastcgi.log 2>&1 < /dev/null &
  echo $! > $RUN/fastcgi.pid
  nginx -p "$RAIZ/001_WelbevelCMS/" -c "$RAIZ/001_WelbevelCMS/nginx.conf"
  # A primeira requisicao roda o Application_Start (rotas e jobs do Quartz).
  for i in $(seq 120); do
    [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/home)" = 200 ] && { echo "Site em http://127.0.0.1:8080/"; return; }
    sleep 1
  done
  echo "O site nao respondeu; veja $RUN/fastcgi.log"; return 1
}

stop() {
  [ -f $RUN/nginx.pid ] && kill "$(cat $RUN/nginx.pid)" 2>/dev/null || true
  for p in fastcgi sensor-api smtp; do
    [ -f $RUN/$p.pid ] && kill "$(cat $RUN/$p.pid)" 2>/dev/null || true
  done
  rm -f $RUN/*.pid
  sleep 1
}

test() {
  start
  trap stop EXIT
  local pacotes=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
  mono "$pacotes/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    "$RAIZ/tests/Welbevel.Notificacao.Tests/bin/Debug/net48/Welbevel.Notificacao.Tests.dll" \
    "$RAIZ/tests/Welbevel.Tests/bin/Debug/net48/Welbevel.Tests.dll"
}

"${1:-test}"
