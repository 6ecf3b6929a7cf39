-- Stand-in for the part of an older PostgreSQL server that PostgreSQL 15 no longer has:
-- information_schema._pg_keysequal, called by the foreign-key query of Npgsql_Handler.ComputeSchema.
-- True when both arrays hold the same elements. Apply it as a superuser to each database read.
CREATE OR REPLACE FUNCTION information_schema._pg_keysequal(smallint[], smallint[]) RETURNS boolean
    LANGUAGE sql IMMUTABLE
    AS 'SELECT $1 <@ $2 AND $2 <@ $1';
