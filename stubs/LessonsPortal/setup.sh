#!/usr/bin/env bash
# Setup of the lessons portal replacement (run as root, idempotent): a self-signed certificate for
# lessons-portal.example, made once and trusted by the system, and the name mapped to this machine.
set -e
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$here/cert"
if [ ! -f "$here/cert/portal.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=lessons-portal.example" \
    -addext "subjectAltName=DNS:lessons-portal.example" \
    -keyout "$here/cert/portal.key" -out "$here/cert/portal.crt" 2>/dev/null
fi
if ! cmp -s "$here/cert/portal.crt" /usr/local/share/ca-certificates/lessons-portal.crt; then
  cp "$here/cert/portal.crt" /usr/local/share/ca-certificates/lessons-portal.crt
  update-ca-certificates >/dev/null
fi
grep -q "lessons-portal.example" /etc/hosts || echo "127.0.0.1 lessons-portal.example" >> /etc/hosts
