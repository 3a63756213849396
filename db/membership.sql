-- Membership, part one: segments and segment values, account history and its types, gift codes,
-- password hint questions, enrollment statuses, account groups, annual balances, point bank
-- accounts, redemption vehicles and Tsys accounts. Codes are matched without regard to case, as
-- SQL Server's default collation does. Some functions read the accounts and customers of
-- membership part two (account, customer, accountinprogram) and the roles of security; function
-- bodies are checked when they run, so the load order does not matter.
SET check_function_bodies = off;
CREATE SCHEMA IF NOT EXISTS loyaltyhq;

-- ---- Enrollment statuses ------------------------------------------------------------------------

-- What an account in each status may do. An account holds its status code (account part two).
CREATE TABLE enrollmentstatus (
    enrollmentstatusid serial PRIMARY KEY,
    code varchar(1) NOT NULL UNIQUE,
    name varchar(50) NOT NULL,
    forfeitpointsfl boolean NOT NULL DEFAULT false,
    redeemfl boolean NOT NULL DEFAULT false,
    customerwebaccessiblefl boolean NOT NULL DEFAULT false
);

-- New accounts are enrolled ("E", Account); AccountManager consolidates accounts ("C").
INSERT INTO enrollmentstatus (code, name, forfeitpointsfl, redeemfl, customerwebaccessiblefl) VALUES
    ('E', 'Enrolled', false, true, true),
    ('C', 'Consolidated', false, false, false),
    ('X', 'Closed', true, false, false);

CREATE TYPE enrollmentrow AS (enrollmentstatusid int4, enrollmentstatuscode varchar, enrollmentstatusname varchar,
    forfeitpointsfl boolean, redeemfl boolean, customerwebaccessiblefl boolean);

-- Enrollments.Load.
CREATE FUNCTION getenrollmentlistall() RETURNS SETOF enrollmentrow LANGUAGE sql STABLE AS $$
    SELECT e.enrollmentstatusid, e.code, e.name, e.forfeitpointsfl, e.redeemfl, e.customerwebaccessiblefl
    FROM enrollmentstatus e ORDER BY e.enrollmentstatusid
$$;

-- Enrollment.Load: the status of one account.
CREATE FUNCTION getenrollmentbyaccountid(accountid int4) RETURNS SETOF enrollmentrow LANGUAGE sql STABLE AS $$
    SELECT e.enrollmentstatusid, e.code, e.name, e.forfeitpointsfl, e.redeemfl, e.customerwebaccessiblefl
    FROM account a JOIN enrollmentstatus e ON upper(e.code) = upper(a.enrollmentstatuscode)
    WHERE a.accountid = getenrollmentbyaccountid.accountid
$$;

-- ---- Segments and segment values ----------------------------------------------------------------

-- A segment's values are either for rewards (IsRewardSegment) or for accounts (the account
-- segments); group segments hold the groups content is shown to.
CREATE TABLE segment (
    segmentid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255) NOT NULL,
    isrewardsegment boolean NOT NULL DEFAULT false,
    isgroupsegment boolean NOT NULL DEFAULT false
);

CREATE TABLE segmentvalue (
    segmentvalueid serial PRIMARY KEY,
    segmentid int4 NOT NULL REFERENCES segment,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255) NOT NULL,
    ratio numeric(10,4) NOT NULL DEFAULT 0,
    isdefaultsegmentvalue boolean NOT NULL DEFAULT false,
    iscontactcentervisiblefl boolean NOT NULL DEFAULT true
);

