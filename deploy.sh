#!/bin/bash
# Builds the installer and the web application and lays them out as deployed: deploy/install (InstRENBELIX.exe,
# its libraries, CreateDB.sql, CreateDemoStore.sql) beside deploy/web (web.config, RENBELIX.config.demo, bin/).
cd "$(dirname "$0")"
set -e
dotnet build InstRENBELIX/InstRENBELIX.csproj -c Release -v q -nologo >/dev/null
rm -rf deploy && mkdir -p deploy/install deploy/web/bin
cp InstRENBELIX/bin/Release/net48/* deploy/install/
cp -r web/. deploy/web/
cp InstRENBELIX/bin/Release/net48/*.dll deploy/web/bin/
echo "deploy/install and deploy/web are ready"
