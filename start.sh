#!/usr/bin/env bash
# Builds the game. (The Player and the server stand-in that this script will start are not written yet.)
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ElriVex.sln
