#!/usr/bin/env bash
# Makes the test signing certificate "SmartBudget Test" (RSA 2048, self-signed, 10 years) and puts it
# with its private key into the current user's Mono certificate store "My" (~/.config/.mono), and the
# certificate alone into "Trust", so that a check of the signer's certificate trusts it. The key lives
# only in the store: the files made on the way are removed. The database's setting NASTR_EDS_KEYID
# (db/crypto.sql) names this certificate. Does nothing when the store already holds it.
set -euo pipefail
CN="SmartBudget Test"

for p in openssl mono-devel; do
    dpkg -s "$p" >/dev/null 2>&1 || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssl mono-devel >/dev/null; break; }
done
if certmgr -list -c My 2>/dev/null | grep "CN=$CN" >/dev/null; then
    echo "The store already holds the certificate \"$CN\"."
    exit 0
fi

tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$CN/O=SmartBudget" \
    -keyout "$tmp/key.pem" -out "$tmp/cert.pem" 2>/dev/null
openssl x509 -in "$tmp/cert.pem" -outform der -out "$tmp/cert.cer"
# Mono reads PKCS#12 with the older algorithms only (3DES, SHA-1 MAC).
openssl pkcs12 -export -in "$tmp/cert.pem" -inkey "$tmp/key.pem" -name "$CN" -passout pass:test \
    -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out "$tmp/cert.p12"
certmgr -add -c -p test My "$tmp/cert.p12" >/dev/null
certmgr -add -c Trust "$tmp/cert.cer" >/dev/null
echo "The certificate \"$CN\" is in the user's store My (with its key) and in Trust."
