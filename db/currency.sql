-- Currency engine: currency, payment method and point types, bonuses, point adjustments and the
-- account transactions read from them. Codes are matched without regard to case, as SQL Server's
-- default collation does. An adjustment's comment and history type live on its account history
-- row (membership's accounthistory and accounthistorytype tables): the functions that read them
-- are plpgsql so that the load order does not matter.

-- ---- Currency types ----------------------------------------------------------------------------

CREATE TABLE currencytype (
    currencytypeid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255),
    exchangerate numeric(19, 4) NOT NULL,
    exchangeratedate timestamp NOT NULL
);
CREATE UNIQUE INDEX currencytype_code ON currencytype (lower(code));

-- The program's own currency (CurrencyType.DOLLARS), which the primary point type is counted in.
INSERT INTO currencytype (code, name, descr, exchangerate, exchangeratedate)
VALUES ('USD', 'US Dollar', 'United States dollar', 1, '2000-01-01');

CREATE FUNCTION savenewcurrencytype(code varchar, name varchar, descr varchar, exchangerate numeric,
    exchangeratedate timestamp, OUT currencytypeid int4)
LANGUAGE sql AS $$
    INSERT INTO currencytype (code, name, descr, exchangerate, exchangeratedate)
    VALUES (savenewcurrencytype.code, savenewcurrencytype.name, savenewcurrencytype.descr,
        savenewcurrencytype.exchangerate, savenewcurrencytype.exchangeratedate)
    RETURNING currencytype.currencytypeid
$$;

CREATE FUNCTION saveexistingcurrencytype(currencytypeid int4, code varchar, name varchar, descr varchar,
    exchangerate numeric, exchangeratedate timestamp) RETURNS void
LANGUAGE sql AS $$
    UPDATE currencytype SET code = saveexistingcurrencytype.code, name = saveexistingcurrencytype.name,
        descr = saveexistingcurrencytype.descr, exchangerate = saveexistingcurrencytype.exchangerate,
        exchangeratedate = saveexistingcurrencytype.exchangeratedate
    WHERE currencytype.currencytypeid = saveexistingcurrencytype.currencytypeid
$$;

CREATE FUNCTION getcurrencytype(currencytypeid int4) RETURNS SETOF currencytype
LANGUAGE sql STABLE AS $$
    SELECT * FROM currencytype c WHERE c.currencytypeid = getcurrencytype.currencytypeid
$$;

CREATE FUNCTION getcurrencytypebycode(code varchar) RETURNS SETOF currencytype
LANGUAGE sql STABLE AS $$
    SELECT * FROM currencytype c WHERE lower(c.code) = lower(getcurrencytypebycode.code)
$$;

CREATE FUNCTION getcurrencytypelistall() RETURNS SETOF currencytype
LANGUAGE sql STABLE AS $$
    SELECT * FROM currencytype c ORDER BY c.name
$$;

-- ---- Payment method types ----------------------------------------------------------------------

CREATE TABLE paymentmethodtype (
    paymentmethodtypeid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255)
);
CREATE UNIQUE INDEX paymentmethodtype_code ON paymentmethodtype (lower(code));

-- The payment methods the library names (PaymentMethodType.CREDITCARD and POINTS).
INSERT INTO paymentmethodtype (code, name, descr) VALUES
    ('CREDIT', 'Credit card', 'Paid by credit card'),
    ('POINTS', 'Points', 'Paid with points');

CREATE FUNCTION savenewpaymentmethodtype(code varchar, name varchar, descr varchar, OUT paymentmethodtypeid int4)
LANGUAGE sql AS $$
    INSERT INTO paymentmethodtype (code, name, descr)
    VALUES (savenewpaymentmethodtype.code, savenewpaymentmethodtype.name, savenewpaymentmethodtype.descr)
    RETURNING paymentmethodtype.paymentmethodtypeid
$$;

