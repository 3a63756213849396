-- Orders: order headers (orders) and their lines (orderdetail), the status history a trigger keeps for
-- each line, payment detail histories and their payment request links, RMA requests, and the lists
-- order service uses: order statuses, shipping methods, return reasons and sources. A line names its
-- reward by inventory (catalog's awardinventory and award); the functions that read other areas'
-- tables are plpgsql, so they find them whatever the load order. Codes are matched without regard
-- to case, as SQL Server's default collation does.

-- ---- Order statuses ----------------------------------------------------------------------------

CREATE TABLE orderstatus (
    orderstatusid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255)
);
CREATE UNIQUE INDEX orderstatus_code ON orderstatus (lower(code));

-- The statuses the library names (OrderStatusCodes).
INSERT INTO orderstatus (code, name, descr) VALUES
    ('CanceledAdjusted', 'Canceled Adjusted', 'Canceled and adjusted'),
    ('Completed', 'Completed', 'The order line was delivered'),
    ('NeverReceived', 'Never Received', 'The member reports the item never arrived'),
    ('OPENDROP', 'Open Drop Ship', 'Sent to the vendor for drop shipping'),
    ('OrderCanceled', 'Order Canceled', 'The order line was canceled'),
    ('OrderCanceledSystem', 'Order Canceled by System', 'The system canceled the order line'),
    ('Pending', 'Pending', 'Waiting to be sent to fulfilment'),
    ('PendingRetCanceled', 'Pending Return Canceled', 'A pending return was canceled'),
    ('Reissue', 'Reissue', 'The order line was reissued'),
    ('ReturnCompleted', 'Return Completed', 'The return was completed'),
    ('Returned', 'Returned', 'The item came back'),
    ('RETURNING', 'Returning', 'The item is on its way back'),
    ('ReturnPending', 'Return Pending', 'A return was requested'),
    ('Shipped', 'Shipped', 'The order line was shipped'),
    ('ENTERED', 'Entered', 'Entered with fulfilment'),
    ('BACKORDR', 'Back Ordered', 'Waiting for stock');

CREATE FUNCTION orderstatusid(code varchar) RETURNS int4 LANGUAGE plpgsql STABLE AS $$
DECLARE id int4;
BEGIN
    SELECT s.orderstatusid INTO id FROM orderstatus s WHERE lower(s.code) = lower($1);
    IF id IS NULL THEN
        RAISE EXCEPTION 'No order status has the code %.', $1;
    END IF;
    RETURN id;
END
$$;

CREATE FUNCTION getorderstatus(orderstatusid int4) RETURNS SETOF orderstatus LANGUAGE sql STABLE AS $$
    SELECT * FROM orderstatus s WHERE s.orderstatusid = $1
$$;

CREATE FUNCTION getorderstatuslistall() RETURNS SETOF orderstatus LANGUAGE sql STABLE AS $$
    SELECT * FROM orderstatus s ORDER BY s.name
$$;

CREATE FUNCTION saveneworderstatus(code varchar, descr varchar, name varchar, OUT orderstatusid int4) LANGUAGE sql AS $$
    INSERT INTO orderstatus (code, descr, name) VALUES ($1, $2, $3) RETURNING orderstatus.orderstatusid
$$;

CREATE FUNCTION saveexistingorderstatus(orderstatusid int4, code varchar, descr varchar, name varchar)
RETURNS void LANGUAGE sql AS $$
    UPDATE orderstatus SET code = $2, descr = $3, name = $4 WHERE orderstatus.orderstatusid = $1
$$;

-- ---- Shipping methods --------------------------------------------------------------------------

CREATE TABLE shippingmethod (
    shippingmethodid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    name varchar(50) NOT NULL,
    descr varchar(255) NOT NULL,
    internetdescr varchar(32),
    shiptime varchar(50) NOT NULL,
    trackingurlprefix varchar(1000),
    trackingurlsuffix varchar(1000),
    canshippobfl boolean NOT NULL DEFAULT false
);

CREATE FUNCTION getshippingmethod(shippingmethodid int4) RETURNS SETOF shippingmethod LANGUAGE sql STABLE AS $$
    SELECT * FROM shippingmethod m WHERE m.shippingmethodid = $1
$$;

CREATE FUNCTION getshippingmethodbycode(code varchar) RETURNS SETOF shippingmethod LANGUAGE sql STABLE AS $$
    SELECT * FROM shippingmethod m WHERE lower(m.code) = lower($1) ORDER BY m.shippingmethodid LIMIT 1
