-- Part of a stand-in for SQL Server used for tests and the example: functions and operators
-- that let the T-SQL of EF6's SQL Server generator (after SqlServerStandIn's rewrite) run on PostgreSQL.

-- bit columns are boolean here; EF compares them with 1 and 0.
CREATE OR REPLACE FUNCTION standin_bool_eq_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = ($2 <> 0)';
CREATE OR REPLACE FUNCTION standin_int_eq_bool(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT ($1 <> 0) = $2';
CREATE OR REPLACE FUNCTION standin_bool_ne_int(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> ($2 <> 0)';
CREATE OR REPLACE FUNCTION standin_int_ne_bool(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT ($1 <> 0) <> $2';
DO $$ BEGIN
  CREATE OPERATOR = (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = standin_bool_eq_int, COMMUTATOR = =, NEGATOR = <>);
  CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = standin_int_eq_bool, COMMUTATOR = =, NEGATOR = <>);
  CREATE OPERATOR <> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = standin_bool_ne_int, COMMUTATOR = <>, NEGATOR = =);
  CREATE OPERATOR <> (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = standin_int_ne_bool, COMMUTATOR = <>, NEGATOR = =);
  -- string concatenation with +
  CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL;
END $$;

CREATE OR REPLACE FUNCTION len(text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim($1))';
CREATE OR REPLACE FUNCTION charindex(text, text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT strpos($2, $1)';
CREATE OR REPLACE FUNCTION charindex(text, text, integer) RETURNS integer LANGUAGE sql IMMUTABLE AS
  'SELECT CASE WHEN strpos(substr($2, greatest($3, 1)), $1) = 0 THEN 0 ELSE strpos(substr($2, greatest($3, 1)), $1) + greatest($3, 1) - 1 END';
CREATE OR REPLACE FUNCTION round(double precision, integer) RETURNS double precision LANGUAGE sql IMMUTABLE AS 'SELECT round($1::numeric, $2)::double precision';
CREATE OR REPLACE FUNCTION newid() RETURNS uuid LANGUAGE sql AS 'SELECT gen_random_uuid()';
CREATE OR REPLACE FUNCTION sysdatetime() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT localtimestamp';
CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT localtimestamp';
CREATE OR REPLACE FUNCTION sysutcdatetime() RETURNS timestamp LANGUAGE sql STABLE AS $$SELECT now() AT TIME ZONE 'UTC'$$;
CREATE OR REPLACE FUNCTION getutcdate() RETURNS timestamp LANGUAGE sql STABLE AS $$SELECT now() AT TIME ZONE 'UTC'$$;
CREATE OR REPLACE FUNCTION sysdatetimeoffset() RETURNS timestamptz LANGUAGE sql STABLE AS 'SELECT now()';

-- DATEADD/DATEDIFF/DATEPART: the rewrite passes the date part as a string, e.g. dateadd('minute', 5, x).
CREATE OR REPLACE FUNCTION dateadd(text, double precision, timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
  SELECT $3 + trunc($2) * CASE lower($1)
    WHEN 'quarter' THEN interval '3 months' WHEN 'dayofyear' THEN interval '1 day' WHEN 'weekday' THEN interval '1 day'
    WHEN 'nanosecond' THEN interval '0 seconds' ELSE ('1 ' || $1)::interval END $$;
CREATE OR REPLACE FUNCTION datediff(text, timestamp, timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
  SELECT (CASE lower($1)
    WHEN 'year' THEN date_part('year', $3) - date_part('year', $2)
    WHEN 'quarter' THEN (date_part('year', $3) - date_part('year', $2)) * 4 + date_part('quarter', $3) - date_part('quarter', $2)
    WHEN 'month' THEN (date_part('year', $3) - date_part('year', $2)) * 12 + date_part('month', $3) - date_part('month', $2)
    WHEN 'week' THEN (($3::date - date_part('dow', $3)::int) - ($2::date - date_part('dow', $2)::int)) / 7
    WHEN 'hour' THEN date_part('epoch', date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600
    WHEN 'minute' THEN date_part('epoch', date_trunc('minute', $3) - date_trunc('minute', $2)) / 60
    WHEN 'second' THEN date_part('epoch', date_trunc('second', $3) - date_trunc('second', $2))
    WHEN 'millisecond' THEN date_part('epoch', date_trunc('milliseconds', $3) - date_trunc('milliseconds', $2)) * 1000
    WHEN 'microsecond' THEN date_part('epoch', $3 - $2) * 1000000
    ELSE $3::date - $2::date END)::integer $$;
CREATE OR REPLACE FUNCTION datepart(text, timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
  SELECT (CASE lower($1)
    WHEN 'dayofyear' THEN date_part('doy', $2) WHEN 'weekday' THEN date_part('dow', $2) + 1
    WHEN 'millisecond' THEN floor(date_part('milliseconds', $2))::int % 1000
    WHEN 'microsecond' THEN floor(date_part('microseconds', $2))::int % 1000000
    WHEN 'nanosecond' THEN (floor(date_part('microseconds', $2))::int % 1000000) * 1000
    ELSE floor(date_part(lower($1), $2)) END)::integer $$;
