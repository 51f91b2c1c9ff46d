#!/usr/bin/env bash
# Sourced by test.sh and example.sh: installs Debian's packages when missing and starts the
# services that the library reaches.
need=()
command -v mono >/dev/null || need+=(mono-complete)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
