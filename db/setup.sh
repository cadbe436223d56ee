#!/bin/bash
# Sets up the Firebird 3 database of Babilon.Szerver on this machine (run as root, non-interactive):
#  - starts the Debian firebird3.0 server on 127.0.0.1:3050 if it is not listening,
#  - creates the database at the path given as argument (default below) from db/babilon-schema.sql,
#  - creates the users the code logs in with and gives them the grants the server needs,
#  - sets the SYSDBA password to the first one FormSzerver._updateDatabase tries.
# An existing database file is left as it is (only the users and grants are set again).
set -e
DB="${1:-/var/lib/firebird/3.0/data/babilon.fdb}"
HERE="$(cd "$(dirname "$0")" && pwd)"
PWFILE=/etc/firebird/3.0/SYSDBA.password

# The logins as written in the code:
SYSDBA_PW='<SYSDBA_PASSWORD_1>'   # FormSzerver._updateDatabase, first SYSDBA attempt
BABILON_PW='<DB_PASSWORD>'        # FormSzerver._connectToDatabase, user BABILON
DEV_USER='<DB_USER>'              # ProjectDevice.cs:622
DEV_PW='<DB_PASSWORD>'

listening() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }
if ! listening; then
    service firebird3.0 start >/dev/null
    for i in $(seq 1 60); do listening && break; sleep 0.5; done
    listening || { echo "setup.sh: firebird3.0 does not listen on 127.0.0.1:3050" >&2; exit 1; }
fi

isql() { isql-fb -q -b -user SYSDBA -password "$PW" "$@"; }

# The SYSDBA password now in force: the code's one, or the one Debian keeps in $PWFILE.
CANDIDATES=("$SYSDBA_PW")
if [ -r "$PWFILE" ]; then CANDIDATES+=("$(. "$PWFILE"; echo "$ISC_PASSWORD")"); fi

if [ ! -e "$DB" ]; then
    mkdir -p "$(dirname "$DB")"
    chown firebird:firebird "$(dirname "$DB")" 2>/dev/null || true
    OK=
    for PW in "${CANDIDATES[@]}"; do
        # The script's first statement creates the database; point it at $DB.
        if sed "s|^CREATE DATABASE '[^']*'|CREATE DATABASE '127.0.0.1:$DB'|" "$HERE/babilon-schema.sql" \
            | isql-fb -q -b -user SYSDBA -password "$PW" 2>/tmp/babilon-setup.err; then OK=1; break; fi
        # A wrong password leaves no file; any other error is the script's.
        if [ -e "$DB" ]; then cat /tmp/babilon-setup.err >&2; exit 1; fi
    done
    [ -n "$OK" ] || { cat /tmp/babilon-setup.err >&2; exit 1; }
else
    OK=
    for PW in "${CANDIDATES[@]}"; do
        if echo 'select 1 from rdb$database;' | isql "127.0.0.1:$DB" >/dev/null 2>&1; then OK=1; break; fi
    done
    [ -n "$OK" ] || { echo "setup.sh: no SYSDBA password works" >&2; exit 1; }
fi

