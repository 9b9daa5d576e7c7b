#!/bin/bash
# Starts the photo service stand-in on 127.0.0.1 (port: first argument, default 8088), then the
# program on the current X display, reaching the stand-in through http_proxy and the browser
# stand-in on PATH. The stand-in is stopped when the program ends. flickr.ini is read and written
# in the current folder.
stubs=$(cd "$(dirname "$0")" && pwd)
port=${1:-8088}
mono "$stubs/PhotoService/bin/Debug/net48/PhotoService.exe" "$port" &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
PATH="$stubs:$PATH" http_proxy="http://127.0.0.1:$port" mono "$stubs/../src/bin/Debug/net48/flickrMobile.exe"