$$;

CREATE FUNCTION getshippingmethodlistall() RETURNS SETOF shippingmethod LANGUAGE sql STABLE AS $$
    SELECT * FROM shippingmethod m ORDER BY m.name, m.shippingmethodid
$$;

CREATE FUNCTION savenewshippingmethod(descr varchar, shiptime varchar, internetdescr varchar, code varchar,
    trackingurlprefix varchar, trackingurlsuffix varchar, canshippobfl boolean, name varchar,
    OUT shippingmethodid int4) LANGUAGE sql AS $$
    INSERT INTO shippingmethod (descr, shiptime, internetdescr, code, trackingurlprefix, trackingurlsuffix, canshippobfl, name)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8) RETURNING shippingmethod.shippingmethodid
$$;

CREATE FUNCTION saveexistingshippingmethod(shippingmethodid int4, descr varchar, shiptime varchar,
    internetdescr varchar, code varchar, trackingurlprefix varchar, trackingurlsuffix varchar, canshippobfl boolean,
    name varchar) RETURNS void LANGUAGE sql AS $$
    UPDATE shippingmethod SET descr = $2, shiptime = $3, internetdescr = $4, code = $5, trackingurlprefix = $6,
        trackingurlsuffix = $7, canshippobfl = $8, name = $9
    WHERE shippingmethod.shippingmethodid = $1
$$;

-- ---- Return reasons (read only; the reasons a return may give) ----------------------------------

CREATE TABLE returnreason (
    returnreasonid serial PRIMARY KEY,
    code varchar(24) NOT NULL,
    descr varchar(250) NOT NULL
);

INSERT INTO returnreason (code, descr) VALUES
    ('DAMAGED', 'The item arrived damaged'),
    ('DEFECTIVE', 'The item does not work'),
    ('WRONGITEM', 'A different item was shipped'),
    ('NOTWANTED', 'The member no longer wants the item');

CREATE FUNCTION getreturnreason(returnreasonid int4) RETURNS SETOF returnreason LANGUAGE sql STABLE AS $$
    SELECT * FROM returnreason r WHERE r.returnreasonid = $1
$$;

CREATE FUNCTION getreturnreasonlistall() RETURNS SETOF returnreason LANGUAGE sql STABLE AS $$
    SELECT * FROM returnreason r ORDER BY r.descr
$$;

-- ---- Sources (L_Source: where an order or history entry came from, by a one-letter code) --------

CREATE TABLE source (
    sourceid serial PRIMARY KEY,
    name varchar(50) NOT NULL,
    code varchar(1) NOT NULL,
    descr varchar(255) NOT NULL
);

-- "C", the source code order lines and their histories default to.
INSERT INTO source (name, code, descr) VALUES ('Customer', 'C', 'Placed by the member on the customer web site');

CREATE FUNCTION getsource(sourceid int4) RETURNS SETOF source LANGUAGE sql STABLE AS $$
    SELECT * FROM source s WHERE s.sourceid = $1
$$;

CREATE FUNCTION getsourcelistall() RETURNS SETOF source LANGUAGE sql STABLE AS $$
    SELECT * FROM source s ORDER BY s.name, s.sourceid
$$;

CREATE FUNCTION savenewsource(name varchar, code varchar, descr varchar, OUT sourceid int4) LANGUAGE sql AS $$
    INSERT INTO source (name, code, descr) VALUES ($1, $2, $3) RETURNING source.sourceid
$$;

CREATE FUNCTION saveexistingsource(sourceid int4, name varchar, code varchar, descr varchar)
RETURNS void LANGUAGE sql AS $$
    UPDATE source SET name = $2, code = $3, descr = $4 WHERE source.sourceid = $1
$$;

-- ---- Order headers -----------------------------------------------------------------------------

-- The ship-to address and the card the order was paid with (its masked number only) are kept on the
-- header, as they were when the order was placed.
CREATE TABLE orders (
    orderid serial PRIMARY KEY,
    orderdt timestamp NOT NULL,
    accountid int4 NOT NULL,
    customerid int4,
    sourcecd varchar(1),
    logonuser varchar(256),
    firstname varchar(30),
    lastname varchar(50),
    address1 varchar(100),
    address2 varchar(100),
    city varchar(50),
    stateprov varchar(50),
    postalcode varchar(20),
    countrycode varchar(3),
    primaryphone varchar(30),
    emailaddress varchar(100),
    paymenttype varchar(24),
    nameoncard varchar(50),
    cardnumberdisplay varchar(24),
    authorizationcode varchar(24),
    paymentresponseid int4,
    authorizationsuccessfl boolean NOT NULL DEFAULT false
);
CREATE INDEX orders_account ON orders (accountid, orderdt);