CREATE FUNCTION saveexistingpaymentmethodtype(paymentmethodtypeid int4, code varchar, name varchar,
    descr varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE paymentmethodtype SET code = saveexistingpaymentmethodtype.code,
        name = saveexistingpaymentmethodtype.name, descr = saveexistingpaymentmethodtype.descr
    WHERE paymentmethodtype.paymentmethodtypeid = saveexistingpaymentmethodtype.paymentmethodtypeid
$$;

CREATE FUNCTION getpaymentmethodtype(paymentmethodtypeid int4) RETURNS SETOF paymentmethodtype
LANGUAGE sql STABLE AS $$
    SELECT * FROM paymentmethodtype p WHERE p.paymentmethodtypeid = getpaymentmethodtype.paymentmethodtypeid
$$;

CREATE FUNCTION getpaymentmethodtypebycode(code varchar) RETURNS SETOF paymentmethodtype
LANGUAGE sql STABLE AS $$
    SELECT * FROM paymentmethodtype p WHERE lower(p.code) = lower(getpaymentmethodtypebycode.code)
$$;

CREATE FUNCTION getpaymentmethodtypelistall() RETURNS SETOF paymentmethodtype
LANGUAGE sql STABLE AS $$
    SELECT * FROM paymentmethodtype p ORDER BY p.name
$$;

-- ---- Point types -------------------------------------------------------------------------------

CREATE TABLE pointtype (
    pointtypeid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255) NOT NULL,
    weight int4 NOT NULL,
    durationdays int4 NOT NULL DEFAULT 0,
    expireddt timestamp NOT NULL,
    conversionratio numeric(19, 4) NOT NULL,
    currencytypeid int4 NOT NULL REFERENCES currencytype
);
CREATE UNIQUE INDEX pointtype_code ON pointtype (lower(code));

-- The point type that transfers and consolidations move (AccountManager, "Primary").
INSERT INTO pointtype (code, name, descr, weight, durationdays, expireddt, conversionratio, currencytypeid)
SELECT 'Primary', 'Primary points', 'The points members earn and redeem', 1, 0, '9999-12-31', 1, c.currencytypeid
FROM currencytype c WHERE c.code = 'USD';

CREATE FUNCTION savenewpointtype(code varchar, name varchar, descr varchar, weight int4, durationdays int4,
    expireddt timestamp, conversionratio numeric, currencytypeid int4, OUT pointtypeid int4)
LANGUAGE sql AS $$
    INSERT INTO pointtype (code, name, descr, weight, durationdays, expireddt, conversionratio, currencytypeid)
    VALUES (savenewpointtype.code, savenewpointtype.name, savenewpointtype.descr, savenewpointtype.weight,
        savenewpointtype.durationdays, savenewpointtype.expireddt, savenewpointtype.conversionratio,
        savenewpointtype.currencytypeid)
    RETURNING pointtype.pointtypeid
$$;

