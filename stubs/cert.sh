#!/usr/bin/env bash
# Stand-in for the company's A1 certificate: makes a test certificate (keyUsage digitalSignature) and installs it
# with its key into Mono's store for XDG_CONFIG_HOME=DIR.  Use: stubs/cert.sh DIR
set -e
dir=$(mkdir -p "$1" && cd "$1" && pwd)
export XDG_CONFIG_HOME=$dir
# Mono loads an RSA key whose d or CRT parts are shorter than full length as incomplete: take a key without them
until openssl genrsa -out "$dir/cert.key" 2048 2>/dev/null && openssl rsa -traditional -in "$dir/cert.key" -outform DER 2>/dev/null |
  openssl asn1parse -inform DER | awk -F: '/INTEGER/{printf "%d ", length($NF)}' | grep -qx "2 512 6 512 256 256 256 256 256 "; do :; done
openssl req -x509 -new -key "$dir/cert.key" -days 365 -subj "/C=BR/O=ICP-Brasil/OU=Certificado PJ A1/CN=EMPRESA TESTE:12345678000195" \
  -addext keyUsage=digitalSignature -out "$dir/cert.pem"
openssl pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -passout pass:1234 \
  -inkey "$dir/cert.key" -in "$dir/cert.pem" -out "$dir/cert.pfx"
certmgr -add -c -p 1234 My "$dir/cert.pfx" >/dev/null
certmgr -importKey -c -p 1234 My "$dir/cert.pfx" >/dev/null
ln -sfn My "$dir/.mono/certs/MY"
