#!/bin/sh
# Starts the example site: builds GARRATIA.Web and what it needs, lays the site out in $SITE (layout.sh), starts a MariaDB of its
# own (the SQL Server stand-in of stubs/MariaDb, for auto/Login.aspx), fastcgi-mono-server4 and nginx on 127.0.0.1.
# Needs: apt-get install mono-complete mono-fastcgi-server4 nginx-light mariadb-server
# Usage: sh examples/Web/run.sh   then open http://127.0.0.1:${PORT:-8080}/Field.aspx (Ctrl-C stops it all)
set -e
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
SITE=${SITE:-/tmp/garratia-web}
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
DB_PORT=${DB_PORT:-13306}
RUN=$SITE.run

rm -rf "$SITE" "$RUN"
mkdir -p "$SITE/bin" "$RUN/data"
for p in 003_Framework/GARRATIA.Web.csproj Message.Resources/Message.Resources.csproj stubs/MariaDb/OBVITIX.Database.MariaDb.csproj; do
	dotnet build "$ROOT/$p" -o "$SITE/bin" >"$RUN/build.log" || { cat "$RUN/build.log"; exit 1; }
done
sh "$ROOT/examples/Web/layout.sh" "$SITE"

PIDS=
trap 'kill $PIDS 2>/dev/null; wait' EXIT
trap 'exit 1' INT TERM
mariadb-install-db --no-defaults --datadir="$RUN/data" --skip-test-db --auth-root-authentication-method=normal --user="$(id -un)" >"$RUN/mariadb-install.log"
mariadbd --no-defaults --datadir="$RUN/data" --socket="$RUN/mysqld.sock" --pid-file="$RUN/mysqld.pid" --user="$(id -un)" \
	--bind-address=127.0.0.1 --port="$DB_PORT" --skip-grant-tables --sql-mode=MSSQL --character-set-server=utf8mb4 >"$RUN/mariadb.log" 2>&1 &
PIDS="$PIDS $!"
until mariadb --no-defaults -h 127.0.0.1 -P "$DB_PORT" -u root -e "select 1" >/dev/null 2>&1; do sleep 1; done
mariadb --no-defaults -h 127.0.0.1 -P "$DB_PORT" -u root -e "CREATE DATABASE obvitix CHARACTER SET utf8mb4"
mariadb --no-defaults -h 127.0.0.1 -P "$DB_PORT" -u root obvitix <"$ROOT/005_GARRATIA/schema.sql"
export OBVITIX_MARIADB_PORT=$DB_PORT

cat >"$RUN/nginx.conf" <<EOF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
	access_log $RUN/nginx-access.log;
	client_body_temp_path $RUN/client_body; fastcgi_temp_path $RUN/fastcgi; proxy_temp_path $RUN/proxy;
	uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
	server {
		listen 127.0.0.1:$PORT;
		root $SITE;
		location / {
			include /etc/nginx/fastcgi_params;
			fastcgi_param HTTP_HOST \$http_host;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_pass 127.0.0.1:$FCGI_PORT;
		}
	}
}
EOF
(cd "$SITE" && exec fastcgi-mono-server4 --socket=tcp:127.0.0.1:$FCGI_PORT --applications=/:"$SITE" >"$RUN/fastcgi.log" 2>&1) &
PIDS="$PIDS $!"
nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf" &
PIDS="$PIDS $!"
echo "http://127.0.0.1:$PORT/  (Field.aspx File.aspx Controls.aspx Login.aspx auto/Login.aspx Service.asmx)"
wait
