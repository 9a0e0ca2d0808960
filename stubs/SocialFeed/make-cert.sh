#!/usr/bin/env bash
# Certificate of the social network's stand-in (stubs/SocialFeed): a local CA, a server certificate
# for the social hosts it stands in for, OUTDIR/socialfeed.pfx (no password) for it, and the CA made
# trusted for Mono on this machine, for the current user: Mono's default TLS code (btls) reads the
# user's ~/.config/.mono/new-certs/Trust, where each CA file is named by its subject's hash. The PFX
# uses the older algorithms Mono can read.
# Usage: stubs/SocialFeed/make-cert.sh OUTDIR
set -e
OUT="${1:?usage: make-cert.sh OUTDIR}"
mkdir -p "$OUT"
cd "$OUT"
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Back end test CA $(pwd | md5sum | cut -c1-8)" \
  -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
  -keyout ca.key -out ca.crt 2>/dev/null
openssl req -newkey rsa:2048 -nodes -subj "/CN=graph.instagram.com" -keyout socialfeed.key -out socialfeed.csr 2>/dev/null
printf 'subjectAltName=DNS:graph.instagram.com,DNS:scontent.cdninstagram.com,DNS:*.cdninstagram.com\nextendedKeyUsage=serverAuth\nbasicConstraints=CA:FALSE\n' > socialfeed.ext
openssl x509 -req -in socialfeed.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile socialfeed.ext -out socialfeed.crt 2>/dev/null
openssl pkcs12 -export -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -inkey socialfeed.key -in socialfeed.crt -certfile ca.crt -out socialfeed.pfx
mkdir -p ~/.config/.mono/new-certs/Trust
cp ca.crt ~/.config/.mono/new-certs/Trust/"$(openssl x509 -hash -noout -in ca.crt)".0