-- The segment values of an account (written by Account's SaveNewAccountSegmentAssociation).
CREATE TABLE accountsegmentvalue (
    associationid serial PRIMARY KEY,
    accountid int4 NOT NULL,
    segmentvalueid int4 NOT NULL REFERENCES segmentvalue
);

-- The segment values of a reward (RewardSegmentValueAssociation).
CREATE TABLE awardsegmentvalue (
    awardsegmentid serial PRIMARY KEY,
    awardid int4 NOT NULL,
    segmentvalueid int4 NOT NULL REFERENCES segmentvalue
);

-- The segment values of a program, and whether anonymous visitors get them.
CREATE TABLE programsegmentvalue (
    programurn varchar(255) NOT NULL,
    segmentvalueid int4 NOT NULL REFERENCES segmentvalue,
    anonymousfl boolean NOT NULL DEFAULT false,
    PRIMARY KEY (programurn, segmentvalueid)
);

-- The segment values a survey targets.
CREATE TABLE surveysegmentvalue (
    surveyid int4 NOT NULL,
    segmentvalueid int4 NOT NULL REFERENCES segmentvalue,
    PRIMARY KEY (surveyid, segmentvalueid)
);

-- The group every visitor is in (SegmentValues adds it to an account's group segment values).
INSERT INTO segment (code, name, descr, isgroupsegment) VALUES ('Group', 'Group', 'Content groups', true);
INSERT INTO segmentvalue (segmentid, code, name, descr)
    SELECT segmentid, 'Everyone', 'Everyone', 'Every visitor' FROM segment WHERE code = 'Group';

-- Segment.SetValues
CREATE VIEW segmentrow AS
    SELECT s.segmentid, s.code, s.name, s.descr, s.isrewardsegment FROM segment s;

CREATE FUNCTION getsegment(segmentid int4) RETURNS SETOF segmentrow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentrow r WHERE r.segmentid = getsegment.segmentid
$$;

CREATE FUNCTION getsegmentbycode(code varchar) RETURNS SETOF segmentrow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentrow r WHERE upper(r.code) = upper(getsegmentbycode.code)
$$;

CREATE FUNCTION getsegmentlistall() RETURNS SETOF segmentrow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentrow r ORDER BY r.name
$$;

-- Segments by extended criteria: each criterion that is given is a part of the code, name or
-- description.
CREATE FUNCTION getsegmentsbyextendedcriteria(code varchar, name varchar, descr varchar)
RETURNS SETOF segmentrow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentrow r
    WHERE r.code ILIKE '%' || coalesce(getsegmentsbyextendedcriteria.code, '') || '%'
      AND r.name ILIKE '%' || coalesce(getsegmentsbyextendedcriteria.name, '') || '%'
      AND r.descr ILIKE '%' || coalesce(getsegmentsbyextendedcriteria.descr, '') || '%'
    ORDER BY r.name
$$;

CREATE FUNCTION savenewsegment(name varchar, code varchar, description varchar, isrewardsegment boolean,
    OUT segmentid int4) LANGUAGE sql AS $$
    INSERT INTO segment (name, code, descr, isrewardsegment)
    VALUES (savenewsegment.name, savenewsegment.code, savenewsegment.description, savenewsegment.isrewardsegment)
    RETURNING segment.segmentid
$$;

CREATE FUNCTION saveexistingsegment(segmentid int4, name varchar, code varchar, description varchar,
    isrewardsegment boolean) RETURNS void LANGUAGE sql AS $$
    UPDATE segment s SET name = saveexistingsegment.name, code = saveexistingsegment.code,
        descr = saveexistingsegment.description, isrewardsegment = saveexistingsegment.isrewardsegment
    WHERE s.segmentid = saveexistingsegment.segmentid
$$;

-- SegmentValue.SetValues: the value and its segment.
CREATE VIEW segmentvaluerow AS
    SELECT v.segmentvalueid, v.name, v.code, v.descr, v.ratio, v.segmentid, v.isdefaultsegmentvalue,
           s.code AS segmentcode, s.name AS segmentname, s.descr AS segmentdescr, s.isrewardsegment,
           v.iscontactcentervisiblefl
    FROM segmentvalue v JOIN segment s ON s.segmentid = v.segmentid;

CREATE FUNCTION getsegmentvalue(segmentvalueid int4) RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentvaluerow r WHERE r.segmentvalueid = getsegmentvalue.segmentvalueid
$$;

CREATE FUNCTION getsegmentvaluebycode(code varchar) RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentvaluerow r WHERE upper(r.code) = upper(getsegmentvaluebycode.code)
$$;

-- The segment is named by its code.
CREATE FUNCTION savenewsegmentvalue(name varchar, code varchar, descr varchar, ratio numeric, segmentcode varchar,
    isdefaultsegmentvalue boolean, OUT segmentvalueid int4) LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE found int4;
BEGIN
    SELECT s.segmentid INTO found FROM segment s WHERE upper(s.code) = upper(segmentcode);
    IF found IS NULL THEN
        RAISE EXCEPTION 'No segment has the code %.', segmentcode;
    END IF;
    INSERT INTO segmentvalue (segmentid, name, code, descr, ratio, isdefaultsegmentvalue)
    VALUES (found, name, code, descr, ratio, isdefaultsegmentvalue)
    RETURNING segmentvalue.segmentvalueid INTO segmentvalueid;
END
$$;

CREATE FUNCTION saveexistingsegmentvalue(segmentvalueid int4, name varchar, code varchar, descr varchar,
    ratio numeric, segmentcode varchar, isdefaultsegmentvalue boolean) RETURNS void LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE found int4;
BEGIN
    SELECT s.segmentid INTO found FROM segment s WHERE upper(s.code) = upper(segmentcode);
    IF found IS NULL THEN
        RAISE EXCEPTION 'No segment has the code %.', segmentcode;
    END IF;
    UPDATE segmentvalue v SET segmentid = found, name = name, code = code, descr = descr, ratio = ratio,
        isdefaultsegmentvalue = isdefaultsegmentvalue
    WHERE v.segmentvalueid = segmentvalueid;
END
$$;

-- SegmentValues.Load, one function for each filter combination.
CREATE FUNCTION getsegmentvaluelistall() RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentvaluerow r ORDER BY r.segmentname, r.name
$$;

CREATE FUNCTION getsegmentvaluelistbyreward(rewardid int4) RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT r.* FROM segmentvaluerow r JOIN awardsegmentvalue a ON a.segmentvalueid = r.segmentvalueid
    WHERE a.awardid = getsegmentvaluelistbyreward.rewardid ORDER BY r.name
$$;

-- The values of an account; with a program, only the values the program has.
CREATE FUNCTION getsegmentvaluelistbyaccount(accountid int4, programurn varchar DEFAULT NULL)
RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT r.* FROM segmentvaluerow r JOIN accountsegmentvalue a ON a.segmentvalueid = r.segmentvalueid
    WHERE a.accountid = getsegmentvaluelistbyaccount.accountid
      AND (getsegmentvaluelistbyaccount.programurn IS NULL OR EXISTS (SELECT 1 FROM programsegmentvalue p
           WHERE p.segmentvalueid = r.segmentvalueid AND upper(p.programurn) = upper(getsegmentvaluelistbyaccount.programurn)))
    ORDER BY r.name
$$;

-- The values of an account whose segments are (or are not) account segments, that is not reward
-- segments.
CREATE FUNCTION getsegmentvaluelistbyaccountandisaccountsegment(accountid int4, isaccountsegment boolean)
RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT r.* FROM segmentvaluerow r JOIN accountsegmentvalue a ON a.segmentvalueid = r.segmentvalueid
    WHERE a.accountid = getsegmentvaluelistbyaccountandisaccountsegment.accountid
      AND r.isrewardsegment = NOT getsegmentvaluelistbyaccountandisaccountsegment.isaccountsegment
    ORDER BY r.name
$$;

CREATE FUNCTION getsegmentvaluelistbyaccountandisgroupsegment(accountid int4, isgroupsegment boolean)
RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT r.* FROM segmentvaluerow r JOIN accountsegmentvalue a ON a.segmentvalueid = r.segmentvalueid
    JOIN segment s ON s.segmentid = r.segmentid
    WHERE a.accountid = getsegmentvaluelistbyaccountandisgroupsegment.accountid
      AND s.isgroupsegment = getsegmentvaluelistbyaccountandisgroupsegment.isgroupsegment
    ORDER BY r.name
$$;

CREATE FUNCTION getsegmentvaluelistbydefaultfl(defaultfl boolean) RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentvaluerow r WHERE r.isdefaultsegmentvalue = getsegmentvaluelistbydefaultfl.defaultfl
    ORDER BY r.segmentname, r.name
$$;

CREATE FUNCTION getsegmentvaluelistbysegment(segmentcode varchar) RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentvaluerow r WHERE upper(r.segmentcode) = upper(getsegmentvaluelistbysegment.segmentcode)
    ORDER BY r.name
$$;

CREATE FUNCTION getsegmentvaluelistbysurvey(surveyid int4) RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT r.* FROM segmentvaluerow r JOIN surveysegmentvalue s ON s.segmentvalueid = r.segmentvalueid
    WHERE s.surveyid = getsegmentvaluelistbysurvey.surveyid ORDER BY r.name
$$;

-- Extended criteria: the segment's code when given, and parts of the value's name, code and
-- description.
CREATE FUNCTION getsegmentvaluesbyextendedcriteria(segmentcode varchar, name varchar, code varchar, description varchar)
RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT * FROM segmentvaluerow r
    WHERE (coalesce(getsegmentvaluesbyextendedcriteria.segmentcode, '') = ''
           OR upper(r.segmentcode) = upper(getsegmentvaluesbyextendedcriteria.segmentcode))
      AND r.name ILIKE '%' || coalesce(getsegmentvaluesbyextendedcriteria.name, '') || '%'
      AND r.code ILIKE '%' || coalesce(getsegmentvaluesbyextendedcriteria.code, '') || '%'
      AND r.descr ILIKE '%' || coalesce(getsegmentvaluesbyextendedcriteria.description, '') || '%'
    ORDER BY r.segmentname, r.name
$$;

CREATE FUNCTION getsegmentvaluelistbyprogramurnandanonymousfl(programurn varchar, anonymousfl boolean)
RETURNS SETOF segmentvaluerow LANGUAGE sql STABLE AS $$
    SELECT r.* FROM segmentvaluerow r JOIN programsegmentvalue p ON p.segmentvalueid = r.segmentvalueid
    WHERE upper(p.programurn) = upper(getsegmentvaluelistbyprogramurnandanonymousfl.programurn)
      AND p.anonymousfl = getsegmentvaluelistbyprogramurnandanonymousfl.anonymousfl
    ORDER BY r.name
$$;

-- RewardSegmentValueAssociation
CREATE FUNCTION savenewawardsegmentvalueassociation(awardid int4, segmentvalueid int4, OUT associationid int4)
LANGUAGE sql AS $$
    INSERT INTO awardsegmentvalue (awardid, segmentvalueid)
    VALUES (savenewawardsegmentvalueassociation.awardid, savenewawardsegmentvalueassociation.segmentvalueid)
    RETURNING awardsegmentvalue.awardsegmentid
$$;

CREATE FUNCTION saveexistingawardsegmentvalueassociation(associationid int4, awardid int4, segmentvalueid int4)
RETURNS void LANGUAGE sql AS $$
    UPDATE awardsegmentvalue a SET awardid = saveexistingawardsegmentvalueassociation.awardid,
        segmentvalueid = saveexistingawardsegmentvalueassociation.segmentvalueid
    WHERE a.awardsegmentid = saveexistingawardsegmentvalueassociation.associationid
$$;

CREATE FUNCTION deleteawardsegmentvalueassociation(associationid int4) RETURNS void LANGUAGE sql AS $$
    DELETE FROM awardsegmentvalue a WHERE a.awardsegmentid = deleteawardsegmentvalueassociation.associationid
$$;

-- ---- Account history types ---------------------------------------------------------------------

CREATE TABLE accounthistorytype (
    accounthistorytypeid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255),
    autofollowupfl boolean NOT NULL DEFAULT false,
    purgefl boolean NOT NULL DEFAULT false,
    displayoncustomerwebfl boolean NOT NULL DEFAULT false,
    accounthistoryshowfl boolean NOT NULL DEFAULT false,
    adjustmentselectfl boolean NOT NULL DEFAULT false,
    dispositionselectfl boolean NOT NULL DEFAULT false
);

-- The types the library's own account histories name.
INSERT INTO accounthistorytype (code, name, descr, displayoncustomerwebfl, accounthistoryshowfl) VALUES
    ('Enrolled', 'Enrolled', 'The account was enrolled.', true, true),
    ('RequestNewEnrollStatus', 'Enrollment Status Change', 'The account''s enrollment status changed.', true, true),
    ('AccountLocked', 'Account Locked', 'The account was locked.', false, true),
    ('AccountUnLocked', 'Account Unlocked', 'The account was unlocked.', false, true),
    ('Adjustment', 'Point Adjustment', 'Points were adjusted.', true, true),
    ('PointTransfer', 'Point Transfer', 'Points were transferred between accounts.', true, true),
    ('AcctConsolidation', 'Account Consolidation', 'The account was consolidated into another.', true, true),
    ('AuthUserCreated', 'Authorized User Created', 'An authorized user was added.', false, true),
    ('CustInfoChange', 'Customer Information Change', 'The customer''s information changed.', false, true),
    ('LockedFailedLogins', 'Locked After Failed Logins', 'The customer was locked after failed logins.', false, true),
    ('UnlockedFailedLogins', 'Unlocked After Failed Logins', 'The customer was unlocked.', false, true),
    ('CustomerUpdate', 'Customer Update', 'The customer was updated.', false, true);

-- AccountHistoryType.SetValues
CREATE VIEW accounthistorytyperow AS
    SELECT t.accounthistorytypeid, t.name, t.descr, t.code, t.autofollowupfl, t.purgefl, t.displayoncustomerwebfl,
           t.dispositionselectfl, t.accounthistoryshowfl, t.adjustmentselectfl
    FROM accounthistorytype t;

CREATE FUNCTION getaccounthistorytype(accounthistorytypeid int4) RETURNS SETOF accounthistorytyperow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistorytyperow r WHERE r.accounthistorytypeid = getaccounthistorytype.accounthistorytypeid
$$;

CREATE FUNCTION getaccounthistorytypebycode(code varchar) RETURNS SETOF accounthistorytyperow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistorytyperow r WHERE upper(r.code) = upper(getaccounthistorytypebycode.code)
$$;

CREATE FUNCTION savenewaccounthistorytype(name varchar, descr varchar, code varchar, autofollowupfl boolean,
    purgefl boolean, accounthistoryshowfl boolean, adjustmentselectfl boolean, dispositionselectfl boolean,
    displayoncustomerwebfl boolean, OUT accounthistorytypeid int4) LANGUAGE sql AS $$
    INSERT INTO accounthistorytype (name, descr, code, autofollowupfl, purgefl, accounthistoryshowfl,
        adjustmentselectfl, dispositionselectfl, displayoncustomerwebfl)
    VALUES (savenewaccounthistorytype.name, savenewaccounthistorytype.descr, savenewaccounthistorytype.code,
        savenewaccounthistorytype.autofollowupfl, savenewaccounthistorytype.purgefl,
        savenewaccounthistorytype.accounthistoryshowfl, savenewaccounthistorytype.adjustmentselectfl,
        savenewaccounthistorytype.dispositionselectfl, savenewaccounthistorytype.displayoncustomerwebfl)
    RETURNING accounthistorytype.accounthistorytypeid
$$;

CREATE FUNCTION saveexistingaccounthistorytype(accounthistorytypeid int4, name varchar, descr varchar, code varchar,
    autofollowupfl boolean, purgefl boolean, accounthistoryshowfl boolean, adjustmentselectfl boolean,
    dispositionselectfl boolean, displayoncustomerwebfl boolean) RETURNS void LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE accounthistorytype t SET name = name, descr = descr, code = code, autofollowupfl = autofollowupfl,
        purgefl = purgefl, accounthistoryshowfl = accounthistoryshowfl, adjustmentselectfl = adjustmentselectfl,
        dispositionselectfl = dispositionselectfl, displayoncustomerwebfl = displayoncustomerwebfl
    WHERE t.accounthistorytypeid = accounthistorytypeid;
END
$$;

-- AccountHistoryTypes.Load
CREATE FUNCTION getaccounthistorytypelist() RETURNS SETOF accounthistorytyperow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistorytyperow r ORDER BY r.name
$$;

-- By code; the client code names the program's client, and every type here is the one client's.
CREATE FUNCTION getaccounthistorytypelistbycode(code varchar, clientcode varchar DEFAULT NULL)
RETURNS SETOF accounthistorytyperow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistorytyperow r WHERE upper(r.code) = upper(getaccounthistorytypelistbycode.code)
$$;

-- The types of a role, with the role's link and flags (RoleAccountHistoryTypeAssociation.SetValues)
-- in place of the type's own flags.
CREATE TYPE accounthistorytyperolerow AS (accounthistorytypeid int4, name varchar, descr varchar, code varchar,
    autofollowupfl boolean, purgefl boolean, displayoncustomerwebfl boolean, roleid int4, associationid int4,
    followupshowfl boolean, followupeventselectfl boolean, dispositionselectfl boolean, accounthistoryshowfl boolean,
    adjustmentselectfl boolean);

CREATE FUNCTION getaccounthistorytypelistbyrole(roleid int4) RETURNS SETOF accounthistorytyperolerow
LANGUAGE sql STABLE AS $$
    SELECT t.accounthistorytypeid, t.name, t.descr, t.code, t.autofollowupfl, t.purgefl, t.displayoncustomerwebfl,
           ra.roleid, ra.associationid, ra.followupshowfl, ra.followupeventselectfl, ra.dispositionselectfl,
           ra.accounthistoryshowfl, ra.adjustmentselectfl
    FROM accounthistorytype t JOIN roleaccounthistorytype ra ON ra.accounthistorytypeid = t.accounthistorytypeid
    WHERE ra.roleid = getaccounthistorytypelistbyrole.roleid ORDER BY t.name
$$;

-- The types one of the user's roles has the flag for (flag: the roleaccounthistorytype column).
CREATE FUNCTION accounthistorytypesofuser(userid int4, flag text) RETURNS SETOF accounthistorytyperow
LANGUAGE sql STABLE AS $$
    SELECT r.* FROM accounthistorytyperow r
    WHERE EXISTS (SELECT 1 FROM roleaccounthistorytype ra JOIN userrole ur ON ur.roleid = ra.roleid
        WHERE ra.accounthistorytypeid = r.accounthistorytypeid AND ur.userid = accounthistorytypesofuser.userid
          AND CASE accounthistorytypesofuser.flag WHEN 'accounthistoryshowfl' THEN ra.accounthistoryshowfl
                  WHEN 'adjustmentselectfl' THEN ra.adjustmentselectfl WHEN 'dispositionselectfl' THEN ra.dispositionselectfl
                  WHEN 'followupeventselectfl' THEN ra.followupeventselectfl ELSE ra.followupshowfl END)
    ORDER BY r.name
$$;

CREATE FUNCTION getaccounthistorytypelistbyuseraccounthistoryshowflag(userid int4) RETURNS SETOF accounthistorytyperow
LANGUAGE sql STABLE AS $$ SELECT * FROM accounthistorytypesofuser($1, 'accounthistoryshowfl') $$;

CREATE FUNCTION getaccounthistorytypelistbyuseradjustmentselectflag(userid int4) RETURNS SETOF accounthistorytyperow
LANGUAGE sql STABLE AS $$ SELECT * FROM accounthistorytypesofuser($1, 'adjustmentselectfl') $$;

CREATE FUNCTION getaccounthistorytypelistbyuserdispositionselectflag(userid int4) RETURNS SETOF accounthistorytyperow
LANGUAGE sql STABLE AS $$ SELECT * FROM accounthistorytypesofuser($1, 'dispositionselectfl') $$;

CREATE FUNCTION getaccounthistorytypelistbyuserfollowupeventselectflag(userid int4) RETURNS SETOF accounthistorytyperow
LANGUAGE sql STABLE AS $$ SELECT * FROM accounthistorytypesofuser($1, 'followupeventselectfl') $$;

CREATE FUNCTION getaccounthistorytypelistbyuserfollowupshowflag(userid int4) RETURNS SETOF accounthistorytyperow
LANGUAGE sql STABLE AS $$ SELECT * FROM accounthistorytypesofuser($1, 'followupshowfl') $$;

-- ---- Account history ----------------------------------------------------------------------------

CREATE TABLE accounthistory (
    accounthistoryid serial PRIMARY KEY,
    historydt timestamp NOT NULL,
    accountid int4 NOT NULL,
    customerid int4,
    logonuser varchar(256) NOT NULL,
    followupfl boolean NOT NULL DEFAULT false,
    comment varchar(2000) NOT NULL,
    importbatchid int4,
    exportbatchid int4,
    sourcecd varchar(1),
    accounthistorytypeid int4 NOT NULL REFERENCES accounthistorytype,
    parentaccounthistoryid int4,
    ispointadjustment boolean NOT NULL DEFAULT false,
    subclientnumber varchar(30),
    productnumber varchar(3),
    projectnumber varchar(25),
    subprojectnumber varchar(8),
    points numeric(19,4),
    pointtype varchar(24)
);
CREATE INDEX accounthistory_account ON accounthistory (accountid, historydt);
CREATE INDEX accounthistory_customer ON accounthistory (customerid, historydt);

-- The histories whose follow-up calls are queued (types with AutoFollowUpFl).
CREATE TABLE callfollowupqueue (
    callfollowupqueueid serial PRIMARY KEY,
    accounthistoryid int4 NOT NULL REFERENCES accounthistory,
    queuedt timestamp NOT NULL DEFAULT now()
);

CREATE TYPE accounthistoryrow AS (accounthistoryid int4, historydt timestamp, accountid int4, customerid int4,
    logonuser varchar, followupfl boolean, comment varchar, importbatchid int4, sourceid int4, sourcecd varchar,
    sourcedescription varchar, accounthistorytypeid int4, accounthistorytypecode varchar,
    accounthistorytypename varchar, exportbatchid int4, externalaccount varchar, parentaccounthistoryid int4);

-- AccountHistory.SetValues: the history with its type and the account's number. Every list below
-- goes through this, newest first; displayonly keeps the types shown on the customer web site and
-- programurn the accounts of that program.
CREATE FUNCTION accounthistoryrows(accounthistoryid int4, accountid int4, customerid int4, startdate timestamp,
    enddate timestamp, followuponly boolean, displayonly boolean, programurn varchar)
RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT h.accounthistoryid, h.historydt, h.accountid, h.customerid, h.logonuser, h.followupfl, h.comment,
           h.importbatchid, s.sourceid, h.sourcecd, s.descr, t.accounthistorytypeid, t.code, t.name,
           h.exportbatchid, a.externalaccount::varchar, h.parentaccounthistoryid
    FROM accounthistory h JOIN accounthistorytype t ON t.accounthistorytypeid = h.accounthistorytypeid
    LEFT JOIN account a ON a.accountid = h.accountid
    -- Codes are not unique, so the first source with the code is taken and no row is repeated.
    LEFT JOIN LATERAL (SELECT * FROM source s WHERE lower(s.code) = lower(h.sourcecd) ORDER BY s.sourceid LIMIT 1) s ON true
    WHERE ($1 IS NULL OR h.accounthistoryid = $1)
      AND ($2 IS NULL OR h.accountid = $2)
      AND ($3 IS NULL OR h.customerid = $3)
      AND ($4 IS NULL OR h.historydt >= $4)
      AND ($5 IS NULL OR h.historydt <= $5)
      AND (NOT coalesce($6, false) OR h.followupfl)
      AND (NOT coalesce($7, false) OR t.displayoncustomerwebfl)
      AND ($8 IS NULL OR accountinprogram(h.accountid, $8))
    ORDER BY h.historydt DESC, h.accounthistoryid DESC
$$;

CREATE FUNCTION getaccounthistory(accounthistoryid int4) RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistoryrows($1, NULL, NULL, NULL, NULL, NULL, NULL, NULL)
$$;

CREATE FUNCTION getaccounthistorylistall(followuponly boolean) RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistoryrows(NULL, NULL, NULL, NULL, NULL, $1, NULL, NULL)
$$;

CREATE FUNCTION getaccounthistorylistbycustomer(customerid int4, followuponly boolean)
RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistoryrows(NULL, NULL, $1, NULL, NULL, $2, NULL, NULL)
$$;

CREATE FUNCTION getaccounthistorylistbycustomerdaterange(customerid int4, historydatestart timestamp,
    historydateend timestamp, followuponly boolean) RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistoryrows(NULL, NULL, $1, $2, $3, $4, NULL, NULL)
$$;

CREATE FUNCTION getaccounthistorylistbyaccount(accountid int4, followuponly boolean)
RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistoryrows(NULL, $1, NULL, NULL, NULL, $2, NULL, NULL)
$$;

CREATE FUNCTION getaccounthistorylistbyaccountdaterange(accountid int4, historydatestart timestamp,
    historydateend timestamp, followuponly boolean) RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistoryrows(NULL, $1, NULL, $2, $3, $4, NULL, NULL)
$$;

CREATE FUNCTION getaccounthistorylistbydisplayoncustomerwebflag(accountid int4, displayoncustomerwebfl boolean)
RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistoryrows(NULL, $1, NULL, NULL, NULL, NULL, $2, NULL)
$$;

CREATE FUNCTION getaccounthistorylistbyprogram(followuponly boolean, programurn varchar)
RETURNS SETOF accounthistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM accounthistoryrows(NULL, NULL, NULL, NULL, NULL, $1, NULL, $2)
$$;

-- AccountHistory.SaveNew: the type is named by its code.
CREATE FUNCTION savenewaccounthistory(ispointadjustment boolean, subclientnumber varchar, productnumber varchar,
    projectnumber varchar, subprojectnumber varchar, points numeric, pointtype varchar, historydate timestamp,
    logonuser varchar, followupfl boolean, comment varchar, importbatchid int4, customerid int4, sourcecode varchar,
    accounthistorytypecode varchar, exportbatchid int4, accountid int4, parentaccounthistoryid int4,
    OUT accounthistoryid int4) LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE typeid int4;
BEGIN
    SELECT t.accounthistorytypeid INTO typeid FROM accounthistorytype t WHERE upper(t.code) = upper(accounthistorytypecode);
    IF typeid IS NULL THEN
        RAISE EXCEPTION 'No account history type has the code %.', accounthistorytypecode;
    END IF;
    INSERT INTO accounthistory (historydt, accountid, customerid, logonuser, followupfl, comment, importbatchid,
        exportbatchid, sourcecd, accounthistorytypeid, parentaccounthistoryid, ispointadjustment, subclientnumber,
        productnumber, projectnumber, subprojectnumber, points, pointtype)
    VALUES (historydate, accountid, customerid, logonuser, followupfl, comment, importbatchid, exportbatchid,
        sourcecode, typeid, parentaccounthistoryid, ispointadjustment, subclientnumber, productnumber,
        projectnumber, subprojectnumber, points, pointtype)
    RETURNING accounthistory.accounthistoryid INTO accounthistoryid;
END
$$;

CREATE FUNCTION saveexistingaccounthistory(accounthistoryid int4, ispointadjustment boolean, historydate timestamp,
    logonuser varchar, followupfl boolean, comment varchar, importbatchid int4, customerid int4, sourcecode varchar,
    accounthistorytypecode varchar, exportbatchid int4, accountid int4, parentaccounthistoryid int4)
RETURNS void LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE typeid int4;
BEGIN
    SELECT t.accounthistorytypeid INTO typeid FROM accounthistorytype t WHERE upper(t.code) = upper(accounthistorytypecode);
    IF typeid IS NULL THEN
        RAISE EXCEPTION 'No account history type has the code %.', accounthistorytypecode;
    END IF;
    UPDATE accounthistory h SET ispointadjustment = ispointadjustment, historydt = historydate,
        logonuser = logonuser, followupfl = followupfl, comment = comment, importbatchid = importbatchid,
        customerid = customerid, sourcecd = sourcecode, accounthistorytypeid = typeid, exportbatchid = exportbatchid,
        accountid = accountid, parentaccounthistoryid = parentaccounthistoryid
    WHERE h.accounthistoryid = accounthistoryid;
END
$$;

CREATE FUNCTION savenewcallfollowupqueue(accounthistoryid int4) RETURNS void LANGUAGE sql AS $$
    INSERT INTO callfollowupqueue (accounthistoryid) VALUES (savenewcallfollowupqueue.accounthistoryid)
$$;

-- ---- Gift codes ---------------------------------------------------------------------------------

-- A gift code given to an account, good for a year. Its customer is the account's primary
-- customer, or in a customer's list the customer, whose account holds it.
CREATE TABLE giftcode (
    accountgiftid serial PRIMARY KEY,
    giftcode varchar(50) NOT NULL,
    accountid int4 NOT NULL,
    status varchar(50) NOT NULL,
    tierid int4 NOT NULL,
    promosegmentvalueid int4 NOT NULL,
    orderid int4,
    redemptiondate timestamp,
    declinedate timestamp,
    expirationdate timestamp NOT NULL DEFAULT (now() + interval '1 year'),
    productsegmentvaluecode varchar(24)
);

CREATE TYPE giftcoderow AS (accountgiftid int4, giftcode varchar, accountid int4, customerid int4, status varchar,
    tierid int4, redemptiondate timestamp, declinedate timestamp, promosegmentvalueid int4,
    productsegmentvaluecode varchar, orderid int4, expirationdate timestamp);

CREATE FUNCTION giftcoderows(code varchar, customerid int4) RETURNS SETOF giftcoderow LANGUAGE sql STABLE AS $$
    SELECT g.accountgiftid, g.giftcode, g.accountid, coalesce($2, a.primarycustomerid), g.status, g.tierid,
           g.redemptiondate, g.declinedate, g.promosegmentvalueid, g.productsegmentvaluecode, g.orderid,
           g.expirationdate
    FROM giftcode g LEFT JOIN account a ON a.accountid = g.accountid
    WHERE ($1 IS NULL OR upper(g.giftcode) = upper($1))
      AND ($2 IS NULL OR g.accountid IN (SELECT c.accountid FROM customer c WHERE c.customerid = $2))
    ORDER BY g.accountgiftid
$$;

CREATE FUNCTION getcustomergiftcodebygiftcode(giftcode varchar) RETURNS SETOF giftcoderow LANGUAGE sql STABLE AS $$
    SELECT * FROM giftcoderows($1, NULL)
$$;

CREATE FUNCTION getcustomergiftcodesall(customerid int4) RETURNS SETOF giftcoderow LANGUAGE sql STABLE AS $$
    SELECT * FROM giftcoderows(NULL, $1)
$$;

CREATE FUNCTION savenewgiftcode(giftcode varchar, accountid int4, status varchar, tierid int4,
    promosegmentvalueid int4, orderid int4, OUT accountgiftid int4) LANGUAGE sql AS $$
    INSERT INTO giftcode (giftcode, accountid, status, tierid, promosegmentvalueid, orderid)
    VALUES ($1, $2, $3, $4, $5, nullif($6, 0))
    RETURNING giftcode.accountgiftid
$$;

-- RowCount: the number of rows updated.
CREATE FUNCTION saveexistinggiftcode(accountgiftid int4, giftcode varchar, accountid int4, status varchar,
    tierid int4, promosegmentvalueid int4, orderid int4, OUT "rowcount" int4) LANGUAGE plpgsql AS $$
BEGIN
    UPDATE giftcode g SET giftcode = $2, accountid = $3, status = $4, tierid = $5, promosegmentvalueid = $6,
        orderid = nullif($7, 0)
    WHERE g.accountgiftid = $1;
    GET DIAGNOSTICS "rowcount" = ROW_COUNT;
END
$$;

CREATE FUNCTION deletegiftcode(giftcodeid int4) RETURNS void LANGUAGE sql AS $$
    DELETE FROM giftcode g WHERE g.accountgiftid = deletegiftcode.giftcodeid
$$;

-- ---- Password hint questions --------------------------------------------------------------------

CREATE TABLE passwordhintquestion (
    passwordhintquestionid serial PRIMARY KEY,
    question varchar(255) NOT NULL,
    programurn varchar(255)
);

-- The questions a sign-up page offers, in every program (programurn NULL).
INSERT INTO passwordhintquestion (question) VALUES
    ('What is your mother''s maiden name?'),
    ('What was the name of your first pet?'),
    ('In what city were you born?'),
    ('What was the name of your elementary school?');

CREATE FUNCTION getpasswordhintquestion(passwordhintquestionid int4)
RETURNS TABLE (passwordhintquestionid int4, question varchar) LANGUAGE sql STABLE AS $$
    SELECT q.passwordhintquestionid, q.question FROM passwordhintquestion q WHERE q.passwordhintquestionid = $1
$$;

-- The questions of a program: its own and those of every program.
CREATE FUNCTION getpasswordhintquestionlistall(programurn varchar)
RETURNS TABLE (passwordhintquestionid int4, question varchar) LANGUAGE sql STABLE AS $$
    SELECT q.passwordhintquestionid, q.question FROM passwordhintquestion q
    WHERE q.programurn IS NULL OR upper(q.programurn) = upper($1)
    ORDER BY q.passwordhintquestionid
$$;

-- ---- Account groups and annual balances ---------------------------------------------------------

-- The accounts grouped together (a household's or company's cards), each with the last four
-- digits of its number, its balance and the name of its product segment, as the nightly batch
-- leaves them.
CREATE TABLE accountgroup (
    accountgroupid int4 NOT NULL,
    accountid int4 NOT NULL,
    last4 varchar(4) NOT NULL,
    accountbalance numeric(19,4) NOT NULL DEFAULT 0,
    segmentname varchar(50),
    PRIMARY KEY (accountgroupid, accountid)
);

-- The accounts in the groups of the account, the account itself first.
CREATE TYPE accountgrouprow AS (accountid int4, last4 varchar, accountbalance numeric, segmentname varchar);

CREATE FUNCTION getaccountgroupbyaccountid(accountid int4) RETURNS SETOF accountgrouprow LANGUAGE sql STABLE AS $$
    SELECT DISTINCT ON (m.accountid <> $1, m.accountid) m.accountid, m.last4, m.accountbalance, m.segmentname
    FROM accountgroup g JOIN accountgroup m ON m.accountgroupid = g.accountgroupid
    WHERE g.accountid = $1
    ORDER BY m.accountid <> $1, m.accountid
$$;

-- The annual balance bonus of each anniversary year of an account (a custom attribute's history).
CREATE TABLE loyaltyhq.annualbalancebonus (
    customattributeinstancehistoryid serial PRIMARY KEY,
    accountid int4 NOT NULL,
    customattributeid int4 NOT NULL,
    annualbalancebonus numeric(19,4) NOT NULL,
    loginuser varchar(256),
    createdt timestamp NOT NULL DEFAULT now(),
    effectivedt timestamp,
    batchid int4,
    anniversaryyear int4 NOT NULL
);

CREATE FUNCTION loyaltyhq.getannualbonuslistbyaccountid(accountid int4) RETURNS SETOF loyaltyhq.annualbalancebonus
LANGUAGE sql STABLE AS $$
    SELECT * FROM loyaltyhq.annualbalancebonus b WHERE b.accountid = getannualbonuslistbyaccountid.accountid
    ORDER BY b.anniversaryyear
$$;

-- ---- Point bank accounts and redemption vehicles ------------------------------------------------

-- The client's products a point bank account can be opened for.
CREATE TABLE clientproduct (
    clientproductid serial PRIMARY KEY,
    productnumber varchar(3) NOT NULL,
    subclientnumber varchar(30) NOT NULL,
    productname varchar(50) NOT NULL,
    projectnumber varchar(25),
    subprojectnumber varchar(8)
);

-- A customer's account with the point bank; the customer's first one is the primary one.
CREATE TABLE loyaltyhq.pointbankaccount (
    pointbankaccountid serial PRIMARY KEY,
    accountnumber varchar(50) NOT NULL,
    customerid int4 NOT NULL,
    clientproductid int4 NOT NULL REFERENCES clientproduct,
    primaryfl boolean NOT NULL DEFAULT false,
    participantnumber varchar(50),
    createdby varchar(50),
    createddate timestamp NOT NULL DEFAULT now()
);

CREATE FUNCTION loyaltyhq.savenewpointbankaccount(accountnumber varchar, customerid int4, clientproductid int4,
    createdby varchar, OUT pointbankaccountid int4) LANGUAGE sql AS $$
    INSERT INTO loyaltyhq.pointbankaccount (accountnumber, customerid, clientproductid, createdby, primaryfl)
    VALUES ($1, $2, $3, $4, NOT EXISTS (SELECT 1 FROM loyaltyhq.pointbankaccount p WHERE p.customerid = $2))
    RETURNING pointbankaccount.pointbankaccountid
$$;

-- PointBankAccount.SetValues
CREATE TYPE pointbankaccountrow AS (pointbankaccountid int4, accountnumber varchar, productnumber varchar,
    subclientnumber varchar, clientproductid int4, productname varchar, primaryfl boolean, projectnumber varchar,
    subprojectnumber varchar, participantnumber varchar);

-- The point bank accounts of the customers of an account: its primary customer and the others
-- who hold it (membership part two's account and customer).
CREATE FUNCTION pointbankaccountrows(accountid int4, primaryfl boolean) RETURNS SETOF pointbankaccountrow
LANGUAGE sql STABLE AS $$
    SELECT p.pointbankaccountid, p.accountnumber, c.productnumber, c.subclientnumber, c.clientproductid,
           c.productname, p.primaryfl, c.projectnumber, c.subprojectnumber, p.participantnumber
    FROM loyaltyhq.pointbankaccount p JOIN clientproduct c ON c.clientproductid = p.clientproductid
    WHERE p.customerid IN (SELECT c.customerid FROM customer c WHERE c.accountid = $1
                           UNION SELECT a.primarycustomerid FROM account a WHERE a.accountid = $1)
      AND ($2 IS NULL OR p.primaryfl = $2)
    ORDER BY p.pointbankaccountid
$$;

CREATE FUNCTION getpointbankaccountlistbyaccountid(accountid int4) RETURNS SETOF pointbankaccountrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM pointbankaccountrows($1, NULL)
$$;

CREATE FUNCTION getpointbankaccountlistbyaccountidandprimaryfl(accountid int4, primaryfl boolean)
RETURNS SETOF pointbankaccountrow LANGUAGE sql STABLE AS $$
    SELECT * FROM pointbankaccountrows($1, $2)
$$;

-- The gift portal names an account by its account id.
CREATE FUNCTION getpointbankaccountlistbygiftportalaccountid(giftportalaccountid int4)
RETURNS SETOF pointbankaccountrow LANGUAGE sql STABLE AS $$
    SELECT * FROM pointbankaccountrows($1, NULL)
$$;

-- The ways of redeeming points (the LoyaltyHQ or AwardHQ site), each for a program and a product:
-- an account has the vehicles whose program and product segment values are both its own.
CREATE TABLE redemptionvehicle (
    redemptionvehicleid serial PRIMARY KEY,
    typecode varchar(24) NOT NULL,
    displayname varchar(50) NOT NULL,
    guestaccountnumber varchar(50),
    guestaccountpassword varchar(50),
    displayfl boolean NOT NULL DEFAULT true,
    programsegmentvalueid int4 NOT NULL REFERENCES segmentvalue,
    productsegmentvalueid int4 NOT NULL REFERENCES segmentvalue,
    clientproductid int4 REFERENCES clientproduct
);

CREATE FUNCTION getredemptionvehiclelistbyaccountid(accountid int4)
RETURNS TABLE (redemptionvehicleid int4, typecode varchar, displayname varchar, programsegmentcode varchar,
    productsegmentcode varchar, displayflag boolean, guestaccountnumber varchar, guestaccountpassword varchar,
    clientproductid int4, programsegmentvalueid int4, productsegmentvalueid int4) LANGUAGE sql STABLE AS $$
    SELECT r.redemptionvehicleid, r.typecode, r.displayname, pg.code, pd.code, r.displayfl, r.guestaccountnumber,
           r.guestaccountpassword, r.clientproductid, r.programsegmentvalueid, r.productsegmentvalueid
    FROM redemptionvehicle r
    JOIN segmentvalue pg ON pg.segmentvalueid = r.programsegmentvalueid
    JOIN segmentvalue pd ON pd.segmentvalueid = r.productsegmentvalueid
    WHERE r.programsegmentvalueid IN (SELECT a.segmentvalueid FROM accountsegmentvalue a WHERE a.accountid = $1)
      AND r.productsegmentvalueid IN (SELECT a.segmentvalueid FROM accountsegmentvalue a WHERE a.accountid = $1)
    ORDER BY r.redemptionvehicleid
$$;

-- ---- Tsys accounts ------------------------------------------------------------------------------

-- The card processor's (Tsys) accounts behind an account, as its statement files report them.
CREATE TABLE loyaltyhq.cardproducttype (
    cardproducttypeid serial PRIMARY KEY,
    name varchar(50) NOT NULL
);

CREATE TABLE loyaltyhq.tsysaccount (
    tsysaccountid int8 PRIMARY KEY,
    accountid int4 NOT NULL,
    statementdt int4,
    previousstatementdt int4,
    status varchar(10),
    cardproducttypeid int4 REFERENCES loyaltyhq.cardproducttype,
    earningsamount numeric(19,4) NOT NULL DEFAULT 0,
    opendt timestamp
);

CREATE TYPE loyaltyhq.tsysaccountrow AS (tsysaccountid int8, accountid int4, statementdt int4,
    previousstatementdt int4, status varchar, cardproducttypeid int4, cardproducttype varchar, earningsamount numeric,
    opendt timestamp);

CREATE FUNCTION loyaltyhq.gettsysaccountlistbyaccountid(accountid int4) RETURNS SETOF loyaltyhq.tsysaccountrow
LANGUAGE sql STABLE AS $$
    SELECT t.tsysaccountid, t.accountid, t.statementdt, t.previousstatementdt, t.status, t.cardproducttypeid,
           c.name, t.earningsamount, t.opendt
    FROM loyaltyhq.tsysaccount t LEFT JOIN loyaltyhq.cardproducttype c ON c.cardproducttypeid = t.cardproducttypeid
    WHERE t.accountid = $1 ORDER BY t.tsysaccountid
$$;

RESET check_function_bodies;

-- The types Account.AcceptTermsAndConditions records, from the call center or the web site
-- (added by membership part two).
INSERT INTO accounthistorytype (code, name, descr, displayoncustomerwebfl, accounthistoryshowfl) VALUES
    ('RequestActivate', 'Terms Accepted', 'The customer accepted the terms and conditions.', true, true),
    ('RequestActivateFromWeb', 'Terms Accepted on the Web', 'The customer accepted the terms and conditions on the web site.', true, true);
