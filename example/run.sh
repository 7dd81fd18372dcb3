#!/usr/bin/env bash
# Builds everything, then starts the identity server and Elasticsearch stand-ins and the example
# service on 127.0.0.1; stopping the example (Ctrl+C) stops the stand-ins too.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build
trap 'kill $(jobs -p) 2>/dev/null' EXIT
(cd stubs/IdentityServer && exec dotnet bin/Debug/net10.0/IdentityServer.dll) &
(cd stubs/Elasticsearch && exec dotnet bin/Debug/net10.0/Elasticsearch.dll) &
sleep 3
cd example && dotnet bin/Debug/net10.0/Example.dll
