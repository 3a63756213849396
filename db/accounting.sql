-- Accounting: fee types, fees (by award and by air award), general ledger entry types and the
-- general ledger. Payment method, currency and point types are the currency engine's tables
-- (db/currency.sql) and sources the orders' (db/orders.sql): fees and ledger entries keep the
-- codes the library sends and read the ids back through those tables, in plpgsql so that the
-- load order does not matter. Codes are matched without regard to case, as SQL Server's default
-- collation does.

-- ---- Fee types ---------------------------------------------------------------------------------

CREATE TABLE feetype (
    feetypeid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255)
);
CREATE UNIQUE INDEX feetype_code ON feetype (lower(code));

-- The fee types the library names (Fees' rush-ship totals, FeeType.AGENCYSERVICEFEE).
INSERT INTO feetype (code, name, descr) VALUES
    ('RushShip', 'Rush shipping', 'Charge for rush shipping of an award'),
    ('AgencyService', 'Agency service', 'Agency service charge');

CREATE FUNCTION savenewfeetype(code varchar, name varchar, descr varchar, OUT feetypeid int4)
LANGUAGE sql AS $$
    INSERT INTO feetype (code, name, descr)
    VALUES (savenewfeetype.code, savenewfeetype.name, savenewfeetype.descr)
    RETURNING feetype.feetypeid
$$;

CREATE FUNCTION saveexistingfeetype(feetypeid int4, code varchar, name varchar, descr varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE feetype SET code = saveexistingfeetype.code, name = saveexistingfeetype.name,
        descr = saveexistingfeetype.descr
    WHERE feetype.feetypeid = saveexistingfeetype.feetypeid
$$;

CREATE FUNCTION getfeetype(feetypeid int4) RETURNS SETOF feetype
LANGUAGE sql STABLE AS $$
    SELECT * FROM feetype t WHERE t.feetypeid = getfeetype.feetypeid
$$;

CREATE FUNCTION getfeetypebycode(code varchar) RETURNS SETOF feetype
LANGUAGE sql STABLE AS $$
    SELECT * FROM feetype t WHERE lower(t.code) = lower(getfeetypebycode.code)
$$;

CREATE FUNCTION getfeetypelistall() RETURNS SETOF feetype
LANGUAGE sql STABLE AS $$
    SELECT * FROM feetype t ORDER BY t.name
$$;

-- ---- Fees --------------------------------------------------------------------------------------

CREATE TABLE fee (
    feeid serial PRIMARY KEY,
    amount numeric(19, 4) NOT NULL DEFAULT 0,
    feetypeid int4 NOT NULL REFERENCES feetype (feetypeid),
    code varchar(24),
    name varchar(100),
    descr varchar(255),
    paymentmethodtypecode varchar(24),
    currencytypecode varchar(24),
    pointtypecode varchar(24),
    billablecomponentcode varchar(24),
    componenttypecode varchar(24),
    costingcategory varchar(24),
    clientpayfl varchar(10),
    taxable varchar(10),
    refundablefl varchar(10)
);

-- The fees that apply to an air award; the library only reads them (Fees by AirAwardId).
CREATE TABLE airawardfee (
    airawardid int4 NOT NULL,
    feeid int4 NOT NULL REFERENCES fee (feeid),
    PRIMARY KEY (airawardid, feeid)
);

-- A fee row as Fee.SetValues reads it.
CREATE TYPE feerow AS (feeid int4, amount numeric, paymentmethodtypeid int4, feetypeid int4,
    feetypecode varchar, code varchar, name varchar, descr varchar, currencytypeid int4, pointtypeid int4,
    paymentmethodtypecode varchar, billablecomponentcode varchar, componenttypecode varchar,
    costingcategory varchar, clientpayfl varchar, taxable varchar, refundablefl varchar);

-- The fees with the given ids, in id order.
CREATE FUNCTION feerows(feeids int4[]) RETURNS SETOF feerow
LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY
    SELECT f.feeid, f.amount,
        (SELECT p.paymentmethodtypeid FROM paymentmethodtype p WHERE lower(p.code) = lower(f.paymentmethodtypecode) LIMIT 1),
        f.feetypeid, t.code, f.code, f.name, f.descr,
        (SELECT c.currencytypeid FROM currencytype c WHERE lower(c.code) = lower(f.currencytypecode) LIMIT 1),
        (SELECT pt.pointtypeid FROM pointtype pt WHERE lower(pt.code) = lower(f.pointtypecode) LIMIT 1),
        f.paymentmethodtypecode, f.billablecomponentcode, f.componenttypecode, f.costingcategory,
        f.clientpayfl, f.taxable, f.refundablefl
    FROM fee f JOIN feetype t ON t.feetypeid = f.feetypeid
    WHERE f.feeid = ANY (feerows.feeids)
    ORDER BY f.feeid;
END
$$;

-- The fee type is given by code; an unknown code leaves feetypeid null and the insert fails.
CREATE FUNCTION savenewfee(amount numeric, paymentmethodtypecode varchar, feetypecode varchar, code varchar,
    descr varchar, name varchar, currencytypecode varchar, pointtypecode varchar, billablecomponentcode varchar,
    componenttypecode varchar, costingcategory varchar, clientpayfl varchar, taxable varchar,
    refundablefl varchar, OUT feeid int4)
LANGUAGE sql AS $$
    INSERT INTO fee (amount, feetypeid, code, name, descr, paymentmethodtypecode, currencytypecode,
        pointtypecode, billablecomponentcode, componenttypecode, costingcategory, clientpayfl, taxable,
        refundablefl)
    VALUES (savenewfee.amount,
        (SELECT t.feetypeid FROM feetype t WHERE lower(t.code) = lower(savenewfee.feetypecode)),
        savenewfee.code, savenewfee.name, savenewfee.descr, nullif(savenewfee.paymentmethodtypecode, ''),
        nullif(savenewfee.currencytypecode, ''), nullif(savenewfee.pointtypecode, ''),
        savenewfee.billablecomponentcode, savenewfee.componenttypecode, savenewfee.costingcategory,
        savenewfee.clientpayfl, savenewfee.taxable, savenewfee.refundablefl)
    RETURNING fee.feeid
$$;

CREATE FUNCTION saveexistingfee(feeid int4, amount numeric, paymentmethodtypecode varchar, feetypecode varchar,
    code varchar, descr varchar, name varchar, currencytypecode varchar, pointtypecode varchar,
    billablecomponentcode varchar, componenttypecode varchar, costingcategory varchar, clientpayfl varchar,
    taxable varchar, refundablefl varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE fee SET amount = saveexistingfee.amount,
        feetypeid = (SELECT t.feetypeid FROM feetype t WHERE lower(t.code) = lower(saveexistingfee.feetypecode)),
        code = saveexistingfee.code, name = saveexistingfee.name, descr = saveexistingfee.descr,
        paymentmethodtypecode = nullif(saveexistingfee.paymentmethodtypecode, ''),
        currencytypecode = nullif(saveexistingfee.currencytypecode, ''),
        pointtypecode = nullif(saveexistingfee.pointtypecode, ''),
        billablecomponentcode = saveexistingfee.billablecomponentcode,
        componenttypecode = saveexistingfee.componenttypecode, costingcategory = saveexistingfee.costingcategory,
        clientpayfl = saveexistingfee.clientpayfl, taxable = saveexistingfee.taxable,
        refundablefl = saveexistingfee.refundablefl
    WHERE fee.feeid = saveexistingfee.feeid
$$;

CREATE FUNCTION getfee(feeid int4) RETURNS SETOF feerow
LANGUAGE sql STABLE AS $$
    SELECT * FROM feerows(ARRAY[getfee.feeid])
$$;

CREATE FUNCTION getfeelistall() RETURNS SETOF feerow
LANGUAGE sql STABLE AS $$
    SELECT * FROM feerows(ARRAY(SELECT f.feeid FROM fee f))
$$;

CREATE FUNCTION getfeelistbyreward(awardid int4) RETURNS SETOF feerow
LANGUAGE sql STABLE AS $$
    SELECT * FROM feerows(ARRAY(SELECT a.feeid FROM awardfeeassociation a WHERE a.awardid = getfeelistbyreward.awardid))
$$;

CREATE FUNCTION getfeelistbyairaward(airawardid int4) RETURNS SETOF feerow
LANGUAGE sql STABLE AS $$
    SELECT * FROM feerows(ARRAY(SELECT a.feeid FROM airawardfee a WHERE a.airawardid = getfeelistbyairaward.airawardid))
$$;

-- ---- General ledger entry types ----------------------------------------------------------------

CREATE TABLE generalledgerentrytype (
    generalledgerentrytypeid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255)
);
CREATE UNIQUE INDEX generalledgerentrytype_code ON generalledgerentrytype (lower(code));

-- The entry type a fee posts under (Fee.GetGeneralLedgerEntryType).
INSERT INTO generalledgerentrytype (code, name, descr) VALUES ('FEE', 'Fee', 'Fees charged to an account');

CREATE FUNCTION savenewgeneralledgerentrytype(code varchar, name varchar, descr varchar,
    OUT generalledgerentrytypeid int4)
LANGUAGE sql AS $$
    INSERT INTO generalledgerentrytype (code, name, descr)
    VALUES (savenewgeneralledgerentrytype.code, savenewgeneralledgerentrytype.name,
        savenewgeneralledgerentrytype.descr)
    RETURNING generalledgerentrytype.generalledgerentrytypeid
$$;

CREATE FUNCTION saveexistinggeneralledgerentrytype(generalledgerentrytypeid int4, code varchar, name varchar,
    descr varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE generalledgerentrytype SET code = saveexistinggeneralledgerentrytype.code,
        name = saveexistinggeneralledgerentrytype.name, descr = saveexistinggeneralledgerentrytype.descr
    WHERE generalledgerentrytype.generalledgerentrytypeid = saveexistinggeneralledgerentrytype.generalledgerentrytypeid
$$;

CREATE FUNCTION getgeneralledgerentrytype(generalledgerentrytypeid int4) RETURNS SETOF generalledgerentrytype
LANGUAGE sql STABLE AS $$
    SELECT * FROM generalledgerentrytype t
    WHERE t.generalledgerentrytypeid = getgeneralledgerentrytype.generalledgerentrytypeid
$$;

CREATE FUNCTION getgeneralledgerentrytypebycode(code varchar) RETURNS SETOF generalledgerentrytype
LANGUAGE sql STABLE AS $$
    SELECT * FROM generalledgerentrytype t WHERE lower(t.code) = lower(getgeneralledgerentrytypebycode.code)
$$;

CREATE FUNCTION getgeneralledgerentrytypelistall() RETURNS SETOF generalledgerentrytype
LANGUAGE sql STABLE AS $$
    SELECT * FROM generalledgerentrytype t ORDER BY t.name
$$;

-- ---- General ledger ----------------------------------------------------------------------------

CREATE TABLE generalledgerentry (
    generalledgerentryid serial PRIMARY KEY,
    amount numeric(19, 4) NOT NULL DEFAULT 0,
    date timestamp NOT NULL,
    generalledgerentrytypeid int4 NOT NULL REFERENCES generalledgerentrytype (generalledgerentrytypeid),
    paymentmethodtypecode varchar(24) NOT NULL,
    currencytypecode varchar(24) NOT NULL,
    feeid int4 REFERENCES fee (feeid),
    sourcecode varchar(1) NOT NULL,
    accountid int4 NOT NULL
);

-- The ledger entries booked for an air itinerary; the library only reads them.
CREATE TABLE airitinerarygeneralledgerentry (
    airitineraryid int4 NOT NULL,
    generalledgerentryid int4 NOT NULL REFERENCES generalledgerentry (generalledgerentryid),
    PRIMARY KEY (airitineraryid, generalledgerentryid)
);

-- A ledger entry row as GeneralLedgerEntry.SetValues reads it.
CREATE TYPE generalledgerentryrow AS (generalledgerentryid int4, amount numeric, date timestamp,
    generalledgertypeid int4, generalledgertypecode varchar, paymentmethodtypeid int4, currencytypeid int4,
    paymentmethodtypecode varchar, currencytypecode varchar, feeid int4, sourceid int4, sourcecode varchar,
    accountid int4);

-- The entries with the given ids, oldest first.
CREATE FUNCTION generalledgerentryrows(ids int4[]) RETURNS SETOF generalledgerentryrow
LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY
    SELECT g.generalledgerentryid, g.amount, g.date, g.generalledgerentrytypeid, t.code,
        (SELECT p.paymentmethodtypeid FROM paymentmethodtype p WHERE lower(p.code) = lower(g.paymentmethodtypecode) LIMIT 1),
        (SELECT c.currencytypeid FROM currencytype c WHERE lower(c.code) = lower(g.currencytypecode) LIMIT 1),
        g.paymentmethodtypecode, g.currencytypecode, g.feeid,
        (SELECT s.sourceid FROM source s WHERE lower(s.code) = lower(g.sourcecode) LIMIT 1), g.sourcecode, g.accountid
    FROM generalledgerentry g JOIN generalledgerentrytype t ON t.generalledgerentrytypeid = g.generalledgerentrytypeid
    WHERE g.generalledgerentryid = ANY (generalledgerentryrows.ids)
    ORDER BY g.date, g.generalledgerentryid;
END
$$;

-- The entry type is given by code; an unknown code leaves the type null and the insert fails.
CREATE FUNCTION savenewgeneralledgerentry(amount numeric, date timestamp, generalledgertypecode varchar,
    paymentmethodtypecode varchar, currencytypecode varchar, feeid int4, sourcecode varchar, accountid int4,
    OUT generalledgerentryid int4)
LANGUAGE sql AS $$
    INSERT INTO generalledgerentry (amount, date, generalledgerentrytypeid, paymentmethodtypecode,
        currencytypecode, feeid, sourcecode, accountid)
    VALUES (savenewgeneralledgerentry.amount, savenewgeneralledgerentry.date,
        (SELECT t.generalledgerentrytypeid FROM generalledgerentrytype t
         WHERE lower(t.code) = lower(savenewgeneralledgerentry.generalledgertypecode)),
        savenewgeneralledgerentry.paymentmethodtypecode, savenewgeneralledgerentry.currencytypecode,
        savenewgeneralledgerentry.feeid, savenewgeneralledgerentry.sourcecode, savenewgeneralledgerentry.accountid)
    RETURNING generalledgerentry.generalledgerentryid
$$;

CREATE FUNCTION saveexistinggeneralledgerentry(generalledgerentryid int4, amount numeric, date timestamp,
    generalledgertypecode varchar, paymentmethodtypecode varchar, currencytypecode varchar, feeid int4,
    sourcecode varchar, accountid int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE generalledgerentry SET amount = saveexistinggeneralledgerentry.amount,
        date = saveexistinggeneralledgerentry.date,
        generalledgerentrytypeid = (SELECT t.generalledgerentrytypeid FROM generalledgerentrytype t
            WHERE lower(t.code) = lower(saveexistinggeneralledgerentry.generalledgertypecode)),
        paymentmethodtypecode = saveexistinggeneralledgerentry.paymentmethodtypecode,
        currencytypecode = saveexistinggeneralledgerentry.currencytypecode,
        feeid = saveexistinggeneralledgerentry.feeid, sourcecode = saveexistinggeneralledgerentry.sourcecode,
        accountid = saveexistinggeneralledgerentry.accountid
    WHERE generalledgerentry.generalledgerentryid = saveexistinggeneralledgerentry.generalledgerentryid
$$;

CREATE FUNCTION getgeneralledgerentry(generalledgerentryid int4) RETURNS SETOF generalledgerentryrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM generalledgerentryrows(ARRAY[getgeneralledgerentry.generalledgerentryid])
$$;

CREATE FUNCTION getgeneralledgerentrylistall() RETURNS SETOF generalledgerentryrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM generalledgerentryrows(ARRAY(SELECT g.generalledgerentryid FROM generalledgerentry g))
$$;

CREATE FUNCTION getgeneralledgerentrylistbyairitinerary(airitineraryid int4) RETURNS SETOF generalledgerentryrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM generalledgerentryrows(ARRAY(SELECT a.generalledgerentryid FROM airitinerarygeneralledgerentry a
        WHERE a.airitineraryid = getgeneralledgerentrylistbyairitinerary.airitineraryid))
$$;

-- Entries matching every criterion given; a null criterion matches all. The dates bound the
-- entry date, both ends included.
CREATE FUNCTION getgeneralledgerentrylistbyextendedcriteria(startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL, generalledgertypecode varchar DEFAULT NULL,
    paymentmethodtypecode varchar DEFAULT NULL, currencytypecode varchar DEFAULT NULL, feeid int4 DEFAULT NULL,
    sourcecode varchar DEFAULT NULL, accountid int4 DEFAULT NULL) RETURNS SETOF generalledgerentryrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM generalledgerentryrows(ARRAY(
        SELECT g.generalledgerentryid FROM generalledgerentry g
        JOIN generalledgerentrytype t ON t.generalledgerentrytypeid = g.generalledgerentrytypeid
        WHERE (getgeneralledgerentrylistbyextendedcriteria.startdate IS NULL OR g.date >= getgeneralledgerentrylistbyextendedcriteria.startdate)
          AND (getgeneralledgerentrylistbyextendedcriteria.enddate IS NULL OR g.date <= getgeneralledgerentrylistbyextendedcriteria.enddate)
          AND (getgeneralledgerentrylistbyextendedcriteria.generalledgertypecode IS NULL
               OR lower(t.code) = lower(getgeneralledgerentrylistbyextendedcriteria.generalledgertypecode))
          AND (getgeneralledgerentrylistbyextendedcriteria.paymentmethodtypecode IS NULL
               OR lower(g.paymentmethodtypecode) = lower(getgeneralledgerentrylistbyextendedcriteria.paymentmethodtypecode))
          AND (getgeneralledgerentrylistbyextendedcriteria.currencytypecode IS NULL
               OR lower(g.currencytypecode) = lower(getgeneralledgerentrylistbyextendedcriteria.currencytypecode))
          AND (getgeneralledgerentrylistbyextendedcriteria.feeid IS NULL OR g.feeid = getgeneralledgerentrylistbyextendedcriteria.feeid)
          AND (getgeneralledgerentrylistbyextendedcriteria.sourcecode IS NULL
               OR lower(g.sourcecode) = lower(getgeneralledgerentrylistbyextendedcriteria.sourcecode))
          AND (getgeneralledgerentrylistbyextendedcriteria.accountid IS NULL OR g.accountid = getgeneralledgerentrylistbyextendedcriteria.accountid)))
$$;
