-- Membership, part two: programs, accounts, customers and their sign-in, addresses, web access
-- history and the accounts of a customer. User names and program URNs are matched without regard
-- to case, as SQL Server's default collation does. Some functions read the tables of membership
-- part one (accountsegmentvalue, programsegmentvalue, segmentvalue, enrollmentstatus), security
-- (accesshistory) and the currency engine (adjustment); function bodies are checked when they
-- run, so the load order does not matter.
SET check_function_bodies = off;

-- ---- Programs ----------------------------------------------------------------------------------

-- A program and its client. An account is in a program when it has one of the program's segment
-- values (membership part one's accountsegmentvalue and programsegmentvalue).
CREATE TABLE program (
    programid serial PRIMARY KEY,
    programurn varchar(255) NOT NULL,
    name varchar(100) NOT NULL,
    clientid int4,
    clienturn varchar(255),
    clientname varchar(100)
);
CREATE UNIQUE INDEX program_urn ON program (lower(programurn));

-- ---- Accounts ----------------------------------------------------------------------------------

CREATE TABLE account (
    accountid serial PRIMARY KEY,
    externalaccount varchar(24) NOT NULL,
    householdid int4,
    cin varchar(50),
    cycleno int4,
    companyname varchar(50),
    enrollmentstatuscode varchar(1) NOT NULL,
    modifyby varchar(36),
    prevexternalaccount varchar(24),
    importbatchid int4,
    enrollmentchannelid int4,
    exportbatchid int4,
    solicitationtypeid int4,
    targetid int4,
    canceldt timestamp,
    enrolldt timestamp,
    activedt timestamp,
    modifydt timestamp,
    statuschangedt timestamp,
    createdt timestamp NOT NULL,
    purgefl boolean NOT NULL DEFAULT false,
    primarycustomerid int4,
    securitycode varchar(50),
    last4identifier varchar(4),
    accepttermsconditionsfl boolean NOT NULL DEFAULT false,
    jobtitle varchar(50),
    jobgrade varchar(50),
    hiredate timestamp,
    customattributes text
);
CREATE INDEX account_externalaccount ON account (lower(externalaccount));

CREATE TABLE enrollmenthistory (
    enrollmenthistoryid serial PRIMARY KEY,
    accountid int4 NOT NULL REFERENCES account,
    effectivedt timestamp NOT NULL,
    enrollmentstatuscd varchar(1) NOT NULL,
    importbatchid int4,
    solicitationtypeid int4,
    enrollmentchannelcd varchar(50)
);

-- True when the account is in the program with the URN.
CREATE FUNCTION accountinprogram(accountid int4, programurn varchar) RETURNS boolean
LANGUAGE sql STABLE AS $$
    SELECT EXISTS (SELECT 1 FROM accountsegmentvalue s
        JOIN programsegmentvalue p ON p.segmentvalueid = s.segmentvalueid
        WHERE s.accountid = accountinprogram.accountid AND lower(p.programurn) = lower(accountinprogram.programurn))
$$;

-- An account row as Account.SetValues reads it, with the name of its enrollment status.
CREATE TYPE accountrow AS (accountid int4, externalaccount varchar, householdid int4, cin varchar, cycleno int4,
    companyname varchar, enrollmentstatuscode varchar, enrollmentstatusname varchar, modifyby varchar,
    prevexternalaccount varchar, accountimportbatchid int4, enrollmentchannelid int4, accountexportbatchid int4,
    solicitationtypeid int4, targetid int4, canceldt timestamp, enrolldt timestamp, activedt timestamp,
    accountmodifydt timestamp, statuschangedt timestamp, accountcreatedt timestamp, purgefl boolean,
    primarycustomerid int4, securitycode varchar, last4identifier varchar, accepttermsconditionsfl boolean,
    jobtitle varchar, jobgrade varchar, hiredate timestamp, customattributes text);

CREATE FUNCTION accountrows(accountid int4, accountnumber varchar, programurn varchar) RETURNS SETOF accountrow
LANGUAGE sql STABLE AS $$
    SELECT a.accountid, a.externalaccount, a.householdid, a.cin, a.cycleno, a.companyname, a.enrollmentstatuscode,
        e.name, a.modifyby, a.prevexternalaccount, a.importbatchid,
        a.enrollmentchannelid, a.exportbatchid, a.solicitationtypeid, a.targetid, a.canceldt, a.enrolldt,
        a.activedt, a.modifydt, a.statuschangedt, a.createdt, a.purgefl, a.primarycustomerid, a.securitycode,
        a.last4identifier, a.accepttermsconditionsfl, a.jobtitle, a.jobgrade, a.hiredate, a.customattributes
    FROM account a
    LEFT JOIN enrollmentstatus e ON upper(e.code) = upper(a.enrollmentstatuscode)
    WHERE (accountrows.accountid IS NULL OR a.accountid = accountrows.accountid)
      AND (accountrows.accountnumber IS NULL OR (lower(a.externalaccount) = lower(accountrows.accountnumber)
           AND accountinprogram(a.accountid, accountrows.programurn)))
$$;

CREATE FUNCTION getaccount(accountid int4) RETURNS SETOF accountrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM accountrows(getaccount.accountid, NULL, NULL)
$$;

-- The account with the number in the program.
CREATE FUNCTION getaccountbyaccountnumber(accountnumber varchar, programurn varchar) RETURNS SETOF accountrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM accountrows(NULL, getaccountbyaccountnumber.accountnumber, getaccountbyaccountnumber.programurn)
$$;

CREATE FUNCTION savenewaccount(externalaccount varchar, householdid int4, cycleno int4, companyname varchar,
    enrollmentstatuscd varchar, modifyby varchar, prevexternalaccount varchar, importbatchid int4,
    enrollmentchannelid int4, exportbatchid int4, solicitationtypeid int4, targetid int4, canceldt timestamp,
    enrolldt timestamp, activedt timestamp, modifydt timestamp, statuschangedt timestamp, createdt timestamp,
    purgefl boolean, primarycustomerid int4, accepttermsconditionsfl boolean, jobtitle varchar, jobgrade varchar,
    hiredate timestamp, customattributes text, OUT accountid int4)
LANGUAGE sql AS $$
    INSERT INTO account (externalaccount, householdid, cycleno, companyname, enrollmentstatuscode, modifyby,
        prevexternalaccount, importbatchid, enrollmentchannelid, exportbatchid, solicitationtypeid, targetid,
        canceldt, enrolldt, activedt, modifydt, statuschangedt, createdt, purgefl, primarycustomerid,
        accepttermsconditionsfl, jobtitle, jobgrade, hiredate, customattributes)
    VALUES (savenewaccount.externalaccount, savenewaccount.householdid, savenewaccount.cycleno,
        savenewaccount.companyname, savenewaccount.enrollmentstatuscd, savenewaccount.modifyby,
        savenewaccount.prevexternalaccount, savenewaccount.importbatchid, savenewaccount.enrollmentchannelid,
        savenewaccount.exportbatchid, savenewaccount.solicitationtypeid, savenewaccount.targetid,
        savenewaccount.canceldt, savenewaccount.enrolldt, savenewaccount.activedt, savenewaccount.modifydt,
        savenewaccount.statuschangedt, savenewaccount.createdt, savenewaccount.purgefl,
        savenewaccount.primarycustomerid, savenewaccount.accepttermsconditionsfl, savenewaccount.jobtitle,
        savenewaccount.jobgrade, savenewaccount.hiredate, nullif(savenewaccount.customattributes, ''))
    RETURNING account.accountid
$$;

-- Updates the account; a change of status that comes without a status date is dated now.
CREATE FUNCTION saveexistingaccount(accountid int4, externalaccount varchar, householdid int4, cycleno int4,
    companyname varchar, enrollmentstatuscd varchar, modifyby varchar, prevexternalaccount varchar,
    importbatchid int4, enrollmentchannelid int4, exportbatchid int4, solicitationtypeid int4, targetid int4,
    canceldt timestamp, enrolldt timestamp, activedt timestamp, modifydt timestamp, statuschangedt timestamp,
    createdt timestamp, purgefl boolean, primarycustomerid int4, accepttermsconditionsfl boolean,
    jobtitle varchar, jobgrade varchar, hiredate timestamp, customattributes text) RETURNS void
LANGUAGE sql AS $$
    UPDATE account SET externalaccount = saveexistingaccount.externalaccount,
        householdid = saveexistingaccount.householdid, cycleno = saveexistingaccount.cycleno,
        companyname = saveexistingaccount.companyname,
        statuschangedt = coalesce(saveexistingaccount.statuschangedt,
            CASE WHEN account.enrollmentstatuscode <> saveexistingaccount.enrollmentstatuscd THEN now()
                 ELSE account.statuschangedt END),
        enrollmentstatuscode = saveexistingaccount.enrollmentstatuscd, modifyby = saveexistingaccount.modifyby,
        prevexternalaccount = saveexistingaccount.prevexternalaccount,
        importbatchid = saveexistingaccount.importbatchid,
        enrollmentchannelid = saveexistingaccount.enrollmentchannelid,
        exportbatchid = saveexistingaccount.exportbatchid, solicitationtypeid = saveexistingaccount.solicitationtypeid,
        targetid = saveexistingaccount.targetid, canceldt = saveexistingaccount.canceldt,
        enrolldt = saveexistingaccount.enrolldt, activedt = saveexistingaccount.activedt,
        modifydt = coalesce(saveexistingaccount.modifydt, now()), createdt = saveexistingaccount.createdt,
        purgefl = saveexistingaccount.purgefl, primarycustomerid = saveexistingaccount.primarycustomerid,
        accepttermsconditionsfl = saveexistingaccount.accepttermsconditionsfl,
        jobtitle = saveexistingaccount.jobtitle, jobgrade = saveexistingaccount.jobgrade,
        hiredate = saveexistingaccount.hiredate, customattributes = nullif(saveexistingaccount.customattributes, '')
    WHERE account.accountid = saveexistingaccount.accountid
$$;

CREATE FUNCTION savenewaccountsegmentassociation(accountid int4, segmentvalueid int4) RETURNS void
LANGUAGE sql AS $$
    INSERT INTO accountsegmentvalue (accountid, segmentvalueid)
    SELECT savenewaccountsegmentassociation.accountid, savenewaccountsegmentassociation.segmentvalueid
    WHERE NOT EXISTS (SELECT 1 FROM accountsegmentvalue s WHERE s.accountid = savenewaccountsegmentassociation.accountid
        AND s.segmentvalueid = savenewaccountsegmentassociation.segmentvalueid)
$$;

CREATE FUNCTION savenewenrollmenthistory(effectivedt timestamp, enrollmentstatuscd varchar, accountid int4,
    importbatchid int4, solicitationtypeid int4, enrollmentchannelcd varchar, OUT enrollmenthistoryid int4)
LANGUAGE sql AS $$
    INSERT INTO enrollmenthistory (accountid, effectivedt, enrollmentstatuscd, importbatchid, solicitationtypeid,
        enrollmentchannelcd)
    VALUES (savenewenrollmenthistory.accountid, savenewenrollmenthistory.effectivedt,
        savenewenrollmenthistory.enrollmentstatuscd, savenewenrollmenthistory.importbatchid,
        savenewenrollmenthistory.solicitationtypeid, savenewenrollmenthistory.enrollmentchannelcd)
    RETURNING enrollmenthistory.enrollmenthistoryid
$$;

-- Holds the account's row until the caller's transaction ends.
CREATE FUNCTION datalockaccountbyaccountid(accountid int4) RETURNS void
LANGUAGE sql AS $$
    SELECT 1 FROM account a WHERE a.accountid = datalockaccountbyaccountid.accountid FOR UPDATE
$$;

-- The next number of the sequence with the code, as a result set (Account.GenerateNewAccountNumber).
CREATE TABLE sequencenumber (
    code varchar(24) PRIMARY KEY,
    sequencenumber int4 NOT NULL
);
INSERT INTO sequencenumber (code, sequencenumber) VALUES ('AccountNumber', 100000);

CREATE FUNCTION getnextsequencenumberbycode(code varchar, sequencenumber int4 DEFAULT NULL)
RETURNS SETOF sequencenumber
LANGUAGE sql AS $$
    UPDATE sequencenumber s SET sequencenumber = s.sequencenumber + 1
    WHERE lower(s.code) = lower(getnextsequencenumberbycode.code)
    RETURNING s.*
$$;

-- The account's points by category, in the primary point type only: the adjustments of the currency
-- engine are its adjusted points; its order lines are its redeemed points, the unit points and rush fee
-- (held per unit) and the line's share of its additional payment for each unit neither cancelled nor returned.
CREATE FUNCTION getaccountpoints(accountid int4) RETURNS TABLE (pointcategory varchar, points numeric)
LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY
    SELECT 'Adjusted'::varchar, coalesce(sum(a.points), 0)::numeric
    FROM adjustment a JOIN pointtype p ON p.pointtypeid = a.pointtypeid
    WHERE a.accountid = getaccountpoints.accountid AND p.code = 'Primary';
    RETURN QUERY
    SELECT 'Redeemed'::varchar, coalesce(sum((d.qty - d.cancelqty - d.returnqty)
        * (CASE WHEN d.pointtypecode = 'Primary' THEN d.points ELSE 0 END
            + CASE WHEN d.rushshipfeepointtypecode = 'Primary' THEN d.rushshipfee ELSE 0 END)
        + CASE WHEN d.addlpaymentpointtypecode = 'Primary'
            THEN d.addlpayment * (d.qty - d.cancelqty - d.returnqty) / nullif(d.qty, 0) ELSE 0 END), 0)::numeric
    FROM orderdetail d WHERE d.accountid = getaccountpoints.accountid;
END
$$;

-- ---- Customers ---------------------------------------------------------------------------------

CREATE TABLE customer (
    customerid serial PRIMARY KEY,
    username varchar(24),
    password varchar(255),
    firstname varchar(30),
    lastname varchar(50),
    mi varchar(1),
    nameprefix varchar(10),
    namesuffix varchar(10),
    authentdata varchar(240),
    taxnumber varchar(9),
    createby varchar(255),
    createdt timestamp NOT NULL DEFAULT now(),
    modifyby varchar(36),
    modifydt timestamp,
    failedlogins int4 NOT NULL DEFAULT 0,
    accountid int4,
    exportbatchid int4,
    importbatchid int4,
    logondt timestamp,
    suspendedfl boolean NOT NULL DEFAULT false,
    webaccessfl boolean NOT NULL DEFAULT false,
    displayname varchar(24),
    passwordhintquestionid int4,
    passwordhintanswer varchar(255),
    pin varchar(50),
    controlnumber varchar(50),
    parentaccountid int4,
    isactiveauthorizeduser boolean NOT NULL DEFAULT false,
    isactivatedfl boolean NOT NULL DEFAULT true
);
CREATE INDEX customer_username ON customer (lower(username));
CREATE INDEX customer_account ON customer (accountid);

-- The kinds of address a customer has.
CREATE TABLE demographictype (
    code varchar(1) PRIMARY KEY,
    descr varchar(50) NOT NULL
);
INSERT INTO demographictype (code, descr) VALUES ('H', 'Home'), ('B', 'Business'), ('S', 'Shipping');

CREATE TABLE address (
    addressid serial PRIMARY KEY,
    customerid int4 NOT NULL,
    demographictypecode varchar(1) NOT NULL REFERENCES demographictype,
    address1 varchar(40),
    address2 varchar(40),
    city varchar(40),
    stateprov varchar(40),
    postalcd varchar(10),
    countrycd varchar(3),
    validaddressfl boolean NOT NULL DEFAULT false,
    primaryphone varchar(17),
    alternatephone varchar(17),
    email varchar(256),
    shiptofl boolean NOT NULL DEFAULT false
);
CREATE INDEX address_customer ON address (customerid);

-- A customer row as Customer.SetValues reads it. The primary demographic type is that of the
-- customer's first address.
CREATE VIEW customerrow AS
    SELECT c.customerid, c.username, c.password, c.firstname, c.lastname, c.mi, c.nameprefix, c.namesuffix,
        c.authentdata, c.taxnumber, c.createby AS customercreateby, c.modifyby AS customermodifyby, c.failedlogins,
        c.accountid, c.exportbatchid AS customerexportbatchid, c.importbatchid AS customerimportbatchid,
        c.logondt, c.createdt AS customercreatedt, c.modifydt AS customermodifydt, c.suspendedfl, c.webaccessfl,
        c.displayname, c.passwordhintquestionid, c.passwordhintanswer, c.pin, c.controlnumber,
        (SELECT ad.demographictypecode FROM address ad WHERE ad.customerid = c.customerid
         ORDER BY ad.addressid LIMIT 1) AS primarydemographictype,
        c.parentaccountid, c.isactiveauthorizeduser
    FROM customer c;

-- The customer with the id, in the program of its account.
CREATE FUNCTION getcustomer(customerid int4, programurn varchar) RETURNS SETOF customerrow
LANGUAGE sql STABLE AS $$
    SELECT r.* FROM customerrow r
    WHERE r.customerid = getcustomer.customerid AND accountinprogram(r.accountid, getcustomer.programurn)
$$;

-- The customer of the program with the user name.
CREATE FUNCTION getcustomerbyusername(username varchar, programurn varchar) RETURNS SETOF customerrow
LANGUAGE sql STABLE AS $$
    SELECT r.* FROM customerrow r
    WHERE lower(r.username) = lower(getcustomerbyusername.username)
      AND accountinprogram(r.accountid, getcustomerbyusername.programurn)
    ORDER BY r.customerid LIMIT 1
$$;

CREATE FUNCTION savenewcustomer(firstname varchar, lastname varchar, createby varchar, pin varchar,
    parentaccountid int4, isactiveauthorizeduser boolean, accountid int4, OUT customerid int4)
LANGUAGE sql AS $$
    INSERT INTO customer (firstname, lastname, createby, pin, parentaccountid, isactiveauthorizeduser, accountid)
    VALUES (savenewcustomer.firstname, savenewcustomer.lastname, savenewcustomer.createby,
        nullif(savenewcustomer.pin, ''), nullif(savenewcustomer.parentaccountid, 0),
        savenewcustomer.isactiveauthorizeduser, savenewcustomer.accountid)
    RETURNING customer.customerid
$$;

CREATE FUNCTION saveexistingcustomer(customerid int4, username varchar, password varchar, lastname varchar,
    firstname varchar, mi varchar, taxnumber varchar, modifyby varchar, failedlogins int4, accountid int4,
    exportbatchid int4, importbatchid int4, logondt timestamp, modifydt timestamp, webaccessfl boolean,
    suspendedfl boolean, displayname varchar, nameprefix varchar, namesuffix varchar, authentdata varchar,
    passwordhintquestionid int4, passwordhintanswer varchar, parentaccountid int4,
    isactiveauthorizeduser boolean) RETURNS void
LANGUAGE sql AS $$
    UPDATE customer SET username = saveexistingcustomer.username, password = saveexistingcustomer.password,
        lastname = saveexistingcustomer.lastname, firstname = saveexistingcustomer.firstname,
        mi = nullif(rtrim(saveexistingcustomer.mi), ''), taxnumber = saveexistingcustomer.taxnumber,
        modifyby = saveexistingcustomer.modifyby, failedlogins = saveexistingcustomer.failedlogins,
        accountid = saveexistingcustomer.accountid, exportbatchid = nullif(saveexistingcustomer.exportbatchid, 0),
        importbatchid = nullif(saveexistingcustomer.importbatchid, 0), logondt = saveexistingcustomer.logondt,
        modifydt = saveexistingcustomer.modifydt, webaccessfl = saveexistingcustomer.webaccessfl,
        suspendedfl = saveexistingcustomer.suspendedfl, displayname = saveexistingcustomer.displayname,
        nameprefix = saveexistingcustomer.nameprefix, namesuffix = saveexistingcustomer.namesuffix,
        authentdata = saveexistingcustomer.authentdata,
        passwordhintquestionid = saveexistingcustomer.passwordhintquestionid,
        passwordhintanswer = saveexistingcustomer.passwordhintanswer,
        parentaccountid = nullif(saveexistingcustomer.parentaccountid, 0),
        isactiveauthorizeduser = saveexistingcustomer.isactiveauthorizeduser
    WHERE customer.customerid = saveexistingcustomer.customerid
$$;

CREATE FUNCTION suspendcustomer(suspend boolean, customerid int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE customer SET suspendedfl = suspendcustomer.suspend WHERE customer.customerid = suspendcustomer.customerid
$$;

CREATE FUNCTION setfailedlogins(logincount int4, customerid int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE customer SET failedlogins = setfailedlogins.logincount WHERE customer.customerid = setfailedlogins.customerid
$$;

CREATE FUNCTION setlogondt(customerid int4, logondt timestamp) RETURNS void
LANGUAGE sql AS $$
    UPDATE customer SET logondt = setlogondt.logondt WHERE customer.customerid = setlogondt.customerid
$$;

CREATE FUNCTION updatecustomerpin(pin varchar, customerid int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE customer SET pin = updatecustomerpin.pin WHERE customer.customerid = updatecustomerpin.customerid
$$;

CREATE SCHEMA IF NOT EXISTS loyaltyhq;

CREATE FUNCTION loyaltyhq.updateisactivatedfl(customerid int4, isactivated boolean) RETURNS void
LANGUAGE sql AS $$
    UPDATE public.customer SET isactivatedfl = updateisactivatedfl.isactivated
    WHERE customer.customerid = updateisactivatedfl.customerid
$$;

-- One row telling whether the PIN is free for the customer: no other customer of the program with
-- the same name and postal code has it (the customer itself and its primary customer aside). No
-- row when the customer id names no customer.
CREATE FUNCTION validateuniquepin(pin varchar, firstname varchar, lastname varchar, postalcd varchar,
    programurn varchar, customerid int4, primarycustomerid int4) RETURNS TABLE (isvalidpin boolean)
LANGUAGE sql STABLE AS $$
    SELECT NOT EXISTS (
        SELECT 1 FROM customer c JOIN address ad ON ad.customerid = c.customerid
        WHERE c.pin = validateuniquepin.pin
          AND c.customerid NOT IN (coalesce(validateuniquepin.customerid, 0), coalesce(validateuniquepin.primarycustomerid, 0))
          AND lower(c.firstname) = lower(validateuniquepin.firstname)
          AND lower(c.lastname) = lower(validateuniquepin.lastname)
          AND ad.postalcd = validateuniquepin.postalcd
          AND accountinprogram(c.accountid, validateuniquepin.programurn))
    WHERE coalesce(validateuniquepin.customerid, 0) = 0
       OR EXISTS (SELECT 1 FROM customer c WHERE c.customerid = validateuniquepin.customerid)
$$;

-- ---- Sign-in -----------------------------------------------------------------------------------

-- Status of a sign-in: 0 signed in, 1 unknown user name, 2 wrong password, 3 suspended,
-- 4 unknown customer id, 5 user name of more than one customer of the program, 7 authorized user
-- of an account whose terms and conditions are not accepted, 8 authorized user not active,
-- 9 account cancelled (its status forfeits the points), 10 account inactive (its status keeps the
-- customer off the web site). A wrong password counts a failed login; reaching the failed logins
-- allowed suspends the customer. Every attempt is written to the access history.
CREATE FUNCTION loginattempt(c customer, enteredusername varchar, enteredpassword varchar, checkpassword boolean,
    maxfailedlogins int4, enteredsourcecode varchar, OUT accesshistoryid int4, OUT status int4, OUT returnstatus int4)
LANGUAGE plpgsql AS $$
DECLARE
    st enrollmentstatus;
BEGIN
    returnstatus := 0;
    SELECT e.* INTO st FROM account a JOIN enrollmentstatus e ON upper(e.code) = upper(a.enrollmentstatuscode)
    WHERE a.accountid = c.accountid;
    IF c.customerid IS NULL THEN
        status := CASE WHEN checkpassword THEN 1 ELSE 4 END;
    ELSIF checkpassword AND EXISTS (SELECT 1 FROM customer x JOIN accountsegmentvalue s ON s.accountid = x.accountid
            JOIN programsegmentvalue p ON p.segmentvalueid = s.segmentvalueid
            WHERE lower(x.username) = lower(enteredusername) AND x.customerid <> c.customerid
              AND accountinprogram(c.accountid, p.programurn)) THEN
        status := 5;
    ELSIF c.suspendedfl THEN
        status := 3;
    ELSIF checkpassword AND c.password IS DISTINCT FROM enteredpassword THEN
        UPDATE customer SET failedlogins = failedlogins + 1,
            suspendedfl = failedlogins + 1 >= coalesce(maxfailedlogins, 0)
        WHERE customer.customerid = c.customerid
        RETURNING CASE WHEN suspendedfl THEN 3 ELSE 2 END INTO status;
    ELSIF c.parentaccountid IS NOT NULL AND NOT c.isactiveauthorizeduser THEN
        status := 8;
    ELSIF c.parentaccountid IS NOT NULL
          AND NOT (SELECT a.accepttermsconditionsfl FROM account a WHERE a.accountid = c.accountid) THEN
        status := 7;
    ELSIF st.forfeitpointsfl THEN
        status := 9;
    ELSIF NOT st.customerwebaccessiblefl THEN
        status := 10;
    ELSE
        status := 0;
        UPDATE customer SET failedlogins = 0, logondt = now() WHERE customer.customerid = c.customerid;
    END IF;
    INSERT INTO accesshistory (accessdt, username, password, successfl, comment, sourcecd, customerid)
    VALUES (now(), coalesce(enteredusername, c.username), '', status = 0, 'Customer sign-in status ' || status,
        enteredsourcecode, c.customerid)
    RETURNING accesshistory.accesshistoryid INTO accesshistoryid;
END
$$;

CREATE FUNCTION loginuser(enteredusername varchar, enteredpassword varchar, programurn varchar, maxfailedlogins int4,
    enteredsourcecode varchar, OUT accesshistoryid int4, OUT status int4, OUT returnstatus int4)
LANGUAGE plpgsql AS $$
DECLARE
    c customer;
BEGIN
    SELECT * INTO c FROM customer x
    WHERE lower(x.username) = lower(loginuser.enteredusername) AND accountinprogram(x.accountid, loginuser.programurn)
    ORDER BY x.customerid LIMIT 1;
    SELECT * INTO accesshistoryid, status, returnstatus
    FROM loginattempt(c, enteredusername, enteredpassword, true, maxfailedlogins, enteredsourcecode);
END
$$;

CREATE FUNCTION loginssouser(customerid int4, maxfailedlogins int4, enteredsourcecode varchar,
    OUT accesshistoryid int4, OUT status int4, OUT returnstatus int4)
LANGUAGE plpgsql AS $$
DECLARE
    c customer;
BEGIN
    SELECT * INTO c FROM customer x WHERE x.customerid = loginssouser.customerid;
    SELECT * INTO accesshistoryid, status, returnstatus
    FROM loginattempt(c, NULL, NULL, false, maxfailedlogins, enteredsourcecode);
END
$$;

CREATE FUNCTION logingiftcodeuser(customerid int4, enteredsourcecode varchar,
    OUT accesshistoryid int4, OUT status int4, OUT returnstatus int4)
LANGUAGE plpgsql AS $$
DECLARE
    c customer;
BEGIN
    SELECT * INTO c FROM customer x WHERE x.customerid = logingiftcodeuser.customerid;
    SELECT * INTO accesshistoryid, status, returnstatus
    FROM loginattempt(c, NULL, NULL, false, NULL, enteredsourcecode);
END
$$;

-- The signed-in customer with its account's enrollment status code ("Code").
CREATE FUNCTION logincustomerinfo(customerid int4, username varchar, programurn varchar)
RETURNS TABLE (r customerrow, code varchar)
LANGUAGE sql STABLE AS $$
    SELECT r, a.enrollmentstatuscode FROM customerrow r JOIN account a ON a.accountid = r.accountid
    WHERE (logincustomerinfo.customerid IS NULL OR r.customerid = logincustomerinfo.customerid)
      AND (logincustomerinfo.username IS NULL OR lower(r.username) = lower(logincustomerinfo.username))
      AND accountinprogram(r.accountid, logincustomerinfo.programurn)
    ORDER BY r.customerid LIMIT 1
$$;

CREATE VIEW logininforow AS SELECT r.*, ''::varchar AS code FROM customerrow r WHERE false;

CREATE FUNCTION loginusergetcustomerinfo(enteredusername varchar, programurn varchar) RETURNS SETOF logininforow
LANGUAGE sql STABLE AS $$
    SELECT (i.r).*, i.code FROM logincustomerinfo(NULL, loginusergetcustomerinfo.enteredusername,
        loginusergetcustomerinfo.programurn) i
$$;

CREATE FUNCTION loginssousergetcustomerinfo(customerid int4, programurn varchar) RETURNS SETOF logininforow
LANGUAGE sql STABLE AS $$
    SELECT (i.r).*, i.code FROM logincustomerinfo(loginssousergetcustomerinfo.customerid, NULL,
        loginssousergetcustomerinfo.programurn) i
$$;

CREATE FUNCTION logingiftcodeusergetcustomerinfo(customerid int4, programurn varchar) RETURNS SETOF logininforow
LANGUAGE sql STABLE AS $$
    SELECT (i.r).*, i.code FROM logincustomerinfo(logingiftcodeusergetcustomerinfo.customerid, NULL,
        logingiftcodeusergetcustomerinfo.programurn) i
$$;

-- ---- Web access history ------------------------------------------------------------------------

-- The pages whose hits are tracked.
CREATE TABLE webpage (
    webpageid serial PRIMARY KEY,
    pagename varchar(100) NOT NULL UNIQUE
);
INSERT INTO webpage (pagename) VALUES ('Home'), ('Login'), ('Profile'), ('Catalog'), ('Cart'), ('Checkout');

CREATE TABLE webaccesshistory (
    webaccesshistoryid serial PRIMARY KEY,
    customerid int4 NOT NULL,
    webpageid int4 NOT NULL REFERENCES webpage,
    hitdt timestamp NOT NULL,
    sessionid int4,
    awardid int4
);

-- Records the hit; 0 (and nothing recorded) when the page name is not a tracked page.
CREATE FUNCTION savenewwebaccesshistory(customerid int4, pagename varchar, hitdt timestamp, sessionid int4,
    awardid int4 DEFAULT NULL, OUT webaccesshistoryid int4)
LANGUAGE plpgsql AS $$
DECLARE
    pageid int4;
BEGIN
    SELECT p.webpageid INTO pageid FROM webpage p WHERE lower(p.pagename) = lower(savenewwebaccesshistory.pagename);
    IF pageid IS NULL THEN
        webaccesshistoryid := 0;
        RETURN;
    END IF;
    INSERT INTO webaccesshistory (customerid, webpageid, hitdt, sessionid, awardid)
    VALUES (savenewwebaccesshistory.customerid, pageid, savenewwebaccesshistory.hitdt,
        savenewwebaccesshistory.sessionid, nullif(savenewwebaccesshistory.awardid, 0))
    RETURNING webaccesshistory.webaccesshistoryid INTO webaccesshistoryid;
END
$$;

-- ---- Addresses ---------------------------------------------------------------------------------

CREATE VIEW addressrow AS
    SELECT ad.addressid, ad.address1, ad.address2, ad.city, ad.stateprov, ad.postalcd, ad.countrycd,
        ad.validaddressfl, ad.primaryphone, ad.alternatephone, ad.email, ad.customerid,
        ad.demographictypecode, d.descr AS demographictypedescr, ad.shiptofl
    FROM address ad JOIN demographictype d ON d.code = ad.demographictypecode;

CREATE FUNCTION getaddress(addressid int4) RETURNS SETOF addressrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM addressrow r WHERE r.addressid = getaddress.addressid
$$;

CREATE FUNCTION getcustomeraddressesall(customerid int4) RETURNS SETOF addressrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM addressrow r WHERE r.customerid = getcustomeraddressesall.customerid ORDER BY r.addressid
$$;

CREATE FUNCTION savenewaddress(address1 varchar, address2 varchar, city varchar, stateprov varchar, postalcd varchar,
    countrycd varchar, validaddressfl boolean, primaryphone varchar, alternatephone varchar, email varchar,
    customerid int4, demographictype varchar, OUT addressid int4)
LANGUAGE sql AS $$
    INSERT INTO address (customerid, demographictypecode, address1, address2, city, stateprov, postalcd, countrycd,
        validaddressfl, primaryphone, alternatephone, email)
    VALUES (savenewaddress.customerid, upper(rtrim(savenewaddress.demographictype)), savenewaddress.address1,
        savenewaddress.address2, savenewaddress.city, savenewaddress.stateprov, savenewaddress.postalcd,
        rtrim(savenewaddress.countrycd), savenewaddress.validaddressfl, savenewaddress.primaryphone,
        savenewaddress.alternatephone, savenewaddress.email)
    RETURNING address.addressid
$$;

-- Updates the address; the number of rows updated comes back in rowcount.
CREATE FUNCTION saveexistingaddress(addressid int4, address1 varchar, address2 varchar, city varchar,
    stateprov varchar, postalcd varchar, countrycd varchar, validaddressfl boolean, primaryphone varchar,
    alternatephone varchar, email varchar, customerid int4, demographictype varchar, OUT rowcount int4)
LANGUAGE sql AS $$
    WITH u AS (
        UPDATE address SET customerid = saveexistingaddress.customerid,
            demographictypecode = upper(rtrim(saveexistingaddress.demographictype)),
            address1 = saveexistingaddress.address1, address2 = saveexistingaddress.address2,
            city = saveexistingaddress.city, stateprov = saveexistingaddress.stateprov,
            postalcd = saveexistingaddress.postalcd, countrycd = rtrim(saveexistingaddress.countrycd),
            validaddressfl = saveexistingaddress.validaddressfl, primaryphone = saveexistingaddress.primaryphone,
            alternatephone = saveexistingaddress.alternatephone, email = saveexistingaddress.email
        WHERE address.addressid = saveexistingaddress.addressid
        RETURNING 1)
    SELECT count(*)::int4 FROM u
$$;

CREATE FUNCTION deleteaddress(customerid int4, demographictype varchar) RETURNS void
LANGUAGE sql AS $$
    DELETE FROM address WHERE address.customerid = deleteaddress.customerid
      AND address.demographictypecode = upper(rtrim(deleteaddress.demographictype))
$$;

-- ---- Accounts of a customer --------------------------------------------------------------------

-- The customers of each account: its own customers and its authorized users.
CREATE VIEW customeraccount AS
    SELECT c.customerid, c.accountid FROM customer c WHERE c.accountid IS NOT NULL
    UNION SELECT c.customerid, c.parentaccountid FROM customer c WHERE c.parentaccountid IS NOT NULL;

-- The accounts of a customer in each program: one row for each of the account's segment values
-- that a program has, with the program and its client.
CREATE TYPE customeraccountrow AS (accountid int4, clientid int4, clienturn varchar, clientname varchar,
    programid int4, programurn varchar, programname varchar, segmentvalueid int4, segmentvaluename varchar,
    segmentvaluecode varchar);

CREATE FUNCTION customeraccountrows(customerid int4, accountid int4, segmentvalueid int4)
RETURNS SETOF customeraccountrow
LANGUAGE sql STABLE AS $$
    SELECT s.accountid, p.clientid, p.clienturn, p.clientname, p.programid, ps.programurn, p.name,
        s.segmentvalueid, v.name, v.code
    FROM accountsegmentvalue s
    JOIN programsegmentvalue ps ON ps.segmentvalueid = s.segmentvalueid
    JOIN segmentvalue v ON v.segmentvalueid = s.segmentvalueid
    LEFT JOIN program p ON lower(p.programurn) = lower(ps.programurn)
    WHERE (customeraccountrows.customerid IS NULL OR s.accountid IN (SELECT ca.accountid FROM customeraccount ca
           WHERE ca.customerid = customeraccountrows.customerid))
      AND (customeraccountrows.accountid IS NULL OR s.accountid = customeraccountrows.accountid)
      AND (customeraccountrows.segmentvalueid IS NULL OR s.segmentvalueid = customeraccountrows.segmentvalueid)
    ORDER BY s.accountid, ps.programurn, s.segmentvalueid
$$;

CREATE FUNCTION getcustomeraccountlistall(customerid int4) RETURNS SETOF customeraccountrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM customeraccountrows(getcustomeraccountlistall.customerid, NULL, NULL)
$$;

CREATE FUNCTION getcustomeraccountbyaccountidandsegmentvalueid(accountid int4, segmentvalueid int4)
RETURNS SETOF customeraccountrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM customeraccountrows(NULL, getcustomeraccountbyaccountidandsegmentvalueid.accountid,
        getcustomeraccountbyaccountidandsegmentvalueid.segmentvalueid)
$$;

RESET check_function_bodies;
