#!/bin/bash
# The whole test run on a Debian machine: installs what is missing, starts Firebird on
# 127.0.0.1, creates a fresh test database from 002_dorvatra/db/dorvatra.sql, builds
# everything and runs the tests.
set -e
cd "$(dirname "$0")"

need=""
for p in mono-complete firebird3.0-server firebird3.0-utils xvfb libgdiplus; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $need
fi

if ! (echo > /dev/tcp/127.0.0.1/3050) 2>/dev/null; then
  /usr/sbin/fbguard -daemon -forever
  for i in 1 2 3 4 5 6 7 8 9 10; do
    (echo > /dev/tcp/127.0.0.1/3050) 2>/dev/null && break
    sleep 1
  done
fi

. /etc/firebird/3.0/SYSDBA.password
export DORVATRA_TEST_DB="${DORVATRA_TEST_DB:-/tmp/dorvatra-test/dorvatra.fdb}"
export DORVATRA_TEST_PASSWORD="$ISC_PASSWORD"
mkdir -p "$(dirname "$DORVATRA_TEST_DB")"
chown firebird:firebird "$(dirname "$DORVATRA_TEST_DB")"
rm -f "$DORVATRA_TEST_DB"
{
  echo "create database 'localhost:$DORVATRA_TEST_DB' user 'SYSDBA' password '$ISC_PASSWORD' default character set UTF8;"
  cat 002_dorvatra/db/dorvatra.sql
  for f in $(ls 002_dorvatra/db/*.sql | grep -v '/dorvatra.sql$' | sort); do cat "$f"; done
} > /tmp/dorvatra-schema.sql
isql-fb -q -b -i /tmp/dorvatra-schema.sql

dotnet build dorvatra.sln
MONO_IOMAP=all xvfb-run -a dotnet test tests/tests.csproj --no-build --blame-hang-timeout 5min
