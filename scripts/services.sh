#!/usr/bin/env bash
# Sourced by test.sh and example.sh: installs Debian's packages when missing, starts MariaDB
# with the databases from db/ loaded afresh, RabbitMQ, and the stand-ins in stubs/.
export MONO_MESSAGING_PROVIDER=Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v mysqld >/dev/null || need+=(mariadb-server)
command -v rabbitmq-server >/dev/null || need+=(rabbitmq-server)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

wait_for() { # wait_for NAME COMMAND...
  local name=$1; shift
  for _ in $(seq 1 60); do "$@" >/dev/null 2>&1 && return 0; sleep 1; done
  echo "$name did not start" >&2; return 1
}

if ! mysqladmin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --user=mysql >/dev/null 2>&1 &)
  wait_for MariaDB mysqladmin ping
fi
# Each folder of db/ is one database; its scripts run in name order. DB_PREFIX, when set, is put
# before each database name so that several work trees can test side by side.
for dir in db/*/; do
  name=${DB_PREFIX:-}$(basename "$dir")
  mysql -e "DROP DATABASE IF EXISTS \`$name\`; CREATE DATABASE \`$name\`"
  ! ls "$dir"*.sql >/dev/null 2>&1 || cat "$dir"*.sql | mysql --comments "$name"
done

if ! rabbitmqctl status >/dev/null 2>&1; then
  (rabbitmq-server >/dev/null 2>&1 &)
  wait_for RabbitMQ rabbitmqctl status
fi

# The stand-in servers (.NET), each started once and left running.
start_stub() { # start_stub FOLDER PORT
  if ! (exec 3<>/dev/tcp/127.0.0.1/$2) 2>/dev/null; then
    dotnet build -v q -nologo "stubs/$1" >/dev/null
    (nohup dotnet "stubs/$1/bin/Debug/net10.0/$1.dll" "$2" >"/tmp/stub-$1.log" 2>&1 &)
    wait_for "$1" bash -c "exec 3<>/dev/tcp/127.0.0.1/$2"
  fi
}
start_stub SqlServer 14330
start_stub HttpServices 18080
# The RMS manager stand-in (Mono, System.Messaging) answers RMS requests on .\private$\<DB_PREFIX>rmsqs.
if ! pgrep -f "RmsManager.exe .*${DB_PREFIX:-}rmsqs" >/dev/null; then
  dotnet build -v q -nologo stubs/RmsManager >/dev/null
  (nohup mono stubs/RmsManager/bin/Debug/net48/RmsManager.exe ".\\private\$\\${DB_PREFIX:-}rmsqs" \
    "Data Source=127.0.0.1,14330;Initial Catalog=${DB_PREFIX:-}ODIN;User ID=sa;Password=standin;" >"/tmp/stub-RmsManager${DB_PREFIX:-}.log" 2>&1 &)
fi
true
