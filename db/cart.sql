-- Shopping cart and wish list: the custom attributes and customisations stored for cart items,
-- and customers' wish list items (rewards read through catalog.sql's awardrow).

CREATE SCHEMA IF NOT EXISTS loyaltyhq;

CREATE TABLE shoppingcartitemcustomattribute (
    shoppingcartitemcustomattributeid serial PRIMARY KEY,
    shoppingcartitemid int4 NOT NULL,
    rewardcustomattributeid int4 NOT NULL,
    customattributevalue varchar(255)
);

CREATE TABLE shoppingcartitemcustomization (
    shoppingcartitemcustomizationid serial PRIMARY KEY,
    shoppingcartitemid int4 NOT NULL,
    customcode varchar(50) NOT NULL,
    customvalue varchar(255) NOT NULL
);

CREATE TABLE wishlistitem (
    wishlistitemid serial PRIMARY KEY,
    customerid int4 NOT NULL,
    awardid int4 NOT NULL,
    quantity int4 NOT NULL
);

-- ShoppingCartItemCustomAttribute(s).
CREATE FUNCTION loyaltyhq.getshoppingcartitemcustomattributesbyshoppingcartitem(shoppingcartitemid int4)
RETURNS SETOF shoppingcartitemcustomattribute LANGUAGE sql STABLE AS $$
    SELECT * FROM shoppingcartitemcustomattribute a
    WHERE a.shoppingcartitemid = getshoppingcartitemcustomattributesbyshoppingcartitem.shoppingcartitemid
    ORDER BY a.shoppingcartitemcustomattributeid
$$;

CREATE FUNCTION loyaltyhq.getshoppingcartitemcustomattribute(shoppingcartitemcustomattributeid int4)
RETURNS SETOF shoppingcartitemcustomattribute LANGUAGE sql STABLE AS $$
    SELECT * FROM shoppingcartitemcustomattribute a
    WHERE a.shoppingcartitemcustomattributeid = getshoppingcartitemcustomattribute.shoppingcartitemcustomattributeid
$$;

CREATE FUNCTION loyaltyhq.savenewshoppingcartitemcustomattribute(shoppingcartitemid int4,
    rewardcustomattributeid int4, customattributevalue varchar, OUT shoppingcartitemcustomattributeid int4)
LANGUAGE sql AS $$
    INSERT INTO shoppingcartitemcustomattribute (shoppingcartitemid, rewardcustomattributeid, customattributevalue)
    VALUES ($1, $2, $3) RETURNING shoppingcartitemcustomattributeid
$$;

-- rowcount: the rows updated (0 when the attribute is not there).
CREATE FUNCTION loyaltyhq.saveexistingshoppingcartitemcustomattribute(shoppingcartitemcustomattributeid int4,
    shoppingcartitemid int4, rewardcustomattributeid int4, customattributevalue varchar, OUT "rowcount" int4)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE shoppingcartitemcustomattribute SET shoppingcartitemid = $2, rewardcustomattributeid = $3,
        customattributevalue = $4
    WHERE shoppingcartitemcustomattribute.shoppingcartitemcustomattributeid = $1;
    GET DIAGNOSTICS "rowcount" = ROW_COUNT;
END
$$;

CREATE FUNCTION loyaltyhq.deleteshoppingcartcustomattribute(shoppingcartitemcustomattributeid int4)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM shoppingcartitemcustomattribute a
    WHERE a.shoppingcartitemcustomattributeid = deleteshoppingcartcustomattribute.shoppingcartitemcustomattributeid
$$;

-- ShoppingCartItemCustomization(s): the collection loads an item's customisations by
-- @ShoppingCartItemId, and a customisation loads itself by @ShoppingCartItemCustomizationID through
-- the same procedure.
CREATE FUNCTION loyaltyhq.getshoppingcartitemcustomizationsbyshoppingcartitemid(shoppingcartitemid int4 DEFAULT NULL,
    shoppingcartitemcustomizationid int4 DEFAULT NULL)
RETURNS SETOF shoppingcartitemcustomization LANGUAGE sql STABLE AS $$
    SELECT * FROM shoppingcartitemcustomization c
    WHERE ($1 IS NULL OR c.shoppingcartitemid = $1) AND ($2 IS NULL OR c.shoppingcartitemcustomizationid = $2)
      AND ($1 IS NOT NULL OR $2 IS NOT NULL)
    ORDER BY c.shoppingcartitemcustomizationid
$$;

CREATE FUNCTION loyaltyhq.savenewshoppingcartitemcustomization(shoppingcartitemid int4, customcode varchar,
    customvalue varchar, OUT shoppingcartitemcustomizationid int4)
LANGUAGE sql AS $$
    INSERT INTO shoppingcartitemcustomization (shoppingcartitemid, customcode, customvalue)
    VALUES ($1, $2, $3) RETURNING shoppingcartitemcustomizationid
$$;

CREATE FUNCTION loyaltyhq.saveexistingshoppingcartitemcustomization(shoppingcartitemcustomizationid int4,
    shoppingcartitemid int4, customcode varchar, customvalue varchar)
RETURNS void LANGUAGE sql AS $$
    UPDATE shoppingcartitemcustomization c SET shoppingcartitemid = $2, customcode = $3, customvalue = $4
    WHERE c.shoppingcartitemcustomizationid = $1
$$;

-- Remove reads RunSP's count of rows deleted, which the stand-in does not report for a procedure
-- call (SqlClient gets -1), so Remove sets its "not found" message even when the row is deleted.
-- Returns the number of rows deleted, which Remove reads as the procedure's row count.
CREATE FUNCTION loyaltyhq.deleteshoppingcartitemcustomization(shoppingcartitemcustomizationid int4)
RETURNS int4 LANGUAGE sql AS $$
    WITH d AS (DELETE FROM shoppingcartitemcustomization c WHERE c.shoppingcartitemcustomizationid = $1 RETURNING 1)
    SELECT count(*)::int4 FROM d
$$;

-- WishList / WishListItem: an item's row carries its reward's columns (WishListItem.SetValues
-- hands the row on to Reward.SetValues).
CREATE VIEW wishlistrow AS
    SELECT w.wishlistitemid, w.customerid, w.quantity, r.*
    FROM wishlistitem w JOIN awardrow r ON r.awardid = w.awardid;

CREATE FUNCTION getwishlistbycustomer(customerid int4) RETURNS SETOF wishlistrow LANGUAGE sql STABLE AS $$
    SELECT * FROM wishlistrow w WHERE w.customerid = $1 ORDER BY w.wishlistitemid
$$;

CREATE FUNCTION savenewwishlistitem(customerid int4, awardid int4, quantity int4, OUT wishlistitemid int4)
LANGUAGE sql AS $$
    INSERT INTO wishlistitem (customerid, awardid, quantity) VALUES ($1, $2, $3) RETURNING wishlistitemid
$$;

CREATE FUNCTION saveexistingwishlistitem(customerid int4, awardid int4, quantity int4, wishlistitemid int4)
RETURNS void LANGUAGE sql AS $$
    UPDATE wishlistitem w SET customerid = $1, awardid = $2, quantity = $3 WHERE w.wishlistitemid = $4
$$;

CREATE FUNCTION deletewishlistitem(wishlistitemid int4) RETURNS void LANGUAGE sql AS $$
    DELETE FROM wishlistitem w WHERE w.wishlistitemid = $1
$$;
