-- Reward catalogue: rewards (Award rows), their types, categories, attributes, custom attributes,
-- inventories, on-hand statuses, point ranges, fee and role links, fulfilment channels and the
-- menu. Rewards are offered to segment values (membership's awardsegmentvalue), and an account
-- gets the rewards of its segment values (membership's accountsegmentvalue); the functions that
-- read other areas' tables are plpgsql, so they find them whatever the load order.

CREATE SCHEMA IF NOT EXISTS loyaltyhq;

CREATE TABLE awardtype (
    awardtypeid serial PRIMARY KEY,
    awardtypename varchar(50) NOT NULL,
    orderstatuscode varchar(24),
    reissuecount int4 NOT NULL DEFAULT 0,
    reissuedays int4 NOT NULL DEFAULT 0,
    code varchar(24) NOT NULL
);

CREATE TABLE award (
    awardid serial PRIMARY KEY,
    name varchar(100) NOT NULL,
    descr varchar(1000) NOT NULL DEFAULT '',
    points numeric(14,2) NOT NULL DEFAULT 0,
    awardtypeid int4 REFERENCES awardtype,
    fulfillmentchannelcd varchar(24) NOT NULL DEFAULT '',
    shippingmethodcd varchar(24) NOT NULL DEFAULT '',
    rushshippingmethodcd varchar(24) NOT NULL DEFAULT '',
    rushshippingmethodname varchar(50) NOT NULL DEFAULT '',
    rushshipfl boolean NOT NULL DEFAULT false,
    rushshipfee numeric(14,2) NOT NULL DEFAULT 0,
    sampleproductcd varchar(40) NOT NULL DEFAULT '',
    startdate timestamp,
    enddate timestamp,
    customerwebdisplayfl boolean NOT NULL DEFAULT false,
    customerwebredeemfl boolean NOT NULL DEFAULT false,
    servicecenterdisplayfl boolean NOT NULL DEFAULT false,
    servicecenterredeemfl boolean NOT NULL DEFAULT false,
    ivrdisplayfl boolean NOT NULL DEFAULT false,
    ivrredeemfl boolean NOT NULL DEFAULT false,
    tierid int4 NOT NULL DEFAULT 0,
    travelfl boolean NOT NULL DEFAULT false,
    certificatefl boolean NOT NULL DEFAULT false
);

-- A reward as Reward.SetValues reads it (procedures of other areas that return rewards use it).
CREATE VIEW awardrow AS
    SELECT a.awardid, a.name, a.descr, a.points, a.awardtypeid, coalesce(t.code, '') AS awardtypecode,
        a.fulfillmentchannelcd, a.shippingmethodcd, a.rushshippingmethodcd, a.rushshippingmethodname, a.rushshipfl,
        a.rushshipfee, a.sampleproductcd, a.startdate, a.enddate, a.customerwebdisplayfl, a.customerwebredeemfl,
        a.servicecenterdisplayfl, a.servicecenterredeemfl, a.ivrdisplayfl, a.ivrredeemfl, a.tierid, a.travelfl,
        a.certificatefl
    FROM award a LEFT JOIN awardtype t ON t.awardtypeid = a.awardtypeid;

CREATE TABLE awardcategory (
    categoryid serial PRIMARY KEY,
    name varchar(50) NOT NULL,
    descr varchar(255) NOT NULL DEFAULT '',
    code varchar(24) NOT NULL
);

CREATE TABLE awardcategoryassociation (
    associationid serial PRIMARY KEY,
    awardid int4 NOT NULL REFERENCES award,
    categoryid int4 NOT NULL REFERENCES awardcategory
);

-- The rewards a role may give (RewardRoleAssociation; Role.SaveRewards, Roles by reward).
CREATE TABLE awardroleassociation (
    associationid serial PRIMARY KEY,
    awardid int4 NOT NULL REFERENCES award,
    roleid int4 NOT NULL
);

-- The award-fee links; accounting.sql's fees by reward read them.
CREATE TABLE awardfeeassociation (
    associationid serial PRIMARY KEY,
    awardid int4 NOT NULL,
    feeid int4 NOT NULL
);

CREATE TABLE awardonhandstatus (
    onhandstatusid serial PRIMARY KEY,
    code varchar(24) NOT NULL UNIQUE,
    name varchar(50) NOT NULL,
    descr varchar(255) NOT NULL DEFAULT '',
    rank int4 NOT NULL DEFAULT 0
);

INSERT INTO awardonhandstatus (code, name, descr, rank) VALUES
    ('ONHAND', 'On hand', 'In stock', 1),
    ('DROPSHIP', 'Drop ship', 'Shipped by the vendor', 2),
    ('BACKORDER', 'Back order', 'Waiting for stock', 3),
    ('DISCONT', 'Discontinued', 'No longer available', 4);

CREATE TABLE awardinventory (
    awardinventoryid serial PRIMARY KEY,
    awardid int4 NOT NULL REFERENCES award,
    name varchar(100) NOT NULL DEFAULT '',
    productcd varchar(40) NOT NULL DEFAULT '',
    onhandstatuscode varchar(24) NOT NULL REFERENCES awardonhandstatus (code)
);

-- Types of attributes and of custom attributes.
CREATE TABLE awardattributetype (
    attributetypeid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL DEFAULT '',
    seqno int4 NOT NULL DEFAULT 0
);

CREATE TABLE awardattribute (
    attributeid serial PRIMARY KEY,
    attributetypeid int4 NOT NULL REFERENCES awardattributetype,
    name varchar(50) NOT NULL,
    code varchar(24) NOT NULL,
    descr varchar(255) NOT NULL DEFAULT ''
);

CREATE TABLE awardattributeassociation (
    associationid serial PRIMARY KEY,
    awardid int4 NOT NULL REFERENCES award,
    attributeid int4 NOT NULL REFERENCES awardattribute,
    seqno int4 NOT NULL DEFAULT 0
);

CREATE TABLE customattribute (
    customattributeid serial PRIMARY KEY,
    customattributetypeid int4 NOT NULL REFERENCES awardattributetype,
    name varchar(50) NOT NULL,
    code varchar(24) NOT NULL,
    description varchar(255) NOT NULL DEFAULT ''
);

CREATE TABLE awardcustomattribute (
    associationid serial PRIMARY KEY,
    awardid int4 NOT NULL REFERENCES award,
    customattributeid int4 NOT NULL REFERENCES customattribute,
    seqno int4 NOT NULL DEFAULT 0
);

CREATE TABLE customattributeproperty (
    propertyid serial PRIMARY KEY,
    customattributeid int4 NOT NULL REFERENCES customattribute,
    name varchar(50) NOT NULL,
    description varchar(255) NOT NULL DEFAULT '',
    type varchar(24) NOT NULL DEFAULT '',
    value varchar(255) NOT NULL DEFAULT '',
    extendeddata text NOT NULL DEFAULT ''
);

CREATE TABLE awardpointrange (
    pointrangeid serial PRIMARY KEY,
    minpoints int4 NOT NULL,
    maxpoints int4 NOT NULL,
    displaytext varchar(50) NOT NULL
);

CREATE TABLE fulfillmentchannel (
    fulfillmentchannelid serial PRIMARY KEY,
    fulfillmentchannelcd varchar(32) NOT NULL UNIQUE,
    descr varchar(255),
    acknowledgementfl boolean NOT NULL DEFAULT false,
    waitingperiod varchar(50),
    virtualinventoryfl boolean NOT NULL DEFAULT false,
    returnsserialnofl boolean NOT NULL DEFAULT false,
    useseedforserialnofl boolean NOT NULL DEFAULT false,
    usebankofserialnosfl boolean NOT NULL DEFAULT false,
    charityfl boolean NOT NULL DEFAULT false,
    ccgspecialprocessingfl boolean NOT NULL DEFAULT false
);

-- ---- Rewards ---------------------------------------------------------------------------------

-- The rewards that pass every criterion given (a null criterion passes all). An account gets
-- the rewards of its segment values, a user name those of the user's roles; onhandstatusfl keeps
-- rewards with stock on hand (an inventory neither discontinued nor back-ordered); the channel
-- flags keep rewards shown on the customer web or the service center; every keyword must be in
-- the name or the description.
CREATE FUNCTION awardsearch(accountid int4 DEFAULT NULL, categoryid int4 DEFAULT NULL, minpoints int4 DEFAULT NULL,
    maxpoints int4 DEFAULT NULL, keywords varchar DEFAULT NULL, onhandstatusfl boolean DEFAULT NULL,
    includecustomerwebrewards boolean DEFAULT NULL, includeservicecenterrewards boolean DEFAULT NULL,
    username varchar DEFAULT NULL, segmentvalueid int4 DEFAULT NULL, segmentvaluecode varchar DEFAULT NULL,
    programurn varchar DEFAULT NULL, productcd varchar DEFAULT NULL, rewardtype varchar DEFAULT NULL,
    onhandstatuscode varchar DEFAULT NULL)
RETURNS SETOF awardrow LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY SELECT r.* FROM awardrow r
    WHERE (awardsearch.accountid IS NULL OR EXISTS (SELECT 1 FROM awardsegmentvalue s
            JOIN accountsegmentvalue c ON c.segmentvalueid = s.segmentvalueid
            WHERE s.awardid = r.awardid AND c.accountid = awardsearch.accountid))
      AND (awardsearch.categoryid IS NULL OR EXISTS (SELECT 1 FROM awardcategoryassociation c
            WHERE c.awardid = r.awardid AND c.categoryid = awardsearch.categoryid))
      AND (awardsearch.minpoints IS NULL OR r.points >= awardsearch.minpoints)
      AND (awardsearch.maxpoints IS NULL OR awardsearch.maxpoints = 0 OR r.points <= awardsearch.maxpoints)
      AND (awardsearch.keywords IS NULL OR NOT EXISTS (SELECT 1 FROM regexp_split_to_table(trim(awardsearch.keywords), '\s+') w
            WHERE w <> '' AND strpos(upper(r.name || ' ' || r.descr), upper(w)) = 0))
      AND (awardsearch.onhandstatusfl IS NOT TRUE OR EXISTS (SELECT 1 FROM awardinventory i
            WHERE i.awardid = r.awardid AND i.onhandstatuscode NOT IN ('DISCONT', 'BACKORDER')))
      AND (coalesce(awardsearch.includecustomerwebrewards, false) = false AND coalesce(awardsearch.includeservicecenterrewards, false) = false
            OR awardsearch.includecustomerwebrewards AND r.customerwebdisplayfl
            OR awardsearch.includeservicecenterrewards AND r.servicecenterdisplayfl)
      AND (awardsearch.username IS NULL OR EXISTS (SELECT 1 FROM awardroleassociation ar
            JOIN userrole ur ON ur.roleid = ar.roleid JOIN vaultuser u ON u.userid = ur.userid
            WHERE ar.awardid = r.awardid AND upper(u.logonuser) = upper(trim(awardsearch.username))))
      AND (awardsearch.segmentvalueid IS NULL OR EXISTS (SELECT 1 FROM awardsegmentvalue s
            WHERE s.awardid = r.awardid AND s.segmentvalueid = awardsearch.segmentvalueid))
      AND (awardsearch.segmentvaluecode IS NULL OR EXISTS (SELECT 1 FROM awardsegmentvalue s
            JOIN segmentvalue v ON v.segmentvalueid = s.segmentvalueid
            WHERE s.awardid = r.awardid AND upper(v.code) = upper(trim(awardsearch.segmentvaluecode))
              AND (awardsearch.programurn IS NULL OR EXISTS (SELECT 1 FROM programsegmentvalue p
                    WHERE p.segmentvalueid = v.segmentvalueid AND upper(p.programurn) = upper(trim(awardsearch.programurn))))))
      AND (awardsearch.productcd IS NULL OR upper(r.sampleproductcd) = upper(trim(awardsearch.productcd))
            OR EXISTS (SELECT 1 FROM awardinventory i WHERE i.awardid = r.awardid
                AND upper(i.productcd) = upper(trim(awardsearch.productcd))))
      AND (awardsearch.rewardtype IS NULL OR upper(r.awardtypecode) = upper(trim(awardsearch.rewardtype)))
      AND (awardsearch.onhandstatuscode IS NULL OR EXISTS (SELECT 1 FROM awardinventory i
            WHERE i.awardid = r.awardid AND upper(i.onhandstatuscode) = upper(trim(awardsearch.onhandstatuscode))))
    ORDER BY r.name, r.awardid;
END $$;

CREATE FUNCTION getaward(awardid int4) RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardrow r WHERE r.awardid = getaward.awardid
$$;

CREATE FUNCTION getawardlistall() RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch()
$$;

CREATE FUNCTION getawardlistbyaccount(accountid int4, categoryid int4 DEFAULT NULL, minpoints int4 DEFAULT NULL,
    maxpoints int4 DEFAULT NULL, keywords varchar DEFAULT NULL, onhandstatusfl boolean DEFAULT NULL,
    includecustomerwebrewards boolean DEFAULT NULL, includeservicecenterrewards boolean DEFAULT NULL)
RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(accountid => $1, categoryid => $2, minpoints => $3, maxpoints => $4, keywords => $5,
        onhandstatusfl => $6, includecustomerwebrewards => $7, includeservicecenterrewards => $8)
$$;

CREATE FUNCTION getawardlistbyaccountandusername(accountid int4, username varchar, categoryid int4 DEFAULT NULL,
    minpoints int4 DEFAULT NULL, maxpoints int4 DEFAULT NULL, keywords varchar DEFAULT NULL,
    onhandstatusfl boolean DEFAULT NULL, includecustomerwebrewards boolean DEFAULT NULL,
    includeservicecenterrewards boolean DEFAULT NULL)
RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(accountid => $1, username => $2, categoryid => $3, minpoints => $4, maxpoints => $5,
        keywords => $6, onhandstatusfl => $7, includecustomerwebrewards => $8, includeservicecenterrewards => $9)
$$;

CREATE FUNCTION getawardlistbyawardcategory(categoryid int4) RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(categoryid => $1)
$$;

CREATE FUNCTION getawardlistbyonhandstatus(onhandstatuscode varchar) RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(onhandstatuscode => $1)
$$;

CREATE FUNCTION getawardlistbysegmentvalue(segmentvalueid int4) RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(segmentvalueid => $1)
$$;

CREATE FUNCTION getawardlistbysegmentvalueandusername(segmentvalueid int4, username varchar)
RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(segmentvalueid => $1, username => $2)
$$;

-- The library names the product code, segment value code and program parameters with a
-- trailing space ("@ProductCd "), so these arguments carry it too.
CREATE FUNCTION getawardlistbyproductcd("productcd " varchar) RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(productcd => $1)
$$;

CREATE FUNCTION getawardlistbysegmentvalueandproductcd(segmentvalueid int4, "productcd " varchar)
RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(segmentvalueid => $1, productcd => $2)
$$;

CREATE FUNCTION getawardlistbysegmentvalueandrewardtype(segmentvalueid int4, rewardtype varchar)
RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(segmentvalueid => $1, rewardtype => $2)
$$;

CREATE FUNCTION getawardlistbysegmentvaluecode("segmentvaluecode " varchar, "programurn " varchar DEFAULT NULL,
    categoryid int4 DEFAULT NULL, minpoints int4 DEFAULT NULL, maxpoints int4 DEFAULT NULL, keywords varchar DEFAULT NULL,
    onhandstatusfl boolean DEFAULT NULL, includecustomerwebrewards boolean DEFAULT NULL,
    includeservicecenterrewards boolean DEFAULT NULL)
RETURNS SETOF awardrow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardsearch(segmentvaluecode => $1, programurn => $2, categoryid => $3, minpoints => $4,
        maxpoints => $5, keywords => $6, onhandstatusfl => $7, includecustomerwebrewards => $8,
        includeservicecenterrewards => $9)
$$;

-- Rewards.Fill reads the role link (AwardId, RoleId, AssociationID) from the same rows.
CREATE VIEW awardrolerow AS
    SELECT r.*, ar.roleid, ar.associationid FROM awardrow r JOIN awardroleassociation ar ON ar.awardid = r.awardid;

CREATE FUNCTION getawardlistbyrole(roleid int4) RETURNS SETOF awardrolerow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardrolerow r WHERE r.roleid = getawardlistbyrole.roleid ORDER BY r.name, r.awardid
$$;

CREATE FUNCTION savenewaward(name varchar, descr varchar, points numeric, awardtypeid int4, fulfillmentchannelcd varchar,
    shippingmethodcd varchar, rushshippingmethodcd varchar, rushshippingmethodname varchar, rushshipfl boolean,
    rushshipfee numeric, sampleproductcd varchar, startdate timestamp, enddate timestamp, customerwebdisplayfl boolean,
    customerwebredeemfl boolean, servicecenterdisplayfl boolean, servicecenterredeemfl boolean, ivrdisplayfl boolean,
    ivrredeemfl boolean, tierid int4, travelfl boolean, certificatefl boolean, OUT awardid int4)
LANGUAGE sql AS $$
    INSERT INTO award (name, descr, points, awardtypeid, fulfillmentchannelcd, shippingmethodcd, rushshippingmethodcd,
        rushshippingmethodname, rushshipfl, rushshipfee, sampleproductcd, startdate, enddate, customerwebdisplayfl,
        customerwebredeemfl, servicecenterdisplayfl, servicecenterredeemfl, ivrdisplayfl, ivrredeemfl, tierid, travelfl,
        certificatefl)
    VALUES ($1, coalesce($2, ''), $3, $4, coalesce($5, ''), coalesce($6, ''), coalesce($7, ''), coalesce($8, ''), $9,
        $10, coalesce($11, ''), $12, $13, $14, $15, $16, $17, $18, $19, $20, $21, $22)
    RETURNING awardid
$$;

CREATE FUNCTION saveexistingaward(awardid int4, name varchar, descr varchar, points numeric, awardtypeid int4,
    fulfillmentchannelcd varchar, shippingmethodcd varchar, rushshippingmethodcd varchar, rushshippingmethodname varchar,
    rushshipfl boolean, rushshipfee numeric, sampleproductcd varchar, startdate timestamp, enddate timestamp,
    customerwebdisplayfl boolean, customerwebredeemfl boolean, servicecenterdisplayfl boolean,
    servicecenterredeemfl boolean, ivrdisplayfl boolean, ivrredeemfl boolean, tierid int4, travelfl boolean,
    certificatefl boolean)
RETURNS void LANGUAGE sql AS $$
    UPDATE award SET name = $2, descr = coalesce($3, ''), points = $4, awardtypeid = $5, fulfillmentchannelcd = coalesce($6, ''),
        shippingmethodcd = coalesce($7, ''), rushshippingmethodcd = coalesce($8, ''), rushshippingmethodname = coalesce($9, ''),
        rushshipfl = $10, rushshipfee = $11, sampleproductcd = coalesce($12, ''), startdate = $13, enddate = $14,
        customerwebdisplayfl = $15, customerwebredeemfl = $16, servicecenterdisplayfl = $17, servicecenterredeemfl = $18,
        ivrdisplayfl = $19, ivrredeemfl = $20, tierid = $21, travelfl = $22, certificatefl = $23
    WHERE award.awardid = $1
$$;

-- The category menu: an Item for the parent (CategoryID = the category name asked for) holding an
-- Item for each category with a reward in the segment value (all rewards when none is given).
CREATE FUNCTION loyaltyhq.getmenustructure(categoryname varchar, segmentvaluecode varchar DEFAULT NULL,
    programurn varchar DEFAULT NULL)
RETURNS TABLE (menu text) LANGUAGE sql STABLE AS $$
    SELECT xmlelement(name "Menu", xmlelement(name "Item", xmlattributes($1 AS "CategoryID", $1 AS "Name"),
        (SELECT xmlagg(xmlelement(name "Item", xmlattributes(c.categoryid AS "CategoryID", c.code AS "Code",
                c.name AS "Name")) ORDER BY c.name)
         FROM awardcategory c WHERE EXISTS (SELECT 1 FROM awardcategoryassociation ca
             JOIN public.awardsearch(segmentvaluecode => $2, programurn => $3) r ON r.awardid = ca.awardid
             WHERE ca.categoryid = c.categoryid))))::text
$$;

-- ---- Categories ------------------------------------------------------------------------------

-- A category as RewardCategory and its RewardAssociation read it (the link is null when the
-- list is not of one reward's categories).
CREATE FUNCTION awardcategoryrows(awardids int4[]) RETURNS TABLE (categoryid int4, name varchar, descr varchar,
    code varchar, awardid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT c.categoryid, c.name, c.descr, c.code, a.awardid, a.associationid
    FROM awardcategory c JOIN awardcategoryassociation a ON a.categoryid = c.categoryid
    WHERE a.awardid = ANY ($1) ORDER BY c.name, a.awardid
$$;

CREATE FUNCTION getawardcategorylistall() RETURNS TABLE (categoryid int4, name varchar, descr varchar, code varchar,
    awardid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT c.categoryid, c.name, c.descr, c.code, NULL::int4, NULL::int4 FROM awardcategory c ORDER BY c.name
$$;

CREATE FUNCTION getawardcategorylistbyaccount(accountid int4) RETURNS TABLE (categoryid int4, name varchar,
    descr varchar, code varchar, awardid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT c.categoryid, c.name, c.descr, c.code, NULL::int4, NULL::int4 FROM awardcategory c
    WHERE EXISTS (SELECT 1 FROM awardcategoryassociation a JOIN awardsearch(accountid => $1) r ON r.awardid = a.awardid
        WHERE a.categoryid = c.categoryid)
    ORDER BY c.name
$$;

CREATE FUNCTION getawardcategorylistbyaward(awardid int4) RETURNS TABLE (categoryid int4, name varchar, descr varchar,
    code varchar, awardid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT * FROM awardcategoryrows(ARRAY[$1])
$$;

-- One row for each link of a category to a reward of the segment value (Rewards.LoadCategories).
CREATE FUNCTION getawardcategorylistbysegmentvaluecode(segmentvaluecd varchar, programurn varchar DEFAULT NULL)
RETURNS TABLE (categoryid int4, name varchar, descr varchar, code varchar, awardid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT * FROM awardcategoryrows(ARRAY(SELECT r.awardid FROM awardsearch(segmentvaluecode => $1, programurn => $2) r))
$$;

CREATE FUNCTION getawardcategory(categoryid int4) RETURNS SETOF awardcategory LANGUAGE sql STABLE AS $$
    SELECT * FROM awardcategory c WHERE c.categoryid = getawardcategory.categoryid
$$;

CREATE FUNCTION getawardcategorybycode(categorycode varchar) RETURNS SETOF awardcategory LANGUAGE sql STABLE AS $$
    SELECT * FROM awardcategory c WHERE upper(c.code) = upper(trim(getawardcategorybycode.categorycode))
    ORDER BY c.categoryid LIMIT 1
$$;

CREATE FUNCTION savenewawardcategory(name varchar, descr varchar, code varchar, OUT categoryid int4)
LANGUAGE sql AS $$
    INSERT INTO awardcategory (name, descr, code) VALUES ($1, coalesce($2, ''), $3) RETURNING categoryid
$$;

CREATE FUNCTION saveexistingawardcategory(categoryid int4, name varchar, descr varchar, code varchar)
RETURNS void LANGUAGE sql AS $$
    UPDATE awardcategory SET name = $2, descr = coalesce($3, ''), code = $4 WHERE awardcategory.categoryid = $1
$$;

CREATE FUNCTION savenewawardcategoryassociation(awardid int4, categoryid int4, OUT associationid int4)
LANGUAGE sql AS $$
    INSERT INTO awardcategoryassociation (awardid, categoryid) VALUES ($1, $2) RETURNING associationid
$$;

CREATE FUNCTION saveexistingawardcategoryassociation(associationid int4, awardid int4, categoryid int4)
RETURNS void LANGUAGE sql AS $$
    UPDATE awardcategoryassociation SET awardid = $2, categoryid = $3 WHERE awardcategoryassociation.associationid = $1
$$;

CREATE FUNCTION deleteawardcategoryassociation(associationid int4) RETURNS void LANGUAGE sql AS $$
    DELETE FROM awardcategoryassociation a WHERE a.associationid = $1
$$;

-- ---- Reward types ----------------------------------------------------------------------------

CREATE FUNCTION getawardtype(awardtypeid int4) RETURNS SETOF awardtype LANGUAGE sql STABLE AS $$
    SELECT * FROM awardtype t WHERE t.awardtypeid = getawardtype.awardtypeid
$$;

CREATE FUNCTION getawardtypebycode(code varchar) RETURNS SETOF awardtype LANGUAGE sql STABLE AS $$
    SELECT * FROM awardtype t WHERE upper(t.code) = upper(trim(getawardtypebycode.code)) ORDER BY t.awardtypeid LIMIT 1
$$;

CREATE FUNCTION getawardtypelistall() RETURNS SETOF awardtype LANGUAGE sql STABLE AS $$
    SELECT * FROM awardtype t ORDER BY t.awardtypename
$$;

-- The types of the rewards the account gets.
CREATE FUNCTION getawardtypelistbyaccount(accountid int4) RETURNS SETOF awardtype LANGUAGE sql STABLE AS $$
    SELECT * FROM awardtype t WHERE t.awardtypeid IN (SELECT r.awardtypeid FROM awardsearch(accountid => $1) r)
    ORDER BY t.awardtypename
$$;

CREATE FUNCTION savenewawardtype(awardtypename varchar, orderstatuscode varchar, reissuedays int4, reissuecount int4,
    code varchar, OUT awardtypeid int4)
LANGUAGE sql AS $$
    INSERT INTO awardtype (awardtypename, orderstatuscode, reissuedays, reissuecount, code)
    VALUES ($1, $2, $3, $4, $5) RETURNING awardtypeid
$$;

CREATE FUNCTION saveexistingawardtype(awardtypeid int4, awardtypename varchar, orderstatuscode varchar,
    reissuedays int4, reissuecount int4, code varchar)
RETURNS void LANGUAGE sql AS $$
    UPDATE awardtype SET awardtypename = $2, orderstatuscode = $3, reissuedays = $4, reissuecount = $5, code = $6
    WHERE awardtype.awardtypeid = $1
$$;

-- ---- Attributes and custom attributes --------------------------------------------------------

CREATE FUNCTION getawardattributetype(attributetypeid int4) RETURNS SETOF awardattributetype LANGUAGE sql STABLE AS $$
    SELECT * FROM awardattributetype t WHERE t.attributetypeid = getawardattributetype.attributetypeid
$$;

CREATE FUNCTION getawardattributetypelistall() RETURNS SETOF awardattributetype LANGUAGE sql STABLE AS $$
    SELECT * FROM awardattributetype t ORDER BY t.seqno, t.attributetypeid
$$;

-- Attributes as RewardAttribute reads them, with the reward's link when it has the attribute;
-- inaward keeps only those the reward has (true) or has not (false).
CREATE TYPE awardattributerow AS (attributeid int4, attributetypeid int4, name varchar, code varchar, descr varchar,
    awardid int4, associationid int4, seqno int4);

CREATE FUNCTION awardattributerows(awardid int4, attributetypeid int4, inaward boolean)
RETURNS SETOF awardattributerow LANGUAGE sql STABLE AS $$
    SELECT t.attributeid, t.attributetypeid, t.name, t.code, t.descr, a.awardid, a.associationid, a.seqno
    FROM awardattribute t LEFT JOIN awardattributeassociation a ON a.attributeid = t.attributeid AND a.awardid = $1
    WHERE ($2 IS NULL OR t.attributetypeid = $2)
      AND ($3 IS NULL OR $3 = (a.associationid IS NOT NULL))
    ORDER BY coalesce(a.seqno, 0), t.name, t.attributeid
$$;

CREATE FUNCTION getawardattributelistbyaward(awardid int4) RETURNS SETOF awardattributerow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardattributerows($1, NULL, true)
$$;

CREATE FUNCTION getawardattributelistbynotinaward(awardid int4) RETURNS SETOF awardattributerow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardattributerows($1, NULL, false)
$$;

CREATE FUNCTION getawardattributelistbyattributetypeandaward(attributetypeid int4, awardid int4)
RETURNS SETOF awardattributerow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardattributerows($2, $1, true)
$$;

CREATE FUNCTION getawardattributelistbyattributetypenotinaward(attributetypeid int4, awardid int4)
RETURNS SETOF awardattributerow LANGUAGE sql STABLE AS $$
    SELECT * FROM awardattributerows($2, $1, false)
$$;

CREATE FUNCTION getawardattributelistbyattributetype(attributetypeid int4) RETURNS SETOF awardattributerow
LANGUAGE sql STABLE AS $$
    SELECT * FROM awardattributerows(NULL, $1, NULL)
$$;

CREATE FUNCTION savenewawardattributeassociation(awardid int4, attributeid int4, seqno int4, OUT associationid int4)
LANGUAGE sql AS $$
    INSERT INTO awardattributeassociation (awardid, attributeid, seqno) VALUES ($1, $2, $3) RETURNING associationid
$$;

CREATE FUNCTION saveexistingawardattributeassociation(associationid int4, awardid int4, attributeid int4, seqno int4)
RETURNS void LANGUAGE sql AS $$
    UPDATE awardattributeassociation SET awardid = $2, attributeid = $3, seqno = $4
    WHERE awardattributeassociation.associationid = $1
$$;

CREATE FUNCTION deleteawardattributeassociation(associationid int4) RETURNS void LANGUAGE sql AS $$
    DELETE FROM awardattributeassociation a WHERE a.associationid = $1
$$;

-- A reward's custom attributes with their type's code and the link (read as the attribute
-- association: AwardID, AttributeID, AssociationID, SeqNo).
CREATE FUNCTION loyaltyhq.getcustomattributelistbyaward(awardid int4) RETURNS TABLE (customattributeid int4,
    customattributetypeid int4, customattributetypecode varchar, name varchar, code varchar, description varchar,
    awardid int4, attributeid int4, associationid int4, seqno int4)
LANGUAGE sql STABLE AS $$
    SELECT c.customattributeid, c.customattributetypeid, t.code, c.name, c.code, c.description, a.awardid,
        c.customattributeid, a.associationid, a.seqno
    FROM awardcustomattribute a JOIN customattribute c ON c.customattributeid = a.customattributeid
    JOIN public.awardattributetype t ON t.attributetypeid = c.customattributetypeid
    WHERE a.awardid = $1 ORDER BY a.seqno, c.name, c.customattributeid
$$;

CREATE FUNCTION loyaltyhq.getawardcustomattributepropertiesbycustomattributeid(rewardcustomattributeid int4)
RETURNS TABLE (propertyid int4, name varchar, description varchar, type varchar, value varchar, extendeddata text)
LANGUAGE sql STABLE AS $$
    SELECT p.propertyid, p.name, p.description, p.type, p.value, p.extendeddata FROM public.customattributeproperty p
    WHERE p.customattributeid = $1 ORDER BY p.propertyid
$$;

-- ---- Inventories, on-hand statuses, point ranges ---------------------------------------------

CREATE FUNCTION getawardinventory(awardinventoryid int4) RETURNS SETOF awardinventory LANGUAGE sql STABLE AS $$
    SELECT * FROM awardinventory i WHERE i.awardinventoryid = $1
$$;

CREATE FUNCTION getawardinventorylistbyaward(awardid int4) RETURNS SETOF awardinventory LANGUAGE sql STABLE AS $$
    SELECT * FROM awardinventory i WHERE i.awardid = $1 ORDER BY i.awardinventoryid
$$;

CREATE FUNCTION getawardinventorybyproductcd(productcd varchar) RETURNS SETOF awardinventory LANGUAGE sql STABLE AS $$
    SELECT * FROM awardinventory i WHERE upper(i.productcd) = upper(trim($1)) ORDER BY i.awardinventoryid
$$;

CREATE FUNCTION getawardonhandstatuslistall() RETURNS SETOF awardonhandstatus LANGUAGE sql STABLE AS $$
    SELECT * FROM awardonhandstatus s ORDER BY s.rank, s.code
$$;

-- The point ranges holding a reward the account gets on the channels asked for.
CREATE FUNCTION getawardpointrangelistbyaccount(accountid int4, includecustomerwebrewards boolean,
    includeservicecenterrewards boolean)
RETURNS SETOF awardpointrange LANGUAGE sql STABLE AS $$
    SELECT * FROM awardpointrange p WHERE EXISTS (SELECT 1 FROM awardsearch(accountid => $1,
        includecustomerwebrewards => $2, includeservicecenterrewards => $3) r
        WHERE r.points BETWEEN p.minpoints AND p.maxpoints)
    ORDER BY p.minpoints, p.pointrangeid
$$;

-- ---- Fee and role links ----------------------------------------------------------------------

CREATE FUNCTION getawardfeeassociationlistbyaward(awardid int4) RETURNS SETOF awardfeeassociation
LANGUAGE sql STABLE AS $$
    SELECT * FROM awardfeeassociation a WHERE a.awardid = $1 ORDER BY a.associationid
$$;

CREATE FUNCTION savenewawardfeeassociation(awardid int4, feeid int4, OUT associationid int4) LANGUAGE sql AS $$
    INSERT INTO awardfeeassociation (awardid, feeid) VALUES ($1, $2) RETURNING associationid
$$;

CREATE FUNCTION deleteawardfeeassociation(associationid int4) RETURNS void LANGUAGE sql AS $$
    DELETE FROM awardfeeassociation a WHERE a.associationid = $1
$$;

CREATE FUNCTION savenewawardroleassociation(awardid int4, roleid int4, OUT associationid int4) LANGUAGE sql AS $$
    INSERT INTO awardroleassociation (awardid, roleid) VALUES ($1, $2) RETURNING associationid
$$;

CREATE FUNCTION deleteawardroleassociation(associationid int4) RETURNS void LANGUAGE sql AS $$
    DELETE FROM awardroleassociation a WHERE a.associationid = $1
$$;

-- ---- Fulfilment channels ---------------------------------------------------------------------

CREATE FUNCTION getfulfillmentchannellist() RETURNS SETOF fulfillmentchannel LANGUAGE sql STABLE AS $$
    SELECT * FROM fulfillmentchannel f ORDER BY f.fulfillmentchannelcd
$$;

CREATE FUNCTION getfulfillmentchannel(fulfillmentchannelid int4) RETURNS SETOF fulfillmentchannel
LANGUAGE sql STABLE AS $$
    SELECT * FROM fulfillmentchannel f WHERE f.fulfillmentchannelid = $1
$$;

CREATE FUNCTION getfulfillmentchannelbycode(fulfillmentchannelcd varchar) RETURNS SETOF fulfillmentchannel
LANGUAGE sql STABLE AS $$
    SELECT * FROM fulfillmentchannel f WHERE upper(f.fulfillmentchannelcd) = upper(trim($1))
$$;

CREATE FUNCTION savenewfulfillmentchannel(fulfillmentchannelcd varchar, descr varchar, acknowledgementfl boolean,
    waitingperiod varchar, virtualinventoryfl boolean, returnsserialnofl boolean, useseedforserialnofl boolean,
    usebankofserialnosfl boolean, charityfl boolean, ccgspecialprocessingfl boolean, OUT fulfillmentchannelid int4)
LANGUAGE sql AS $$
    INSERT INTO fulfillmentchannel (fulfillmentchannelcd, descr, acknowledgementfl, waitingperiod, virtualinventoryfl,
        returnsserialnofl, useseedforserialnofl, usebankofserialnosfl, charityfl, ccgspecialprocessingfl)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10) RETURNING fulfillmentchannelid
$$;

-- Returns the rows updated (0 when the channel is not there).
CREATE FUNCTION saveexistingfulfillmentchannel(fulfillmentchannelid int4, fulfillmentchannelcd varchar, descr varchar,
    acknowledgementfl boolean, waitingperiod varchar, virtualinventoryfl boolean, returnsserialnofl boolean,
    useseedforserialnofl boolean, usebankofserialnosfl boolean, charityfl boolean, ccgspecialprocessingfl boolean)
RETURNS int4 LANGUAGE sql AS $$
    WITH u AS (UPDATE fulfillmentchannel SET fulfillmentchannelcd = $2, descr = $3, acknowledgementfl = $4,
        waitingperiod = $5, virtualinventoryfl = $6, returnsserialnofl = $7, useseedforserialnofl = $8,
        usebankofserialnosfl = $9, charityfl = $10, ccgspecialprocessingfl = $11
        WHERE fulfillmentchannel.fulfillmentchannelid = $1 RETURNING 1)
    SELECT count(*)::int4 FROM u
$$;
