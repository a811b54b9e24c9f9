#!/usr/bin/env bash
# Starts the services a verification run and a database run use, all on 127.0.0.1:
# dnsmasq serving the test domains good.test (its MX mx.good.test) and rules.test, the SMTP
# stand-in knowing the mailboxes in stubs/SmtpServer/mailboxes.txt, and MariaDB with the user
# verifier/verifier and the database verifier_test. Run as root.
here=$(cd "$(dirname "$0")" && pwd)
pgrep -x dnsmasq >/dev/null || dnsmasq --no-resolv --no-hosts --listen-address=127.0.0.1 --bind-interfaces --port=53 \
  --local=/test/ --mx-host=good.test,mx.good.test,10 --host-record=mx.good.test,127.0.0.1 \
  --mx-host=rules.test,mx.good.test,10
pgrep -f smtp_stub.py >/dev/null || (python3 "$here/SmtpServer/smtp_stub.py" "$here/SmtpServer/mailboxes.txt" >/dev/null 2>&1 &)
if ! pgrep -x mariadbd >/dev/null && ! pgrep -x mysqld >/dev/null; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --user=mysql --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -uroot -e "CREATE DATABASE IF NOT EXISTS verifier_test; CREATE USER IF NOT EXISTS 'verifier'@'%' IDENTIFIED BY 'verifier'; GRANT ALL ON *.* TO 'verifier'@'%'; FLUSH PRIVILEGES;"
