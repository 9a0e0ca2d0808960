#!/usr/bin/env bash
# Builds the site if needed, then serves src/DorvoMex with fastcgi-mono-server4 behind nginx on 127.0.0.1.
# PORT (default 8080) is nginx's port; FASTCGI_PORT (default 9000) the FastCGI server's;
# SQL_PORT (default 14330) the SQL Server stand-in's (stubs/SqlServer, data in .run/sqlserver.db);
# LICENCE_PORT (default 8099) the licence servers' stand-in's (stubs/LicenceServer): the proxy Web.config
# names for the code's outside calls, so a change of port goes into Web.config too; it is also the system
# proxy (http_proxy, which Mono reads for GetSystemWebProxy). SOCIAL_PORT (default 8443) the social network's
# stand-in's (stubs/SocialFeed, answers from files under .run/social/<host>/<path>), with the certificate
# stubs/SocialFeed/make-cert.sh makes into .run/certs and has this machine trust.
set -e
cd "$(dirname "$0")"
ROOT="$PWD"
PORT="${PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-9000}"
SQL_PORT="${SQL_PORT:-14330}"
LICENCE_PORT="${LICENCE_PORT:-8099}"
SOCIAL_PORT="${SOCIAL_PORT:-8443}"
RUN="$ROOT/.run"
SITE="$ROOT/src/DorvoMex"
export MONO_IOMAP=all

if [ ! -f "$SITE/bin/DorvoMex.dll" ] || [ -n "$(find src stubs -name '*.cs' -newer "$SITE/bin/DorvoMex.dll" 2>/dev/null | head -1)" ]; then
  dotnet build "$SITE/DorvoMex.csproj" -nologo -v:q
fi
[ -f stubs/SqlServer/bin/SqlServer.exe ] || dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v:q
[ -f stubs/LicenceServer/bin/LicenceServer.exe ] || dotnet build stubs/LicenceServer/LicenceServer.csproj -nologo -v:q
[ -f stubs/SocialFeed/bin/SocialFeed.exe ] || dotnet build stubs/SocialFeed/SocialFeed.csproj -nologo -v:q
[ -f "$RUN/certs/socialfeed.pfx" ] || bash stubs/SocialFeed/make-cert.sh "$RUN/certs"

mkdir -p "$RUN/nginx"
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
daemon off;
events { worker_connections 64; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/nginx/body;
  fastcgi_temp_path $RUN/nginx/fastcgi;
  proxy_temp_path $RUN/nginx/proxy;
  uwsgi_temp_path $RUN/nginx/uwsgi;
  scgi_temp_path $RUN/nginx/scgi;
  client_max_body_size 200m;
  server {
    listen 127.0.0.1:$PORT;
    location / {
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME $SITE\$fastcgi_script_name;
    }
  }
}
CONF

PIDS=()
stop() { kill "${PIDS[@]}" 2>/dev/null || true; wait 2>/dev/null || true; }
trap stop EXIT INT TERM

mono stubs/SqlServer/bin/SqlServer.exe "$SQL_PORT" "$RUN/sqlserver.db" > "$RUN/sqlserver.log" 2>&1 &
PIDS+=($!)
mkdir -p "$RUN/social"
mono stubs/SocialFeed/bin/SocialFeed.exe "$SOCIAL_PORT" "$RUN/social" "$RUN/certs/socialfeed.pfx" > "$RUN/socialfeed.log" 2>&1 &
PIDS+=($!)
mono stubs/LicenceServer/bin/LicenceServer.exe "$LICENCE_PORT" "$SOCIAL_PORT" > "$RUN/licenceserver.log" 2>&1 &
PIDS+=($!)
export http_proxy="http://127.0.0.1:$LICENCE_PORT"
fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FASTCGI_PORT /printlog=False > "$RUN/fastcgi.log" 2>&1 &
PIDS+=($!)
nginx -c "$RUN/nginx.conf" -p "$RUN" &
PIDS+=($!)
echo "Back end at http://127.0.0.1:$PORT/api/PreparationApi/<action>"
wait
