#!/bin/sh
# Lays the example site out in the folder given (run.sh and the tests both use it; bin/ is theirs): the pages, the
# framework's pageBase.js and mime.types, the panels' views that ship with GARRATIA.Web, and App_Data for the error log.
# Usage: sh examples/Web/layout.sh SITE
set -e
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
SITE=$1
mkdir -p "$SITE/Controls" "$SITE/App_Data"
cp -r "$ROOT/examples/Web/." "$SITE/"
rm -f "$SITE/run.sh" "$SITE/layout.sh"
cp "$ROOT/003_Framework/src/OBVITIX/AspxCommon/pageBase.js" "$SITE/Scripts/"
cp "$ROOT/003_Framework/src/OBVITIX/AspxCommon/mime.types" "$SITE/"
cp "$ROOT/007_archive/src/OBVITIX/Web/Controls/OverlayPanel.ascx" "$ROOT/007_archive/src/OBVITIX/Web/Controls/PopupPanel.ascx" "$SITE/Controls/"