CREATE FUNCTION saveexistingpointtype(pointtypeid int4, code varchar, name varchar, descr varchar, weight int4,
    durationdays int4, expireddt timestamp, conversionratio numeric, currencytypeid int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE pointtype SET code = saveexistingpointtype.code, name = saveexistingpointtype.name,
        descr = saveexistingpointtype.descr, weight = saveexistingpointtype.weight,
        durationdays = saveexistingpointtype.durationdays, expireddt = saveexistingpointtype.expireddt,
        conversionratio = saveexistingpointtype.conversionratio,
        currencytypeid = saveexistingpointtype.currencytypeid
    WHERE pointtype.pointtypeid = saveexistingpointtype.pointtypeid
$$;

CREATE FUNCTION getpointtype(pointtypeid int4) RETURNS SETOF pointtype
LANGUAGE sql STABLE AS $$
    SELECT * FROM pointtype p WHERE p.pointtypeid = getpointtype.pointtypeid
$$;

CREATE FUNCTION getpointtypelist() RETURNS SETOF pointtype
LANGUAGE sql STABLE AS $$
    SELECT * FROM pointtype p ORDER BY p.weight, p.name
$$;

-- The id of a point type code; an unknown code is an error, as a foreign key would give.
CREATE FUNCTION pointtypeidbycode(code varchar) RETURNS int4
LANGUAGE plpgsql STABLE AS $$
DECLARE id int4;
BEGIN
    SELECT p.pointtypeid INTO id FROM pointtype p WHERE lower(p.code) = lower(pointtypeidbycode.code);
    IF id IS NULL THEN
        RAISE EXCEPTION 'Point type % does not exist.', pointtypeidbycode.code;
    END IF;
    RETURN id;
END
$$;

-- ---- Bonuses -----------------------------------------------------------------------------------

CREATE TABLE bonus (
    bonusid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    descr varchar(250) NOT NULL,
    bonuspoints int4 NOT NULL,
    pointtypeid int4 NOT NULL REFERENCES pointtype
);
CREATE UNIQUE INDEX bonus_code ON bonus (lower(code));

-- A bonus row as Bonus.SetValues reads it.
CREATE VIEW bonusrow AS
    SELECT b.bonusid, b.code, b.descr, b.bonuspoints, b.pointtypeid, p.code AS pointtypecode,
           p.name AS pointtypename
    FROM bonus b JOIN pointtype p ON p.pointtypeid = b.pointtypeid;

CREATE FUNCTION savenewbonus(code varchar, descr varchar, bonuspoints int4, pointtypecode varchar,
    OUT bonusid int4)
LANGUAGE sql AS $$
    INSERT INTO bonus (code, descr, bonuspoints, pointtypeid)
    VALUES (savenewbonus.code, savenewbonus.descr, savenewbonus.bonuspoints,
        pointtypeidbycode(savenewbonus.pointtypecode))
    RETURNING bonus.bonusid
$$;

CREATE FUNCTION saveexistingbonus(bonusid int4, code varchar, descr varchar, bonuspoints int4,
    pointtypecode varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE bonus SET code = saveexistingbonus.code, descr = saveexistingbonus.descr,
        bonuspoints = saveexistingbonus.bonuspoints, pointtypeid = pointtypeidbycode(saveexistingbonus.pointtypecode)
    WHERE bonus.bonusid = saveexistingbonus.bonusid
$$;

CREATE FUNCTION getbonus(bonusid int4) RETURNS SETOF bonusrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM bonusrow b WHERE b.bonusid = getbonus.bonusid
$$;

CREATE FUNCTION getbonuslistall() RETURNS SETOF bonusrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM bonusrow b ORDER BY b.code
$$;

-- ---- Adjustments -------------------------------------------------------------------------------

-- Points added to (or, when negative, taken from) an account. Account.LoadPoints counts their sum
-- as the account's adjusted points (GetAccountPoints, category "Adjusted").
CREATE TABLE adjustment (
    adjustmentid serial PRIMARY KEY,
    adjustmentdt timestamp NOT NULL,
    effectivedt timestamp NOT NULL,
    points numeric(19, 4) NOT NULL,
    sourcefile varchar(50),
    expireddt timestamp,
    accountid int4 NOT NULL,
    sourcecode varchar(1) NOT NULL,
    pointtypeid int4 NOT NULL REFERENCES pointtype,
    stmtbatchid int4,
    transferaccountid int4,
    importbatchid int4,
    merchantcode varchar(24),
    accounthistoryid int4,
    customerid int4
);
CREATE INDEX adjustment_account ON adjustment (accountid, adjustmentdt);

-- An adjustment row as Adjustment.SetValues reads it, with the comment and history type of its
-- account history row.
CREATE TYPE adjustmentrow AS (adjustmentid int4, adjustmentdt timestamp, effectivedt timestamp, points numeric,
    sourcefile varchar, expireddt timestamp, accountid int4, sourcecode varchar, sourceid int4,
    pointtypecode varchar, pointtypeid int4, stmtbatchid int4, transferaccountid int4, importbatchid int4,
    merchantcode varchar, merchantid int4, accounthistoryid int4, customerid int4, comment varchar,
    accounthistorytypecode varchar, accounthistorytypename varchar);

-- The adjustments of an account (or the one with the id), in date order, within the dates when
-- they are given.
CREATE FUNCTION adjustmentrows(adjustmentid int4, accountid int4, startdate timestamp, enddate timestamp)
RETURNS SETOF adjustmentrow
LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY
    SELECT a.adjustmentid, a.adjustmentdt, a.effectivedt, a.points, a.sourcefile, a.expireddt, a.accountid,
        a.sourcecode, s.sourceid, p.code, a.pointtypeid, a.stmtbatchid, a.transferaccountid, a.importbatchid,
        a.merchantcode, NULL::int4, a.accounthistoryid, a.customerid, h.comment::varchar, t.code::varchar,
        t.name::varchar
    FROM adjustment a
    JOIN pointtype p ON p.pointtypeid = a.pointtypeid
    LEFT JOIN accounthistory h ON h.accounthistoryid = a.accounthistoryid
    LEFT JOIN accounthistorytype t ON t.accounthistorytypeid = h.accounthistorytypeid
    -- Codes are not unique, so the first source with the code is taken and no row is repeated.
    LEFT JOIN LATERAL (SELECT * FROM source s WHERE lower(s.code) = lower(a.sourcecode) ORDER BY s.sourceid LIMIT 1) s ON true
    WHERE (adjustmentrows.adjustmentid IS NULL OR a.adjustmentid = adjustmentrows.adjustmentid)
      AND (adjustmentrows.accountid IS NULL OR a.accountid = adjustmentrows.accountid)
      AND (adjustmentrows.startdate IS NULL OR a.adjustmentdt >= adjustmentrows.startdate)
      AND (adjustmentrows.enddate IS NULL OR a.adjustmentdt <= adjustmentrows.enddate)
    ORDER BY a.adjustmentdt, a.adjustmentid;
END
$$;

CREATE FUNCTION getadjustment(adjustmentid int4) RETURNS SETOF adjustmentrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM adjustmentrows(getadjustment.adjustmentid, NULL, NULL, NULL)
$$;

CREATE FUNCTION getadjustmentlistbyaccount(accountid int4) RETURNS SETOF adjustmentrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM adjustmentrows(NULL, getadjustmentlistbyaccount.accountid, NULL, NULL)
$$;

CREATE FUNCTION getadjustmentlistbyaccountdaterange(accountid int4, adjuststartdate timestamp,
    adjustenddate timestamp) RETURNS SETOF adjustmentrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM adjustmentrows(NULL, getadjustmentlistbyaccountdaterange.accountid,
        getadjustmentlistbyaccountdaterange.adjuststartdate, getadjustmentlistbyaccountdaterange.adjustenddate)
$$;

CREATE FUNCTION savenewadjustment(adjustmentdt timestamp, effectivedt timestamp, points numeric,
    sourcefile varchar, expireddt timestamp, accountid int4, sourcecode varchar, pointtypecode varchar,
    stmtbatchid int4, transferaccountid int4, importbatchid int4, merchantcode varchar, accounthistoryid int4,
    customerid int4, OUT adjustmentid int4)
LANGUAGE sql AS $$
    INSERT INTO adjustment (adjustmentdt, effectivedt, points, sourcefile, expireddt, accountid, sourcecode,
        pointtypeid, stmtbatchid, transferaccountid, importbatchid, merchantcode, accounthistoryid, customerid)
    VALUES (savenewadjustment.adjustmentdt, savenewadjustment.effectivedt, savenewadjustment.points,
        savenewadjustment.sourcefile, savenewadjustment.expireddt, savenewadjustment.accountid,
        savenewadjustment.sourcecode, pointtypeidbycode(savenewadjustment.pointtypecode),
        savenewadjustment.stmtbatchid, savenewadjustment.transferaccountid, savenewadjustment.importbatchid,
        savenewadjustment.merchantcode, savenewadjustment.accounthistoryid, savenewadjustment.customerid)
    RETURNING adjustment.adjustmentid
$$;

CREATE FUNCTION saveexistingadjustment(adjustmentid int4, adjustmentdt timestamp, effectivedt timestamp,
    points numeric, sourcefile varchar, expireddt timestamp, accountid int4, sourcecode varchar,
    pointtypecode varchar, stmtbatchid int4, transferaccountid int4, importbatchid int4, merchantcode varchar,
    accounthistoryid int4, customerid int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE adjustment SET adjustmentdt = saveexistingadjustment.adjustmentdt,
        effectivedt = saveexistingadjustment.effectivedt, points = saveexistingadjustment.points,
        sourcefile = saveexistingadjustment.sourcefile, expireddt = saveexistingadjustment.expireddt,
        accountid = saveexistingadjustment.accountid, sourcecode = saveexistingadjustment.sourcecode,
        pointtypeid = pointtypeidbycode(saveexistingadjustment.pointtypecode),
        stmtbatchid = saveexistingadjustment.stmtbatchid,
        transferaccountid = saveexistingadjustment.transferaccountid,
        importbatchid = saveexistingadjustment.importbatchid, merchantcode = saveexistingadjustment.merchantcode,
        accounthistoryid = saveexistingadjustment.accounthistoryid, customerid = saveexistingadjustment.customerid
    WHERE adjustment.adjustmentid = saveexistingadjustment.adjustmentid
$$;

-- ---- Transactions ------------------------------------------------------------------------------

-- The point transactions of an account as VaultTransaction reads them: its adjustments, each with
-- its point type, history type (or "Adjustment") and comment, in date order.
CREATE FUNCTION gettransactionlistbyaccount(accountid int4)
RETURNS TABLE (transactiondt timestamp, pointtype varchar, transactiontype varchar, amount numeric,
    recordid int4, comment varchar)
LANGUAGE sql STABLE AS $$
    SELECT r.adjustmentdt, p.name, coalesce(r.accounthistorytypename, 'Adjustment'), r.points, r.adjustmentid,
        r.comment
    FROM adjustmentrows(NULL, gettransactionlistbyaccount.accountid, NULL, NULL) r
    JOIN pointtype p ON p.pointtypeid = r.pointtypeid
$$;

CREATE FUNCTION gettransactionlistbyaccountdaterange(accountid int4, transactionstartdate timestamp,
    transactionenddate timestamp)
RETURNS TABLE (transactiondt timestamp, pointtype varchar, transactiontype varchar, amount numeric,
    recordid int4, comment varchar)
LANGUAGE sql STABLE AS $$
    SELECT r.adjustmentdt, p.name, coalesce(r.accounthistorytypename, 'Adjustment'), r.points, r.adjustmentid,
        r.comment
    FROM adjustmentrows(NULL, gettransactionlistbyaccountdaterange.accountid,
        gettransactionlistbyaccountdaterange.transactionstartdate,
        gettransactionlistbyaccountdaterange.transactionenddate) r
    JOIN pointtype p ON p.pointtypeid = r.pointtypeid
$$;
