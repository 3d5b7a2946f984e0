#!/usr/bin/env bash
# Starts the program: the backend stand-in on loopback and the device stand-in running the app,
# pointed at each other. Type the device's commands (tap, type, back, ... ; help lists them).
# The backend's lines, the SMS with the activation code among them, are shown with "[backend]".
set -euo pipefail
cd "$(dirname "$0")"
PORT="${TAXIAPP_PORT:-5080}"
DATA="${TAXIAPP_DATA:-$HOME/.taxiapp-device}"
dotnet build stubs/Device -v quiet -nologo >/dev/null
dotnet build stubs/Backend -v quiet -nologo >/dev/null
dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll --urls "http://127.0.0.1:$PORT" 2>&1 | sed -u 's/^/[backend] /' &
trap 'kill %1 2>/dev/null || true; pkill -f "Backend.dll --urls http://127.0.0.1:$PORT" || true' EXIT
sleep 2
dotnet stubs/Device/bin/Debug/net10.0/Device.dll --data "$DATA" --backend "http://127.0.0.1:$PORT" --gps "${TAXIAPP_GPS:-55.7100,9.5400}" "$@"
