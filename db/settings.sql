-- Settings, administration (bulletins, custom attributes, scripts), program configuration and
-- the e-mail queue.

-- ---- Settings ------------------------------------------------------------------------------

CREATE TABLE setting (
    settingid serial PRIMARY KEY,
    name varchar(100) NOT NULL,
    code varchar(100) NOT NULL,
    descr varchar(256) NOT NULL
);

CREATE TABLE settingtype (
    settingtypeid serial PRIMARY KEY,
    settingid int4,
    programurn varchar(255),
    name varchar(100) NOT NULL DEFAULT '',
    descr varchar(255) NOT NULL DEFAULT '',
    code varchar(100) NOT NULL DEFAULT '',
    defaultsettingvalueid int4,
    isbitvaluefl boolean NOT NULL DEFAULT false,
    truesettingvalueid int4,
    settablebycustomerfl boolean NOT NULL DEFAULT false,
    settablebycontactcenterfl boolean NOT NULL DEFAULT false,
    weblabel varchar(255) NOT NULL DEFAULT '',
    websublabel varchar(255) NOT NULL DEFAULT ''
);

CREATE TABLE settingvalue (
    settingvalueid serial PRIMARY KEY,
    settingtypeid int4 NOT NULL REFERENCES settingtype (settingtypeid),
    name varchar(100) NOT NULL,
    descr varchar(255) NOT NULL DEFAULT '',
    code varchar(100) NOT NULL,
    activefl boolean NOT NULL DEFAULT true,
    imageurl varchar(255) NOT NULL DEFAULT '',
    sequenceno int4 NOT NULL DEFAULT 0,
    selectedimageurl varchar(255) NOT NULL DEFAULT ''
);

-- A customer's chosen setting values (no foreign key to the membership tables: load order).
CREATE TABLE customersettingvalue (
    customersettingvalueid serial PRIMARY KEY,
    customerid int4 NOT NULL,
    settingvalueid int4 NOT NULL REFERENCES settingvalue (settingvalueid),
    modifiedby varchar(256),
    modifieddt timestamp NOT NULL DEFAULT now()
);

-- The settings that Setting.SettingCode names, under the same ids.
INSERT INTO setting (settingid, name, code, descr) VALUES
    (1, 'Communication settings', 'CommunicationSettings', 'How the program may contact the member.'),
    (2, 'Life style settings', 'LifeStyleSettings', 'The member''s interests.');
ALTER SEQUENCE setting_settingid_seq RESTART WITH 101;

-- Setting and Settings.
CREATE FUNCTION getsettinglistall() RETURNS TABLE (settingid int4, name varchar, code varchar, descr varchar)
LANGUAGE sql STABLE AS $$
    SELECT s.settingid, s.name, s.code, s.descr FROM setting s ORDER BY s.name
$$;

CREATE FUNCTION getsetting(settingid int4) RETURNS SETOF setting
LANGUAGE sql STABLE AS $$
    SELECT * FROM setting s WHERE s.settingid = getsetting.settingid
$$;

CREATE FUNCTION savenewsetting(name varchar, code varchar, descr varchar, OUT settingid int4)
LANGUAGE sql AS $$
    INSERT INTO setting (name, code, descr)
    VALUES (savenewsetting.name, savenewsetting.code, savenewsetting.descr)
    RETURNING settingid
$$;