# Users, and the grants for them on every object of the database. The server creates tables,
# generators and triggers per device at run time, and its upgrade steps create and alter objects:
# a DDL trigger gives the grants on those as they are created.
isql "127.0.0.1:$DB" <<SQL
CREATE OR ALTER USER BABILON PASSWORD '$BABILON_PW';
CREATE OR ALTER USER "$DEV_USER" PASSWORD '$DEV_PW';
COMMIT;
SET TERM ^ ;
EXECUTE BLOCK AS
DECLARE N VARCHAR(63);
DECLARE U VARCHAR(70);
BEGIN
  FOR SELECT TRIM(SEC\$USER_NAME) FROM SEC\$USERS WHERE SEC\$USER_NAME IN ('BABILON', '$DEV_USER') INTO :U DO
  BEGIN
    U = '"' || U || '"';
    FOR SELECT TRIM(RDB\$RELATION_NAME) FROM RDB\$RELATIONS WHERE COALESCE(RDB\$SYSTEM_FLAG, 0) = 0 INTO :N DO
      EXECUTE STATEMENT 'GRANT ALL ON "' || N || '" TO ' || U || ' WITH GRANT OPTION';
    FOR SELECT TRIM(RDB\$PROCEDURE_NAME) FROM RDB\$PROCEDURES WHERE COALESCE(RDB\$SYSTEM_FLAG, 0) = 0 INTO :N DO
      EXECUTE STATEMENT 'GRANT EXECUTE ON PROCEDURE "' || N || '" TO ' || U || ' WITH GRANT OPTION';
    FOR SELECT TRIM(RDB\$GENERATOR_NAME) FROM RDB\$GENERATORS WHERE COALESCE(RDB\$SYSTEM_FLAG, 0) = 0 INTO :N DO
      EXECUTE STATEMENT 'GRANT USAGE ON GENERATOR "' || N || '" TO ' || U || ' WITH GRANT OPTION';
    FOR SELECT TRIM(RDB\$EXCEPTION_NAME) FROM RDB\$EXCEPTIONS WHERE COALESCE(RDB\$SYSTEM_FLAG, 0) = 0 INTO :N DO
      EXECUTE STATEMENT 'GRANT USAGE ON EXCEPTION "' || N || '" TO ' || U || ' WITH GRANT OPTION';
    FOR SELECT T FROM (SELECT 'TABLE' T FROM RDB\$DATABASE UNION ALL SELECT 'VIEW' FROM RDB\$DATABASE
        UNION ALL SELECT 'PROCEDURE' FROM RDB\$DATABASE UNION ALL SELECT 'GENERATOR' FROM RDB\$DATABASE
        UNION ALL SELECT 'DOMAIN' FROM RDB\$DATABASE UNION ALL SELECT 'EXCEPTION' FROM RDB\$DATABASE) INTO :N DO
    BEGIN
      EXECUTE STATEMENT 'GRANT CREATE ' || N || ' TO USER ' || U;
      EXECUTE STATEMENT 'GRANT ALTER ANY ' || N || ' TO USER ' || U;
      EXECUTE STATEMENT 'GRANT DROP ANY ' || N || ' TO USER ' || U;
    END
  END
END^
CREATE OR ALTER TRIGGER JOGOK_DDL ACTIVE AFTER CREATE TABLE OR CREATE SEQUENCE OR CREATE PROCEDURE OR CREATE VIEW
AS
DECLARE N VARCHAR(100);
BEGIN
  /* What the programs create later (the upgrade steps, the per-device tables) gets the same grants
     in the creating transaction, so that both users, and their open connections, can use it at once. */
  N = DECODE(RDB\$GET_CONTEXT('DDL_TRIGGER', 'OBJECT_TYPE'), 'SEQUENCE', 'USAGE ON GENERATOR', 'PROCEDURE', 'EXECUTE ON PROCEDURE', 'ALL ON')
    || ' "' || RDB\$GET_CONTEXT('DDL_TRIGGER', 'OBJECT_NAME') || '" TO ';
  EXECUTE STATEMENT 'GRANT ' || N || '"BABILON" WITH GRANT OPTION';
  EXECUTE STATEMENT 'GRANT ' || N || '"$DEV_USER" WITH GRANT OPTION';
END^
SET TERM ; ^
COMMIT;
ALTER USER SYSDBA PASSWORD '$SYSDBA_PW';
COMMIT;
SQL

# Keep Debian's copy of the SYSDBA password in step with the security database.
if [ -w "$PWFILE" ]; then sed -i "s|^ISC_PASSWORD=.*|ISC_PASSWORD=\"$SYSDBA_PW\"|" "$PWFILE"; fi
echo "setup.sh: database ready at 127.0.0.1:$DB"
