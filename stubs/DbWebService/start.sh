#!/bin/sh
# Starts the stand-in DbWebService server (see DbWebService.asmx.cs) by hand: builds it, lays out the site in a temp
# folder and serves it with fastcgi-mono-server4 behind nginx at http://127.0.0.1:${PORT:-4500}/DbWebService/DbWebService.asmx
# (fastcgi on PORT+1). Its connection is the MariaDB stand-in at 127.0.0.1:$OBVITIX_MARIADB_PORT (web.config).
# Usage: OBVITIX_MARIADB_PORT=3306 sh stubs/DbWebService/start.sh     (Ctrl-C stops both servers)
set -e
cd "$(dirname "$0")"
port=${PORT:-4500}
dir=$(mktemp -d /tmp/dbwebservice.XXXXXX)
site=$dir/root/DbWebService
dotnet build DbWebService.csproj -o "$site/bin" >"$dir/build.log" || { cat "$dir/build.log"; exit 1; }
cp DbWebService.asmx web.config "$site/"
[ "$(id -u)" = 0 ] && echo "user root;" >"$dir/nginx.conf"
cat >>"$dir/nginx.conf" <<CONF
daemon off;
pid $dir/nginx.pid;
error_log $dir/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $dir/body; fastcgi_temp_path $dir/fastcgi; proxy_temp_path $dir/proxy;
  uwsgi_temp_path $dir/uwsgi; scgi_temp_path $dir/scgi;
  server {
    listen 127.0.0.1:$port;
    root $dir/root;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$((port + 1));
    }
  }
}
CONF
fastcgi-mono-server4 --socket=tcp:127.0.0.1:$((port + 1)) --applications=/DbWebService:"$site" &
fastcgi=$!
trap 'kill $fastcgi 2>/dev/null; rm -rf "$dir"' EXIT
trap 'exit 130' INT TERM
echo "DbWebService at http://127.0.0.1:$port/DbWebService/DbWebService.asmx"
nginx -c "$dir/nginx.conf"