-- The account histories written about an order (cancel, return, reissue, reset).
CREATE TABLE orderaccounthistory (
    associationid serial PRIMARY KEY,
    orderid int4 NOT NULL REFERENCES orders,
    accounthistoryid int4 NOT NULL
);

CREATE FUNCTION getorder(orderid int4) RETURNS SETOF orders LANGUAGE sql STABLE AS $$
    SELECT * FROM orders o WHERE o.orderid = $1
$$;


CREATE FUNCTION saveneworder(orderdt timestamp, accountid int4, customerid int4, sourcecd varchar, logonuser varchar,
    firstname varchar, lastname varchar, address1 varchar, address2 varchar, city varchar, stateprov varchar,
    postalcode varchar, countrycode varchar, primaryphone varchar, emailaddress varchar, paymenttype varchar,
    nameoncard varchar, cardnumberdisplay varchar, authorizationcode varchar, paymentresponseid int4,
    authorizationsuccessfl boolean, OUT orderid int4) LANGUAGE sql AS $$
    INSERT INTO orders (orderdt, accountid, customerid, sourcecd, logonuser, firstname, lastname, address1, address2,
        city, stateprov, postalcode, countrycode, primaryphone, emailaddress, paymenttype, nameoncard,
        cardnumberdisplay, authorizationcode, paymentresponseid, authorizationsuccessfl)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19, $20, $21)
    RETURNING orders.orderid
$$;

CREATE FUNCTION saveexistingorder(orderid int4, orderdt timestamp, accountid int4, customerid int4, sourcecd varchar,
    logonuser varchar, firstname varchar, lastname varchar, address1 varchar, address2 varchar, city varchar,
    stateprov varchar, postalcode varchar, countrycode varchar, primaryphone varchar, emailaddress varchar,
    paymenttype varchar, nameoncard varchar, cardnumberdisplay varchar, authorizationcode varchar,
    paymentresponseid int4, authorizationsuccessfl boolean) RETURNS void LANGUAGE sql AS $$
    UPDATE orders SET orderdt = $2, accountid = $3, customerid = $4, sourcecd = $5, logonuser = $6, firstname = $7,
        lastname = $8, address1 = $9, address2 = $10, city = $11, stateprov = $12, postalcode = $13,
        countrycode = $14, primaryphone = $15, emailaddress = $16, paymenttype = $17, nameoncard = $18,
        cardnumberdisplay = $19, authorizationcode = $20, paymentresponseid = $21, authorizationsuccessfl = $22
    WHERE orders.orderid = $1
$$;

CREATE FUNCTION saveneworderaccounthistory(orderid int4, accounthistoryid int4) RETURNS void LANGUAGE sql AS $$
    INSERT INTO orderaccounthistory (orderid, accounthistoryid) VALUES ($1, $2)
$$;

-- Orders.Load: an account's orders (within the dates), newest first; the extended criteria match
-- each one that is given (names and city without regard to case).
CREATE FUNCTION getorderlistbyaccount(accountid int4) RETURNS SETOF orders LANGUAGE sql STABLE AS $$
    SELECT * FROM orders o WHERE o.accountid = $1 ORDER BY o.orderdt DESC, o.orderid DESC
$$;

CREATE FUNCTION getorderlistbyaccountdaterange(accountid int4, startdate timestamp, enddate timestamp)
RETURNS SETOF orders LANGUAGE sql STABLE AS $$
    SELECT * FROM orders o WHERE o.accountid = $1 AND o.orderdt >= $2 AND o.orderdt <= $3
    ORDER BY o.orderdt DESC, o.orderid DESC
$$;

