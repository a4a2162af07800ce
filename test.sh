#!/usr/bin/env bash
# Installs MariaDB from Debian's packages when it is missing, starts it, creates the database and
# the account that the default ini names, loads the schema, then builds the solution and runs the
# tests. Run it as root.
set -euo pipefail
cd "$(dirname "$0")"

if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
mariadb-admin ping >/dev/null 2>&1 || service mariadb start

ini() { sed -n "s/^$1=//p" src/JalreRia/JalreRia.ini | tr -d '\r'; }
db=$(ini TABLE) account=$(ini ACCOUNT) password=$(ini PASSWORD)
mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`$db\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$account'@'localhost' IDENTIFIED BY '$password';
GRANT ALL ON \`$db\`.* TO '$account'@'localhost';
SQL
mariadb "$db" < src/JalreRia/schema.sql

dotnet build JalreRia.sln
dotnet test JalreRia.sln
