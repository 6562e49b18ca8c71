#!/usr/bin/env bash
# Installs what is missing (mono-complete, mariadb-server, xvfb), starts a MariaDB of its own on
# 127.0.0.1:3307 (or $AWS_DB_PORT) with its data under the test build output, creates a fresh database from
# db/schema.sql, builds the solution and runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
root=$PWD
SUDO=; [ "$(id -u)" = 0 ] || SUDO=sudo
need=
command -v mono >/dev/null || need="$need mono-complete"
[ -x /usr/sbin/mariadbd ] || need="$need mariadb-server"
command -v xvfb-run >/dev/null || need="$need xvfb xauth"
if [ -n "$need" ]; then
  $SUDO apt-get update -qq
  DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -qq $need >/dev/null
fi

dotnet build AutoWeighingSystem.sln -nologo -v q

port=${AWS_DB_PORT:-3307}
sed -i "s/Port=[0-9]*;Database=awstest/Port=$port;Database=awstest/" tests/AutoWeighingSystem.Tests/bin/Debug/net48/AutoWeighingSystem.Tests.dll.config
db=$root/tests/AutoWeighingSystem.Tests/bin/mariadb
pkill -f -- "--datadir=$db/data" 2>/dev/null && while pgrep -f -- "--datadir=$db/data" >/dev/null; do sleep 0.2; done
rm -rf "$db"; mkdir -p "$db"
mariadb-install-db --no-defaults --datadir="$db/data" --auth-root-authentication-method=normal >"$db/install.log" 2>&1
/usr/sbin/mariadbd --no-defaults --datadir="$db/data" --socket="$db/sock" --pid-file="$db/pid" \
  --port="$port" --bind-address=127.0.0.1 --user="$(id -un)" --log-error="$db/error.log" 2>/dev/null &
trap 'kill $(cat "$db/pid" 2>/dev/null) 2>/dev/null || true' EXIT
for i in $(seq 60); do mariadb-admin --socket="$db/sock" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
mariadb --socket="$db/sock" -uroot -e "CREATE USER IF NOT EXISTS 'root'@'127.0.0.1'; GRANT ALL ON *.* TO 'root'@'127.0.0.1';
  CREATE DATABASE awstest CHARACTER SET utf8mb4;"
mariadb --socket="$db/sock" -uroot awstest < db/schema.sql

export MONO_IOMAP=all
mkdir -p "${HOME:-$root}/Desktop" # Mono's file dialog opens on the desktop folder and waits on a message box when it is missing
xvfb-run -a dotnet test tests/AutoWeighingSystem.Tests/AutoWeighingSystem.Tests.csproj --no-build -nologo \
  --blame-hang-timeout 5m --blame-hang-dump-type none "$@"