CREATE FUNCTION getorderlistbyextendedcriteria(accountid int4 DEFAULT NULL, customerid int4 DEFAULT NULL,
    startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL, firstname varchar DEFAULT NULL,
    lastname varchar DEFAULT NULL, address1 varchar DEFAULT NULL, city varchar DEFAULT NULL,
    primaryphone varchar DEFAULT NULL) RETURNS SETOF orders LANGUAGE sql STABLE AS $$
    SELECT * FROM orders o
    WHERE ($1 IS NULL OR o.accountid = $1) AND ($2 IS NULL OR o.customerid = $2)
      AND ($3 IS NULL OR o.orderdt >= $3) AND ($4 IS NULL OR o.orderdt <= $4)
      AND ($5 IS NULL OR lower(o.firstname) = lower($5)) AND ($6 IS NULL OR lower(o.lastname) = lower($6))
      AND ($7 IS NULL OR lower(o.address1) = lower($7)) AND ($8 IS NULL OR lower(o.city) = lower($8))
      AND ($9 IS NULL OR o.primaryphone = $9)
    ORDER BY o.orderdt DESC, o.orderid DESC
$$;

-- ---- Order details -----------------------------------------------------------------------------

CREATE TABLE orderdetail (
    orderdetailid serial PRIMARY KEY,
    orderid int4 NOT NULL REFERENCES orders,
    qty int4 NOT NULL,
    points numeric(19, 4) NOT NULL DEFAULT 0,
    fulfillmentcd varchar(128),
    rushshipfl boolean NOT NULL DEFAULT false,
    expectedreturnqty int4 NOT NULL DEFAULT 0,
    unloadreturnqty int4 NOT NULL DEFAULT 0,
    returnqty int4 NOT NULL DEFAULT 0,
    cancelqty int4 NOT NULL DEFAULT 0,
    shippedqty int4 NOT NULL DEFAULT 0,
    shipdt timestamp,
    shipmethod varchar(255),
    shipper varchar(24),
    trackingnumber varchar(32),
    lastchgdt timestamp,
    additionalinfo1 varchar(128),
    additionalinfo2 varchar(128),
    reissuecount int4 NOT NULL DEFAULT 0,
    reissueablefl boolean NOT NULL DEFAULT false,
    channelorderno varchar(128),
    channelorderdetailno varchar(128),
    awardinventoryid int4 NOT NULL,
    importbatchid int4,
    orderstatusid int4 NOT NULL REFERENCES orderstatus,
    orderstatusdt timestamp,
    accountid int4 NOT NULL,
    accounthistorytypecode varchar(24) NOT NULL,
    channelbatchid int4,
    shippingmethodcode varchar(24),
    pointtypecode varchar(24) NOT NULL,
    stmtbatchid int4,
    rushshipfee numeric(19, 4) NOT NULL DEFAULT 0,
    rushshipfeepointtypecode varchar(24),
    addlpayment numeric(19, 4) NOT NULL DEFAULT 0,
    addlpaymentpointtypecode varchar(24),
    pendingreturnqty int4 NOT NULL DEFAULT 0,
    accounthistoryid int4,
    reissueparentorderdetailid int4 REFERENCES orderdetail,
    redeemedvalue numeric(19, 4)
);
CREATE INDEX orderdetail_order ON orderdetail (orderid);
CREATE INDEX orderdetail_account ON orderdetail (accountid);

-- A reward's lines may be returned only when the reward says so (OrderDetail.IsAwardValidForReturn).
ALTER TABLE award ADD COLUMN IF NOT EXISTS returnablefl boolean NOT NULL DEFAULT false;

-- Each status a line takes (and each new status date) is kept in its history; OrderDetail no longer
-- writes it (SaveNewHistory), this trigger does.
CREATE TABLE orderdetailhistory (
    orderdetailhistoryid serial PRIMARY KEY,
    orderdetailid int4 NOT NULL REFERENCES orderdetail,
    orderstatusid int4 NOT NULL REFERENCES orderstatus,
    createdt timestamp NOT NULL DEFAULT now(),
    orderstatusdt timestamp
);

CREATE FUNCTION orderdetailhistorytrigger() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO orderdetailhistory (orderdetailid, orderstatusid, createdt, orderstatusdt)
    VALUES (NEW.orderdetailid, NEW.orderstatusid, clock_timestamp(), NEW.orderstatusdt);
    RETURN NULL;
END
$$;

CREATE TRIGGER orderdetail_history_insert AFTER INSERT ON orderdetail
    FOR EACH ROW EXECUTE FUNCTION orderdetailhistorytrigger();
CREATE TRIGGER orderdetail_history_update AFTER UPDATE ON orderdetail FOR EACH ROW
    WHEN (OLD.orderstatusid IS DISTINCT FROM NEW.orderstatusid OR OLD.orderstatusdt IS DISTINCT FROM NEW.orderstatusdt)
    EXECUTE FUNCTION orderdetailhistorytrigger();

