#!/usr/bin/env bash
# Stand-in for the company's A1 certificate: makes a test certificate (keyUsage digitalSignature) and installs it
# with its key into Mono's store for XDG_CONFIG_HOME=DIR.  Use: stubs/cert.sh DIR
set -e
dir=$(mkdir -p "$1" && cd "$1" && pwd)
export XDG_CONFIG_HOME=$dir
openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=EMPRESA TESTE:12345678000195" \
  -addext keyUsage=digitalSignature -keyout "$dir/cert.key" -out "$dir/cert.pem" 2>/dev/null
openssl pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -passout pass:1234 \
  -inkey "$dir/cert.key" -in "$dir/cert.pem" -out "$dir/cert.pfx"
certmgr -add -c -p 1234 My "$dir/cert.pfx" >/dev/null
certmgr -importKey -c -p 1234 My "$dir/cert.pfx" >/dev/null
ln -sfn My "$dir/.mono/certs/MY"
