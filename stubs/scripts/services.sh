#!/bin/bash
# Starts MariaDB, the SQL Server stand-in on 127.0.0.1:${SQLSERVER_PORT:-1433}, the SMTP stand-in on 127.0.0.1:2525
# (mail written to ${MAIL_FOLDER:-/tmp/raldarel-mail}) and the stand-ins of stubs/gateways (Authorize.Net on
# 127.0.0.1:8441, PayPal on 8442, Google Checkout on 8443, USPS on 8444, UPS on 8445, FedEx on 8446, LinkPoint on 1129
# with its control port 1130) when they are not running, and makes the stand-in's MariaDB account (raldarel/raldarel). LinkPoint's certificates (an authority that Mono trusts, the
# server's for localhost, the store's client certificate client.p12 with password "linkpoint") are made once in
# ${LINKPOINT_CERTS:-/var/tmp/raldarel-linkpoint}. "services.sh stop" stops the stand-ins it started.
cd "$(dirname "$0")/../.."
port=${SQLSERVER_PORT:-1433}
pidfile=/tmp/raldarel-sqlserver.pid
if [ "$1" = "stop" ]; then
  for f in $pidfile /tmp/raldarel-standin-*.pid; do [ -f $f ] && kill "$(cat $f)" 2>/dev/null; rm -f $f; done
  exit 0
fi
# standin <name> <port> <command...>: starts a stand-in unless its port answers; its log is /tmp/raldarel-<name>.log.
standin() {
  local name=$1 standinport=$2
  shift 2
  if ! (exec 3<>/dev/tcp/127.0.0.1/$standinport) 2>/dev/null; then
    nohup "$@" >/tmp/raldarel-$name.log 2>&1 &
    echo $! > /tmp/raldarel-standin-$name.pid
    for i in $(seq 20); do (exec 3<>/dev/tcp/127.0.0.1/$standinport) 2>/dev/null && break; sleep 0.25; done
  fi
}
certs=${LINKPOINT_CERTS:-/var/tmp/raldarel-linkpoint}
if [ ! -f $certs/client.p12 ]; then
  mkdir -p $certs && (cd $certs &&
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=RaldaRel stand-in authority" -keyout ca.key -out ca.crt &&
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout server.key -out server.csr &&
  openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -out server.crt \
    -extfile <(printf "subjectAltName=DNS:localhost,IP:127.0.0.1\nextendedKeyUsage=serverAuth\n") &&
  openssl req -newkey rsa:2048 -nodes -subj "/CN=1909000001" -keyout client.key -out client.csr &&
  openssl x509 -req -in client.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -out client.crt \
    -extfile <(printf "extendedKeyUsage=clientAuth\n") &&
  openssl pkcs12 -export -inkey client.key -in client.crt -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 \
    -passout pass:linkpoint -out client.p12) >/dev/null 2>&1 || exit 1
fi
cert-sync --user $certs/ca.crt >/dev/null || exit 1
standin smtp 2525 stubs/smtp/smtp-folder 2525 "${MAIL_FOLDER:-/tmp/raldarel-mail}"
standin authorizenet 8441 stubs/gateways/authorizenet 8441
standin linkpoint 1129 stubs/gateways/linkpoint 1129 1130 $certs
standin paypal 8442 stubs/gateways/paypal 8442
standin googlecheckout 8443 stubs/gateways/googlecheckout 8443
standin usps 8444 stubs/gateways/usps 8444
standin ups 8445 stubs/gateways/ups 8445
standin fedex 8446 stubs/gateways/fedex 8446
if ! mariadb -e "select 1" >/dev/null 2>&1; then
  service mariadb start >/dev/null 2>&1 || (mkdir -p /run/mysqld && chown mysql /run/mysqld && (mariadbd-safe >/dev/null 2>&1 &))
  for i in $(seq 30); do mariadb -e "select 1" >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE USER IF NOT EXISTS 'raldarel'@'localhost' IDENTIFIED BY 'raldarel';
  CREATE USER IF NOT EXISTS 'raldarel'@'127.0.0.1' IDENTIFIED BY 'raldarel';
  GRANT ALL ON *.* TO 'raldarel'@'localhost'; GRANT ALL ON *.* TO 'raldarel'@'127.0.0.1';" || exit 1
if ! (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; then
  dotnet build stubs/SqlServer -o stubs/SqlServer/bin/run -v q -nologo >/dev/null || exit 1
  MARIADB="Server=127.0.0.1;Port=3306" nohup dotnet stubs/SqlServer/bin/run/SqlServer.dll $port >/tmp/raldarel-sqlserver.log 2>&1 &
  echo $! > $pidfile
  for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.5; done
fi