-- OrderDetail.SetValues: the line with its order's reward (through the inventory), status, shipping
-- method and the reward's returnable flag. Every detail list goes through this.
CREATE TYPE orderdetailrow AS (orderdetailid int4, qty int4, points numeric, fulfillmentcd varchar, rushshipfl boolean,
    expectedreturnqty int4, unloadreturnqty int4, returnqty int4, cancelqty int4, shippedqty int4, shipdt timestamp,
    shippingmethodid int4, shippingmethodcode varchar, shippingmethoddescription varchar, shipper varchar,
    trackingnumber varchar, trackingurlprefix varchar, trackingurlsuffix varchar, lastchgdt timestamp,
    additionalinfo1 varchar, additionalinfo2 varchar, reissuecount int4, reissueablefl boolean, channelorderno varchar,
    channelorderdetailno varchar, orderid int4, awardinventoryid int4, awardname varchar, awardid int4,
    productcd varchar, importbatchid int4, orderstatusid int4, orderstatuscode varchar, orderstatusdescription varchar,
    accountid int4, accounthistorytypecode varchar, channelbatchid int4, pointtypecode varchar, stmtbatchid int4,
    orderstatusdt timestamp, rushshipfee numeric, rushshipfeepointtypecode varchar, addlpayment numeric,
    addlpaymentpointtypecode varchar, returnablefl boolean, pendingreturnqty int4, reissueparentorderdetailid int4,
    reissuesourcecode varchar, redeemedvalue numeric);

CREATE FUNCTION orderdetailrows(orderdetailid int4, orderid int4, accountid int4, startdate timestamp,
    enddate timestamp, reissueparentorderdetailid int4) RETURNS SETOF orderdetailrow LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY
    SELECT d.orderdetailid, d.qty, d.points, d.fulfillmentcd, d.rushshipfl, d.expectedreturnqty, d.unloadreturnqty,
           d.returnqty, d.cancelqty, d.shippedqty, d.shipdt, m.shippingmethodid, d.shippingmethodcode,
           coalesce(m.descr, d.shipmethod), d.shipper, d.trackingnumber, m.trackingurlprefix, m.trackingurlsuffix,
           d.lastchgdt, d.additionalinfo1, d.additionalinfo2, d.reissuecount, d.reissueablefl, d.channelorderno,
           d.channelorderdetailno, d.orderid, d.awardinventoryid, a.name::varchar, a.awardid, i.productcd::varchar,
           d.importbatchid, s.orderstatusid, s.code, s.descr, d.accountid, d.accounthistorytypecode, d.channelbatchid,
           d.pointtypecode, d.stmtbatchid, d.orderstatusdt, d.rushshipfee, d.rushshipfeepointtypecode, d.addlpayment,
           d.addlpaymentpointtypecode, coalesce(a.returnablefl, false), d.pendingreturnqty,
           d.reissueparentorderdetailid,
           CASE WHEN d.reissueparentorderdetailid IS NULL THEN ''::varchar ELSE o.sourcecd END, d.redeemedvalue
    FROM orderdetail d
    JOIN orders o ON o.orderid = d.orderid
    JOIN orderstatus s ON s.orderstatusid = d.orderstatusid
    LEFT JOIN awardinventory i ON i.awardinventoryid = d.awardinventoryid
    LEFT JOIN award a ON a.awardid = i.awardid
    LEFT JOIN LATERAL (SELECT * FROM shippingmethod sm WHERE lower(sm.code) = lower(d.shippingmethodcode)
        ORDER BY sm.shippingmethodid LIMIT 1) m ON true
    WHERE ($1 IS NULL OR d.orderdetailid = $1) AND ($2 IS NULL OR d.orderid = $2)
      AND ($3 IS NULL OR d.accountid = $3) AND ($4 IS NULL OR o.orderdt >= $4) AND ($5 IS NULL OR o.orderdt <= $5)
      AND ($6 IS NULL OR d.reissueparentorderdetailid = $6)
    ORDER BY d.orderid DESC, d.orderdetailid;
END
$$;

CREATE FUNCTION getorderdetail(orderdetailid int4) RETURNS SETOF orderdetailrow LANGUAGE sql STABLE AS $$
    SELECT * FROM orderdetailrows($1, NULL, NULL, NULL, NULL, NULL)
$$;

CREATE FUNCTION getorderdetaillistbyaccount(accountid int4) RETURNS SETOF orderdetailrow LANGUAGE sql STABLE AS $$
    SELECT * FROM orderdetailrows(NULL, NULL, $1, NULL, NULL, NULL)
