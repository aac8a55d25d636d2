#!/bin/bash
# Starts MariaDB, the SQL Server stand-in on 127.0.0.1:${SQLSERVER_PORT:-1433} and the SMTP stand-in on 127.0.0.1:2525
# (mail written to ${MAIL_FOLDER:-/tmp/raldarel-mail}) when they are not running, and makes the stand-in's MariaDB
# account (raldarel/raldarel). "services.sh stop" stops the stand-ins it started.
cd "$(dirname "$0")/../.."
port=${SQLSERVER_PORT:-1433}
pidfile=/tmp/raldarel-sqlserver.pid
smtppid=/tmp/raldarel-smtp.pid
if [ "$1" = "stop" ]; then
  for f in $pidfile $smtppid; do [ -f $f ] && kill "$(cat $f)" 2>/dev/null; rm -f $f; done
  exit 0
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null; then
  nohup stubs/smtp/smtp-folder 2525 "${MAIL_FOLDER:-/tmp/raldarel-mail}" >/tmp/raldarel-smtp.log 2>&1 &
  echo $! > $smtppid
fi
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