CREATE FUNCTION saveexistingsetting(settingid int4, name varchar, code varchar, descr varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE setting SET name = saveexistingsetting.name, code = saveexistingsetting.code, descr = saveexistingsetting.descr
    WHERE setting.settingid = saveexistingsetting.settingid
$$;

-- SettingType and SettingTypes.
CREATE VIEW settingtyperow AS
    SELECT t.settingtypeid, t.name, t.descr, t.code, t.defaultsettingvalueid, t.isbitvaluefl,
           t.truesettingvalueid, t.settablebycustomerfl, t.settablebycontactcenterfl, t.weblabel,
           t.websublabel, t.settingid, t.programurn
    FROM settingtype t;

CREATE FUNCTION getsettingtypelistall() RETURNS SETOF settingtyperow
LANGUAGE sql STABLE AS $$
    SELECT * FROM settingtyperow r ORDER BY r.name
$$;

-- The setting types the customer holds a value of.
CREATE FUNCTION getsettingtypebycustomerid(customerid int4) RETURNS SETOF settingtyperow
LANGUAGE sql STABLE AS $$
    SELECT * FROM settingtyperow r
    WHERE r.settingtypeid IN (SELECT v.settingtypeid FROM settingvalue v
                              JOIN customersettingvalue c ON c.settingvalueid = v.settingvalueid
                              WHERE c.customerid = getsettingtypebycustomerid.customerid)
    ORDER BY r.name
$$;

-- The setting types of the setting with the code, for the program.
CREATE FUNCTION getsettingtypesbysettingcodeandprogramurn(settingcode varchar, programurn varchar) RETURNS SETOF settingtyperow
LANGUAGE sql STABLE AS $$
    SELECT r.* FROM settingtyperow r JOIN setting s ON s.settingid = r.settingid
    WHERE s.code = getsettingtypesbysettingcodeandprogramurn.settingcode
      AND r.programurn = getsettingtypesbysettingcodeandprogramurn.programurn
    ORDER BY r.name
$$;

-- SettingType's saves send only the id: a new type is a blank row whose id comes back.
CREATE FUNCTION setnewsettingtype(OUT settingtypeid int4)
LANGUAGE sql AS $$
    INSERT INTO settingtype DEFAULT VALUES RETURNING settingtypeid
$$;

-- Nothing but the id is sent, so the update only checks that the type exists.
CREATE FUNCTION setexistingsettingtype(settingtypeid int4) RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM settingtype t WHERE t.settingtypeid = setexistingsettingtype.settingtypeid) THEN
        RAISE EXCEPTION 'Setting type % does not exist.', setexistingsettingtype.settingtypeid;
    END IF;
END
$$;

-- SettingValue and SettingValues.
CREATE FUNCTION getsettingvaluelistall() RETURNS TABLE (settingvalueid int4, name varchar, descr varchar, code varchar,
    activefl boolean, settingtypeid int4, imageurl varchar, sequenceno int4, selectedimageurl varchar)
LANGUAGE sql STABLE AS $$
    SELECT v.settingvalueid, v.name, v.descr, v.code, v.activefl, v.settingtypeid, v.imageurl, v.sequenceno,
           v.selectedimageurl
    FROM settingvalue v ORDER BY v.settingtypeid, v.sequenceno, v.settingvalueid
$$;

-- The customer's values, with the association's columns (CustomerID, CustomerSettingValueID).
CREATE VIEW customersettingvaluerow AS
    SELECT v.settingvalueid, v.name, v.descr, v.code, v.activefl, v.settingtypeid, v.imageurl, v.sequenceno,
           v.selectedimageurl, c.customerid, c.customersettingvalueid
    FROM customersettingvalue c JOIN settingvalue v ON v.settingvalueid = c.settingvalueid;

CREATE FUNCTION getsettingvaluelistbycustomerid(customerid int4) RETURNS SETOF customersettingvaluerow
LANGUAGE sql STABLE AS $$
    SELECT * FROM customersettingvaluerow r WHERE r.customerid = getsettingvaluelistbycustomerid.customerid
    ORDER BY r.settingtypeid, r.sequenceno, r.settingvalueid
$$;