$$;

CREATE FUNCTION getorderdetaillistbyaccountdaterange(accountid int4, startdate timestamp, enddate timestamp)
RETURNS SETOF orderdetailrow LANGUAGE sql STABLE AS $$
    SELECT * FROM orderdetailrows(NULL, NULL, $1, $2, $3, NULL)
$$;

CREATE FUNCTION getorderdetaillistbyorder(orderid int4) RETURNS SETOF orderdetailrow LANGUAGE sql STABLE AS $$
    SELECT * FROM orderdetailrows(NULL, $1, NULL, NULL, NULL, NULL)
$$;

CREATE FUNCTION getorderdetaillistbyreissueparentorderdetailid(reissueparentorderdetailid int4)
RETURNS SETOF orderdetailrow LANGUAGE sql STABLE AS $$
    SELECT * FROM orderdetailrows(NULL, NULL, NULL, NULL, NULL, $1)
$$;

-- OrderDetail.SaveNew and SaveExisting: the status is named by its code; @ShipMethod is the shipping
-- method's description text.
CREATE FUNCTION saveneworderdetail(qty int4, points numeric, fulfillmentcd varchar, rushshipfl boolean,
    expectedreturnqty int4, unloadreturnqty int4, returnqty int4, cancelqty int4, shippedqty int4, shipdt timestamp,
    shipmethod varchar, shipper varchar, trackingnumber varchar, lastchgdt timestamp, additionalinfo1 varchar,
    additionalinfo2 varchar, reissuecount int4, reissueablefl boolean, channelorderno varchar,
    channelorderdetailno varchar, orderid int4, awardinventoryid int4, importbatchid int4, orderstatuscode varchar,
    accountid int4, accounthistorytypecode varchar, channelbatchid int4, shippingmethodcode varchar,
    pointtypecode varchar, stmtbatchid int4, orderstatusdt timestamp, rushshipfee numeric,
    rushshipfeepointtypecode varchar, addlpayment numeric, addlpaymentpointtypecode varchar, pendingreturnqty int4,
    accounthistoryid int4, reissueparentorderdetailid int4, redeemedvalue numeric, OUT orderdetailid int4)
LANGUAGE sql AS $$
    INSERT INTO orderdetail (qty, points, fulfillmentcd, rushshipfl, expectedreturnqty, unloadreturnqty, returnqty,
        cancelqty, shippedqty, shipdt, shipmethod, shipper, trackingnumber, lastchgdt, additionalinfo1, additionalinfo2,
        reissuecount, reissueablefl, channelorderno, channelorderdetailno, orderid, awardinventoryid, importbatchid,
        orderstatusid, accountid, accounthistorytypecode, channelbatchid, shippingmethodcode, pointtypecode,
        stmtbatchid, orderstatusdt, rushshipfee, rushshipfeepointtypecode, addlpayment, addlpaymentpointtypecode,
        pendingreturnqty, accounthistoryid, reissueparentorderdetailid, redeemedvalue)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17, $18, $19, $20, $21, $22, $23,
        orderstatusid($24), $25, $26, $27, $28, $29, $30, $31, $32, $33, $34, $35, $36, nullif($37, 0), $38, $39)
    RETURNING orderdetail.orderdetailid
$$;

CREATE FUNCTION saveexistingorderdetail(orderdetailid int4, qty int4, points numeric, fulfillmentcd varchar,
    rushshipfl boolean, expectedreturnqty int4, unloadreturnqty int4, returnqty int4, cancelqty int4, shippedqty int4,
    shipdt timestamp, shipmethod varchar, shipper varchar, trackingnumber varchar, lastchgdt timestamp,
    additionalinfo1 varchar, additionalinfo2 varchar, reissuecount int4, reissueablefl boolean, channelorderno varchar,
    channelorderdetailno varchar, orderid int4, awardinventoryid int4, importbatchid int4, orderstatuscode varchar,
    accountid int4, accounthistorytypecode varchar, channelbatchid int4, shippingmethodcode varchar,
    pointtypecode varchar, stmtbatchid int4, orderstatusdt timestamp, rushshipfee numeric,
    rushshipfeepointtypecode varchar, addlpayment numeric, addlpaymentpointtypecode varchar, pendingreturnqty int4,
    accounthistoryid int4, reissueparentorderdetailid int4, redeemedvalue numeric) RETURNS void LANGUAGE sql AS $$
    UPDATE orderdetail SET qty = $2, points = $3, fulfillmentcd = $4, rushshipfl = $5, expectedreturnqty = $6,
        unloadreturnqty = $7, returnqty = $8, cancelqty = $9, shippedqty = $10, shipdt = $11, shipmethod = $12,
        shipper = $13, trackingnumber = $14, lastchgdt = $15, additionalinfo1 = $16, additionalinfo2 = $17,
        reissuecount = $18, reissueablefl = $19, channelorderno = $20, channelorderdetailno = $21, orderid = $22,
        awardinventoryid = $23, importbatchid = $24, orderstatusid = orderstatusid($25), accountid = $26,
        accounthistorytypecode = $27, channelbatchid = $28, shippingmethodcode = $29, pointtypecode = $30,
        stmtbatchid = $31, orderstatusdt = $32, rushshipfee = $33, rushshipfeepointtypecode = $34, addlpayment = $35,
        addlpaymentpointtypecode = $36, pendingreturnqty = $37, accounthistoryid = nullif($38, 0),
        reissueparentorderdetailid = $39, redeemedvalue = $40
    WHERE orderdetail.orderdetailid = $1
