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
# Mono's store hands the key to BoringSSL with each number padded to its full length, and BoringSSL refuses
# a padded one: a key whose d, dP, dQ or qInv is a byte short (OpenSSL makes one now and then) is lost, the
# certificate is left without it. Such a key is made anew.
while :; do
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$CN/O=SmartBudget" \
        -keyout "$tmp/key.pem" -out "$tmp/cert.pem" 2>/dev/null
    openssl rsa -in "$tmp/key.pem" -traditional 2>/dev/null | openssl asn1parse \
        | awk -F: '/INTEGER/ { printf "%d ", length($NF) }' | grep -qx '2 512 6 512 256 256 256 256 256 ' && break
done
openssl x509 -in "$tmp/cert.pem" -outform der -out "$tmp/cert.cer"
# Mono reads PKCS#12 with the older algorithms only (3DES, SHA-1 MAC).
openssl pkcs12 -export -in "$tmp/cert.pem" -inkey "$tmp/key.pem" -name "$CN" -passout pass:test \
    -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out "$tmp/cert.p12"
certmgr -add -c -p test My "$tmp/cert.p12" >/dev/null
certmgr -add -c Trust "$tmp/cert.cer" >/dev/null
echo "The certificate \"$CN\" is in the user's store My (with its key) and in Trust."