-- A customer holds one value of a setting type: saving a value replaces the one the customer
-- held of its type (keeping the association's id), or adds it.
CREATE FUNCTION savecustomersettingvalue(customerid int4, settingvalueid int4, modifiedby varchar DEFAULT NULL,
    OUT customersettingvalueid int4)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE customersettingvalue c SET settingvalueid = savecustomersettingvalue.settingvalueid,
           modifiedby = rtrim(savecustomersettingvalue.modifiedby), modifieddt = now()
    WHERE c.customersettingvalueid = (
        SELECT c2.customersettingvalueid FROM customersettingvalue c2
        JOIN settingvalue held ON held.settingvalueid = c2.settingvalueid
        JOIN settingvalue given ON given.settingvalueid = savecustomersettingvalue.settingvalueid
        WHERE c2.customerid = savecustomersettingvalue.customerid AND held.settingtypeid = given.settingtypeid
        ORDER BY c2.customersettingvalueid LIMIT 1)
    RETURNING c.customersettingvalueid INTO customersettingvalueid;
    IF customersettingvalueid IS NULL THEN
        INSERT INTO customersettingvalue (customerid, settingvalueid, modifiedby)
        VALUES (savecustomersettingvalue.customerid, savecustomersettingvalue.settingvalueid,
                rtrim(savecustomersettingvalue.modifiedby))
        RETURNING customersettingvalue.customersettingvalueid INTO customersettingvalueid;
    END IF;
END
$$;

-- Life style values are chosen many at a time: the comma-separated ids replace the customer's
-- values of the LifeStyleSettings setting (an empty list clears them).
CREATE FUNCTION savecustomerlifestylesettingvalue(customerid int4, settingvalueids varchar, modifiedby varchar DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE
    ids int4[] := ARRAY(SELECT DISTINCT trim(x)::int4 FROM unnest(string_to_array(coalesce(settingvalueids, ''), ',')) x
                        WHERE trim(x) <> '');
BEGIN
    DELETE FROM customersettingvalue c
    WHERE c.customerid = savecustomerlifestylesettingvalue.customerid
      AND c.settingvalueid IN (SELECT v.settingvalueid FROM settingvalue v
                               JOIN settingtype t ON t.settingtypeid = v.settingtypeid
                               JOIN setting s ON s.settingid = t.settingid
                               WHERE s.code = 'LifeStyleSettings');
    INSERT INTO customersettingvalue (customerid, settingvalueid, modifiedby)
    SELECT savecustomerlifestylesettingvalue.customerid, i, rtrim(savecustomerlifestylesettingvalue.modifiedby)
    FROM unnest(ids) i;
END
$$;

-- CustomerSettingValueAssociation.
CREATE FUNCTION savenewcustomersettingvalueassociation(customerid int4, settingvalueid int4, OUT customersettingvalueid int4)
LANGUAGE sql AS $$
    INSERT INTO customersettingvalue (customerid, settingvalueid)
    VALUES (savenewcustomersettingvalueassociation.customerid, savenewcustomersettingvalueassociation.settingvalueid)
    RETURNING customersettingvalueid
$$;

CREATE FUNCTION saveexistingcustomersettingvalueassociation(customersettingvalueid int4, customerid int4, settingvalueid int4)
RETURNS void LANGUAGE sql AS $$
    UPDATE customersettingvalue SET customerid = saveexistingcustomersettingvalueassociation.customerid,
           settingvalueid = saveexistingcustomersettingvalueassociation.settingvalueid, modifieddt = now()
    WHERE customersettingvalue.customersettingvalueid = saveexistingcustomersettingvalueassociation.customersettingvalueid
$$;

-- ---- Bulletins -----------------------------------------------------------------------------

CREATE TABLE bulletinimportancetype (
    bulletinimportancetypeid serial PRIMARY KEY,
    code varchar(24) NOT NULL UNIQUE,
    name varchar(50) NOT NULL,
    descr varchar(255) NOT NULL,
    rank int4 NOT NULL
);

CREATE TABLE bulletin (
    bulletinid serial PRIMARY KEY,
    bulletinimportancetypeid int4 NOT NULL REFERENCES bulletinimportancetype (bulletinimportancetypeid),
    createddt timestamp NOT NULL,
    startdt timestamp NOT NULL,
    enddt timestamp NOT NULL,
    message varchar(255) NOT NULL DEFAULT ''
);

-- The importance a bulletin is given by code.
INSERT INTO bulletinimportancetype (code, name, descr, rank) VALUES
    ('HIGH', 'High', 'Shown first.', 1),
    ('NORMAL', 'Normal', 'Shown after the important ones.', 2),
    ('LOW', 'Low', 'Shown last.', 3);

CREATE FUNCTION getbulletinimportancetype(bulletinimportancetypeid int4) RETURNS SETOF bulletinimportancetype
LANGUAGE sql STABLE AS $$
    SELECT * FROM bulletinimportancetype t
    WHERE t.bulletinimportancetypeid = getbulletinimportancetype.bulletinimportancetypeid
$$;

CREATE FUNCTION getbulletinimportancetypelist() RETURNS TABLE (bulletinimportancetypeid int4, code varchar, name varchar,
    descr varchar, rank int4)
LANGUAGE sql STABLE AS $$
    SELECT t.bulletinimportancetypeid, t.code, t.name, t.descr, t.rank FROM bulletinimportancetype t ORDER BY t.rank, t.code
$$;

CREATE FUNCTION savenewbulletinimportancetype(code varchar, name varchar, descr varchar, rank int4,
    OUT bulletinimportancetypeid int4)
LANGUAGE sql AS $$
    INSERT INTO bulletinimportancetype (code, name, descr, rank)
    VALUES (savenewbulletinimportancetype.code, savenewbulletinimportancetype.name, savenewbulletinimportancetype.descr,
            savenewbulletinimportancetype.rank)
    RETURNING bulletinimportancetypeid
$$;

CREATE FUNCTION saveexistingbulletinimportancetype(bulletinimportancetypeid int4, code varchar, name varchar,
    descr varchar, rank int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE bulletinimportancetype SET code = saveexistingbulletinimportancetype.code,
           name = saveexistingbulletinimportancetype.name, descr = saveexistingbulletinimportancetype.descr,
           rank = saveexistingbulletinimportancetype.rank
    WHERE bulletinimportancetype.bulletinimportancetypeid = saveexistingbulletinimportancetype.bulletinimportancetypeid
$$;

-- A bulletin with its importance type's columns, as Bulletin.SetValues reads them.
CREATE VIEW bulletinrow AS
    SELECT b.bulletinid, b.bulletinimportancetypeid, t.code AS bulletinimportancetypecode,
           t.name AS bulletinimportancetypename, t.descr AS bulletinimportancetypedescription,
           t.rank AS bulletinimportancetyperank, b.createddt, b.startdt, b.enddt, b.message
    FROM bulletin b JOIN bulletinimportancetype t ON t.bulletinimportancetypeid = b.bulletinimportancetypeid;

CREATE FUNCTION getbulletin(bulletinid int4) RETURNS SETOF bulletinrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM bulletinrow r WHERE r.bulletinid = getbulletin.bulletinid
$$;

CREATE FUNCTION getbulletinlist() RETURNS SETOF bulletinrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM bulletinrow r ORDER BY r.bulletinimportancetyperank, r.startdt DESC, r.bulletinid
$$;

-- The bulletins created from the view date through the last view date.
CREATE FUNCTION getbulletinlistbydatecriteria(viewdate timestamp, lastviewdate timestamp) RETURNS SETOF bulletinrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM bulletinrow r
    WHERE r.createddt >= getbulletinlistbydatecriteria.viewdate AND r.createddt <= getbulletinlistbydatecriteria.lastviewdate
    ORDER BY r.bulletinimportancetyperank, r.startdt DESC, r.bulletinid
$$;

-- The bulletins showing on the view date.
CREATE FUNCTION getbulletinlistbyviewdate(viewdate timestamp) RETURNS SETOF bulletinrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM bulletinrow r
    WHERE r.startdt <= getbulletinlistbyviewdate.viewdate AND r.enddt >= getbulletinlistbyviewdate.viewdate
    ORDER BY r.bulletinimportancetyperank, r.startdt DESC, r.bulletinid
$$;

CREATE FUNCTION bulletinimportancetypeidbycode(code varchar) RETURNS int4
LANGUAGE plpgsql STABLE AS $$
DECLARE
    id int4;
BEGIN
    SELECT t.bulletinimportancetypeid INTO id FROM bulletinimportancetype t WHERE t.code = bulletinimportancetypeidbycode.code;
    IF id IS NULL THEN
        RAISE EXCEPTION 'There is no bulletin importance type with the code %.', bulletinimportancetypeidbycode.code;
    END IF;
    RETURN id;
END
$$;

CREATE FUNCTION savenewbulletin(bulletinimportancetypecode varchar, createdt timestamp, startdt timestamp, enddt timestamp,
    msg varchar, OUT bulletinid int4)
LANGUAGE sql AS $$
    INSERT INTO bulletin (bulletinimportancetypeid, createddt, startdt, enddt, message)
    VALUES (bulletinimportancetypeidbycode(savenewbulletin.bulletinimportancetypecode), savenewbulletin.createdt,
            savenewbulletin.startdt, savenewbulletin.enddt, coalesce(savenewbulletin.msg, ''))
    RETURNING bulletinid
$$;

CREATE FUNCTION saveexistingbulletin(bulletinid int4, bulletinimportancetypecode varchar, startdt timestamp,
    enddt timestamp, msg varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE bulletin SET bulletinimportancetypeid = bulletinimportancetypeidbycode(saveexistingbulletin.bulletinimportancetypecode),
           startdt = saveexistingbulletin.startdt, enddt = saveexistingbulletin.enddt,
           message = coalesce(saveexistingbulletin.msg, '')
    WHERE bulletin.bulletinid = saveexistingbulletin.bulletinid
$$;

CREATE FUNCTION deletebulletin(bulletinid int4) RETURNS void
LANGUAGE sql AS $$
    DELETE FROM bulletin WHERE bulletin.bulletinid = deletebulletin.bulletinid
$$;

-- ---- Custom attributes ---------------------------------------------------------------------

CREATE TABLE customattributesschema (
    id serial PRIMARY KEY,
    schemaxml text NOT NULL DEFAULT '',
    tablecode varchar(50) NOT NULL,
    programurn varchar(255) NOT NULL,
    UNIQUE (tablecode, programurn)
);

-- The attributes the schemas are made of; a root table, so a deleted one is only flagged.
CREATE TABLE attributeforcustomattributesschema (
    id serial PRIMARY KEY,
    name varchar(50) NOT NULL,
    valuetype varchar(50) NOT NULL DEFAULT '',
    defaultvalue varchar(50),
    deletedfl boolean NOT NULL DEFAULT false
);

CREATE FUNCTION getcustomattributesschemabytablenameandprogramurn(tablecode varchar, programurn varchar)
RETURNS SETOF customattributesschema
LANGUAGE sql STABLE AS $$
    SELECT * FROM customattributesschema s
    WHERE s.tablecode = getcustomattributesschemabytablenameandprogramurn.tablecode
      AND s.programurn = getcustomattributesschemabytablenameandprogramurn.programurn
$$;

CREATE FUNCTION savenewcustomattributesschema(schemaxml text, tablecode varchar, programurn varchar, OUT id int4)
LANGUAGE sql AS $$
    INSERT INTO customattributesschema (schemaxml, tablecode, programurn)
    VALUES (coalesce(savenewcustomattributesschema.schemaxml, ''), savenewcustomattributesschema.tablecode,
            savenewcustomattributesschema.programurn)
    RETURNING id
$$;

CREATE FUNCTION saveexistingcustomattributesschema(schemaxml text, tablecode varchar, programurn varchar, id int4)
RETURNS void LANGUAGE sql AS $$
    UPDATE customattributesschema SET schemaxml = coalesce(saveexistingcustomattributesschema.schemaxml, ''),
           tablecode = saveexistingcustomattributesschema.tablecode, programurn = saveexistingcustomattributesschema.programurn
    WHERE customattributesschema.id = saveexistingcustomattributesschema.id
$$;

CREATE FUNCTION getattributeforcustomattributesschema(id int4) RETURNS SETOF attributeforcustomattributesschema
LANGUAGE sql STABLE AS $$
    SELECT * FROM attributeforcustomattributesschema a
    WHERE a.id = getattributeforcustomattributesschema.id AND NOT a.deletedfl
$$;

CREATE FUNCTION getallattributesforcustomattributesschema()
RETURNS TABLE (id int4, name varchar, valuetype varchar, defaultvalue varchar)
LANGUAGE sql STABLE AS $$
    SELECT a.id, a.name, a.valuetype, a.defaultvalue FROM attributeforcustomattributesschema a
    WHERE NOT a.deletedfl ORDER BY a.id
$$;

CREATE FUNCTION savenewattributeforcustomattributesschema(name varchar, valuetype varchar, defaultvalue varchar, OUT id int4)
LANGUAGE sql AS $$
    INSERT INTO attributeforcustomattributesschema (name, valuetype, defaultvalue)
    VALUES (savenewattributeforcustomattributesschema.name, coalesce(savenewattributeforcustomattributesschema.valuetype, ''),
            savenewattributeforcustomattributesschema.defaultvalue)
    RETURNING id
$$;

CREATE FUNCTION saveexistingattributeforcustomattributesschema(name varchar, valuetype varchar, defaultvalue varchar, id int4)
RETURNS void LANGUAGE sql AS $$
    UPDATE attributeforcustomattributesschema SET name = saveexistingattributeforcustomattributesschema.name,
           valuetype = coalesce(saveexistingattributeforcustomattributesschema.valuetype, ''),
           defaultvalue = saveexistingattributeforcustomattributesschema.defaultvalue
    WHERE attributeforcustomattributesschema.id = saveexistingattributeforcustomattributesschema.id
$$;

CREATE FUNCTION deleteattributeforcustomattributesschema(id int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE attributeforcustomattributesschema SET deletedfl = true
    WHERE attributeforcustomattributesschema.id = deleteattributeforcustomattributesschema.id
$$;

-- ---- Scripts -------------------------------------------------------------------------------

-- Script text for an object and section: the default one (DefaultFl), or one an account has
-- of its own (AccountID).
CREATE TABLE script (
    scriptid serial PRIMARY KEY,
    object varchar(100) NOT NULL,
    section varchar(100) NOT NULL DEFAULT '',
    accountid int4,
    defaultfl boolean NOT NULL DEFAULT false,
    script text NOT NULL DEFAULT ''
);

CREATE FUNCTION getscriptbyscriptid(scriptid int4) RETURNS SETOF script
LANGUAGE sql STABLE AS $$
    SELECT * FROM script s WHERE s.scriptid = getscriptbyscriptid.scriptid
$$;

-- The account's own script of the object (and section) if it has one, else the default one.
-- RecordCount is in the signature only: the caller does not read it back.
CREATE FUNCTION getscriptbyobject(object varchar, accountid int4 DEFAULT NULL, recordcount int4 DEFAULT NULL)
RETURNS SETOF script
LANGUAGE sql STABLE AS $$
    SELECT * FROM script s
    WHERE s.object = getscriptbyobject.object AND (s.defaultfl OR s.accountid = getscriptbyobject.accountid)
    ORDER BY (s.accountid IS NOT DISTINCT FROM getscriptbyobject.accountid) DESC, s.scriptid
    LIMIT 1
$$;

CREATE FUNCTION getscriptbyobjectandsection(object varchar, section varchar, accountid int4 DEFAULT NULL,
    recordcount int4 DEFAULT NULL)
RETURNS SETOF script
LANGUAGE sql STABLE AS $$
    SELECT * FROM script s
    WHERE s.object = getscriptbyobjectandsection.object AND s.section = getscriptbyobjectandsection.section
      AND (s.defaultfl OR s.accountid = getscriptbyobjectandsection.accountid)
    ORDER BY (s.accountid IS NOT DISTINCT FROM getscriptbyobjectandsection.accountid) DESC, s.scriptid
    LIMIT 1
$$;

-- ---- Program configuration (schema Delivery) -----------------------------------------------

CREATE SCHEMA IF NOT EXISTS delivery;

CREATE TABLE delivery.programconfiguration (
    code varchar(50) NOT NULL,
    programurn varchar(255) NOT NULL,
    configuration text NOT NULL,
    PRIMARY KEY (code, programurn)
);

CREATE FUNCTION delivery.getprogramconfigurationbycodeandprogramurn(code varchar, programurn varchar)
RETURNS TABLE (configuration text)
LANGUAGE sql STABLE AS $$
    SELECT c.configuration FROM delivery.programconfiguration c
    WHERE c.code = getprogramconfigurationbycodeandprogramurn.code
      AND c.programurn = getprogramconfigurationbycodeandprogramurn.programurn
$$;

-- ---- E-mail queue --------------------------------------------------------------------------

-- Messages waiting to be sent by the mailer.
CREATE TABLE aspmail (
    aspmailid serial PRIMARY KEY,
    fromname varchar(255),
    fromaddress varchar(255),
    recptname varchar(255),
    recptaddress varchar(255),
    cclist varchar(255),
    subject varchar(255),
    bodytext text,
    queueddt timestamp NOT NULL DEFAULT now(),
    sentdt timestamp
);

-- Queues the message; Error comes back 0.
CREATE FUNCTION aspmail_new(fromname varchar, fromaddress varchar, recptname varchar, recptaddress varchar, cclist varchar,
    subject varchar, bodytext text, OUT error int4)
LANGUAGE sql AS $$
    INSERT INTO aspmail (fromname, fromaddress, recptname, recptaddress, cclist, subject, bodytext)
    VALUES (aspmail_new.fromname, aspmail_new.fromaddress, aspmail_new.recptname, aspmail_new.recptaddress,
            aspmail_new.cclist, aspmail_new.subject, aspmail_new.bodytext);
    SELECT 0
$$;
