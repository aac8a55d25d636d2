#!/bin/bash
# Starts the installed web store (deploy/web, see the README's install command): MariaDB and the stand-ins when they
# are not running, Debian's fastcgi-mono-server4 on 127.0.0.1:9000 and nginx on 127.0.0.1:${PORT:-8080}.
# "start.sh stop" stops the web server and the stand-ins.
cd "$(dirname "$0")"
export MONO_IOMAP=all MONO_EVENTLOG_TYPE=local
web="$PWD/deploy/web"
port=${PORT:-8080}
run=/tmp/raldarel-web
if [ "$1" = "stop" ]; then
  [ -f $run/nginx.pid ] && kill "$(cat $run/nginx.pid)" 2>/dev/null
  [ -f $run/fastcgi.pid ] && kill "$(cat $run/fastcgi.pid)" 2>/dev/null
  rm -f $run/*.pid
  stubs/scripts/services.sh stop
  exit 0
fi
[ -f "$web/web.config" ] || { echo "No installed store in $web: run the README's install command first."; exit 1; }
stubs/scripts/services.sh || exit 1
mkdir -p $run
nohup fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:9000 > $run/fastcgi.log 2>&1 &
echo $! > $run/fastcgi.pid
cat > $run/nginx.conf <<CONF
daemon on;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run;
  fastcgi_temp_path $run;
  proxy_temp_path $run;
  uwsgi_temp_path $run;
  scgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    root $web;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
nginx -c $run/nginx.conf || exit 1
for i in $(seq 60); do curl -sf -o /dev/null "http://127.0.0.1:$port/dbfile.axd?name=none" && break; sleep 1; done
echo "The store answers on http://127.0.0.1:$port/"
