#!/usr/bin/env bash
# Builds the solution, starts the SQL Server stand-in on 127.0.0.1:1433 on a fresh data file with
# the schema and the sample data, runs the given command, stops the stand-in by its PID and exits
# with the command's exit code.
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
dotnet build "$root/IconFinder.slnx"
data=$(mktemp -d)/stand-in.db
dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" 1433 "$data" "$root/src/Schema.sql" "$root/stubs/SqlServer/SampleData.sql" &
pid=$!
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.2; done
kill -0 $pid
set +e
"$@"
status=$?
kill $pid
exit $status