$$;

-- ---- Order detail histories --------------------------------------------------------------------

CREATE FUNCTION getorderdetailhistorylistbyorderdetailid(orderdetailid int4)
RETURNS TABLE (orderdetailhistoryid int4, orderdetailid int4, orderstatusid int4, orderstatuscode varchar,
    orderstatusdescription varchar, createdt timestamp, orderstatusdt timestamp) LANGUAGE sql STABLE AS $$
    SELECT h.orderdetailhistoryid, h.orderdetailid, h.orderstatusid, s.code, s.descr, h.createdt, h.orderstatusdt
    FROM orderdetailhistory h JOIN orderstatus s ON s.orderstatusid = h.orderstatusid
    WHERE h.orderdetailid = $1 ORDER BY h.orderdetailhistoryid
$$;

-- ---- Return (RMA) requests ---------------------------------------------------------------------

CREATE TABLE rmarequest (
    rmarequestid serial PRIMARY KEY,
    orderdetailid int4 NOT NULL REFERENCES orderdetail,
    requestdate timestamp NOT NULL,
    expectedreturnqty int4 NOT NULL,
    rmanumber varchar(18)
);

CREATE FUNCTION savenewrmarequest(requestdate timestamp, expectedreturnqty int4, rmanumber varchar,
    orderdetailid int4, OUT rmarequestid int4) LANGUAGE sql AS $$
    INSERT INTO rmarequest (requestdate, expectedreturnqty, rmanumber, orderdetailid) VALUES ($1, $2, $3, $4)
    RETURNING rmarequest.rmarequestid
$$;

