-- Loads the project's schema in order: psql -v ON_ERROR_STOP=1 -f load.sql (from this folder).
-- Each stored procedure the library calls is a PostgreSQL function of the same name (see README).
\ir geography.sql
\ir settings.sql
\ir security.sql
\ir currency.sql
\ir customers.sql
\ir membership.sql
\ir catalog.sql
\ir accounting.sql
\ir orders.sql
\ir cart.sql
