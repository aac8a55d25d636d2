#!/bin/bash
# Builds everything, starts MariaDB and the SQL Server stand-in, creates the test database from CreateDB.sql with
# stubs/sqlcmd, and runs the tests; ends with "N passed, N failed".
cd "$(dirname "$0")"
export MONO_IOMAP=all PATH="$PWD/stubs/sqlcmd:$PATH"
stubs/scripts/services.sh || { echo "0 passed, 1 failed"; exit 1; }
mariadb -e "DROP DATABASE IF EXISTS raldarel_test"
for d in $(mariadb -N -e "SHOW DATABASES LIKE 'rr\\_inst\\_%'"); do mariadb -e "DROP DATABASE \`$d\`"; done
sqlcmd -E -S localhost -v DatabaseName="raldarel_test" -i InstRENBELIX/CreateDB.sql -b && sqlcmd -E -S localhost -d raldarel_test -i InstRENBELIX/CreateDemoStore.sql -b || { echo "0 passed, 1 failed"; exit 1; }
out=$(mktemp)
dotnet test RaldaRel.slnx 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
stubs/scripts/services.sh stop
line=$(grep -E "(Passed|Failed)! +- +Failed: +[0-9]+, +Passed: +[0-9]+" "$out" | tail -1)
failed=$(echo "$line" | sed -E 's/.*Failed: +([0-9]+),.*/\1/')
passed=$(echo "$line" | sed -E 's/.*Passed: +([0-9]+),.*/\1/')
rm -f "$out"
if [ -z "$line" ]; then passed=0; failed=1; fi
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
