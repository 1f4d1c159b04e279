#!/bin/sh
# Starts the WinForms example: builds it, starts a MariaDB of its own (the SQL Server stand-in of stubs/MariaDb) with
# 005_GARRATIA/schema.sql and a few rows (user alice, roles admin > staff, guest), then runs the program under Mono.
# Needs: apt-get install mono-complete mariadb-server (and xvfb for no display: xvfb-run -a sh examples/WinForms/run.sh)
# Usage: sh examples/WinForms/run.sh   (closing the window stops it all)
set -e
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
OUT=${OUT:-/tmp/garratia-winforms}
DB_PORT=${DB_PORT:-13307}
RUN=$OUT.run

rm -rf "$OUT" "$RUN"
mkdir -p "$OUT" "$RUN/data"
dotnet build "$ROOT/examples/WinForms/WinFormsExample.csproj" -o "$OUT" >"$RUN/build.log" || { cat "$RUN/build.log"; exit 1; }

mariadb-install-db --no-defaults --datadir="$RUN/data" --skip-test-db --auth-root-authentication-method=normal --user="$(id -un)" >"$RUN/mariadb-install.log"
mariadbd --no-defaults --datadir="$RUN/data" --socket="$RUN/mysqld.sock" --pid-file="$RUN/mysqld.pid" --user="$(id -un)" \
	--bind-address=127.0.0.1 --port="$DB_PORT" --skip-grant-tables --sql-mode=MSSQL --character-set-server=utf8mb4 >"$RUN/mariadb.log" 2>&1 &
DB=$!
trap 'kill $DB 2>/dev/null; wait $DB' EXIT INT TERM
until mariadb --no-defaults -h 127.0.0.1 -P "$DB_PORT" -u root -e "select 1" >/dev/null 2>&1; do sleep 1; done
mariadb --no-defaults -h 127.0.0.1 -P "$DB_PORT" -u root -e "CREATE DATABASE obvitix CHARACTER SET utf8mb4"
mariadb --no-defaults -h 127.0.0.1 -P "$DB_PORT" -u root obvitix <"$ROOT/005_GARRATIA/schema.sql"
mariadb --no-defaults -h 127.0.0.1 -P "$DB_PORT" -u root obvitix <<'SQL'
INSERT INTO auth_users (login_id, name, password, description) VALUES ('alice', 'Alice', 'secret', 'first user');
INSERT INTO acl_roles (id, name, left_side, right_side, deleted) VALUES (1, 'admin', 1, 4, 0), (2, 'staff', 2, 3, 0), (3, 'guest', 5, 6, 0);
SQL
export OBVITIX_MARIADB_PORT=$DB_PORT
cd "$OUT" && mono WinFormsExample.exe