-- ---- Payment detail histories (what each fee of a line's status change was paid with) -----------

CREATE TABLE orderdetailpaymentdetailhistory (
    orderdetailpaymentdetailhistoryid serial PRIMARY KEY,
    orderdetailhistoryid int4 NOT NULL REFERENCES orderdetailhistory,
    feeid int4 NOT NULL,
    amount numeric(19, 4) NOT NULL,
    paymentmethodtypeid int4 NOT NULL,
    currencytypeid int4 NOT NULL,
    paymentrequestid int4 NOT NULL
);

CREATE TYPE orderdetailpaymentdetailhistoryrow AS (orderdetailpaymentdetailhistoryid int4, orderdetailhistoryid int4,
    feeid int4, feecode varchar, feetypecode varchar, amount numeric, paymentmethodtypeid int4,
    paymentmethodtypecode varchar, currencytypeid int4, currencytypecode varchar, paymentrequestid int4);

CREATE FUNCTION orderdetailpaymentdetailhistoryrows(orderdetailpaymentdetailhistoryid int4, orderdetailhistoryid int4)
RETURNS SETOF orderdetailpaymentdetailhistoryrow LANGUAGE plpgsql STABLE AS $$
BEGIN
    RETURN QUERY
    SELECT p.orderdetailpaymentdetailhistoryid, p.orderdetailhistoryid, p.feeid, f.code::varchar, t.code::varchar,
           p.amount, p.paymentmethodtypeid, m.code::varchar, p.currencytypeid, c.code::varchar, p.paymentrequestid
    FROM orderdetailpaymentdetailhistory p
    LEFT JOIN fee f ON f.feeid = p.feeid
    LEFT JOIN feetype t ON t.feetypeid = f.feetypeid
    LEFT JOIN paymentmethodtype m ON m.paymentmethodtypeid = p.paymentmethodtypeid
    LEFT JOIN currencytype c ON c.currencytypeid = p.currencytypeid
    WHERE ($1 IS NULL OR p.orderdetailpaymentdetailhistoryid = $1) AND ($2 IS NULL OR p.orderdetailhistoryid = $2)
    ORDER BY p.orderdetailpaymentdetailhistoryid;
END
$$;

CREATE FUNCTION getorderdetailpaymentdetailhistory(orderdetailpaymentdetailhistoryid int4)
RETURNS SETOF orderdetailpaymentdetailhistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM orderdetailpaymentdetailhistoryrows($1, NULL)
$$;

CREATE FUNCTION getodpaymentdetailhistorylistbyodhistoryid(orderdetailhistoryid int4)
RETURNS SETOF orderdetailpaymentdetailhistoryrow LANGUAGE sql STABLE AS $$
    SELECT * FROM orderdetailpaymentdetailhistoryrows(NULL, $1)
$$;

-- The payment method and currency are named by their codes.
CREATE FUNCTION saveneworderdetailpaymentdetailhistory(orderdetailhistoryid int4, feeid int4, amount numeric,
    paymentmethodtypecode varchar, currencytypecode varchar, paymentrequestid int4,
    OUT orderdetailpaymentdetailhistoryid int4) LANGUAGE plpgsql AS $$
DECLARE methodid int4; currencyid int4;
BEGIN
    SELECT m.paymentmethodtypeid INTO methodid FROM paymentmethodtype m WHERE lower(m.code) = lower($4);
    IF methodid IS NULL THEN
        RAISE EXCEPTION 'No payment method type has the code %.', $4;
    END IF;
    SELECT c.currencytypeid INTO currencyid FROM currencytype c WHERE lower(c.code) = lower($5);
    IF currencyid IS NULL THEN
        RAISE EXCEPTION 'No currency type has the code %.', $5;
    END IF;
    INSERT INTO orderdetailpaymentdetailhistory (orderdetailhistoryid, feeid, amount, paymentmethodtypeid,
        currencytypeid, paymentrequestid)
    VALUES ($1, $2, $3, methodid, currencyid, $6)
    RETURNING orderdetailpaymentdetailhistory.orderdetailpaymentdetailhistoryid INTO orderdetailpaymentdetailhistoryid;
END
$$;

-- The payment requests a payment detail history is linked to.
CREATE TABLE pmtrqstodpaymenthistassociation (
    associationid serial PRIMARY KEY,
    paymentrequestid int4 NOT NULL,
    orderdetailpaymentdetailhistoryid int4 NOT NULL REFERENCES orderdetailpaymentdetailhistory
);

CREATE FUNCTION getpaymenthistoryrequestassociationlistbyid(orderdetailpaymentdetailhistoryid int4)
RETURNS SETOF pmtrqstodpaymenthistassociation LANGUAGE sql STABLE AS $$
    SELECT * FROM pmtrqstodpaymenthistassociation a WHERE a.orderdetailpaymentdetailhistoryid = $1
    ORDER BY a.associationid
$$;

CREATE FUNCTION savenewpmtrqstodpaymenthistassociation(paymentrequestid int4, orderdetailpaymentdetailhistoryid int4,
    OUT associationid int4) LANGUAGE sql AS $$
    INSERT INTO pmtrqstodpaymenthistassociation (paymentrequestid, orderdetailpaymentdetailhistoryid)
    VALUES ($1, $2) RETURNING pmtrqstodpaymenthistassociation.associationid
$$;

CREATE FUNCTION deletepmtrqstodpaymenthistassociation(associationid int4) RETURNS void LANGUAGE sql AS $$
    DELETE FROM pmtrqstodpaymenthistassociation a WHERE a.associationid = $1
$$;

-- ---- Account history types order service writes (membership's accounthistorytype) ---------------

INSERT INTO accounthistorytype (code, name, descr, displayoncustomerwebfl, accounthistoryshowfl) VALUES
    ('Redemption', 'Redemption', 'Rewards were ordered.', true, true),
    ('CancelPending', 'Cancel Pending', 'An order line was canceled.', true, true),
    ('Return', 'Return', 'A return was initiated.', true, true),
    ('Reissued', 'Reissued', 'An order line was reissued.', true, true),
    ('Reset', 'Reset', 'An order line was reset to pending.', false, true);
