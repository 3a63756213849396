-- Security: staff users, their password history and access history, roles, processes, and the
-- links between them (user-role, role-process, role-account history type).
-- A password is stored and compared as the library hands it over.

CREATE TABLE vaultuser (
    userid serial PRIMARY KEY,
    logonuser varchar(24) NOT NULL UNIQUE,
    lastname varchar(25) NOT NULL,
    firstname varchar(15) NOT NULL,
    password varchar(255) NOT NULL,
    logondt timestamp,
    bulletindt timestamp,
    suspendedfl boolean NOT NULL DEFAULT false,
    failedlogons int4 NOT NULL DEFAULT 0,
    ip varchar(24),
    clientuserid varchar(10),
    clientpassword varchar(255),
    obvifenmfuserid varchar(10),
    obvifenmfpassword varchar(255),
    limitedaccessstartdate timestamp,
    limitedaccessenddate timestamp,
    passwordeffectivestartdate timestamp,
    removedfl boolean NOT NULL DEFAULT false,
    passwordresetfl boolean NOT NULL DEFAULT false
);

-- Every password a user has had, newest last; written when a save sets a new password.
CREATE TABLE userpasswordhistory (
    passwordhistoryid serial PRIMARY KEY,
    userid int4 NOT NULL REFERENCES vaultuser,
    passwordvalue varchar(255) NOT NULL,
    createdt timestamp NOT NULL DEFAULT now()
);

-- Sign-in attempts of staff users and customers (Audit.InsertAccessHistory).
CREATE TABLE accesshistory (
    accesshistoryid serial PRIMARY KEY,
    accessdt timestamp NOT NULL,
    username varchar(24),
    password varchar(255),
    successfl boolean NOT NULL,
    comment varchar(255),
    sourcecd char(1),
    customerid int4,
    userid int4
);

CREATE TABLE role (
    roleid serial PRIMARY KEY,
    name varchar(48) NOT NULL,
    code varchar(24) NOT NULL,
    descr varchar(256) NOT NULL,
    adjustmentlimit int4 NOT NULL DEFAULT 0
);

CREATE TABLE process (
    processid serial PRIMARY KEY,
    name varchar(48) NOT NULL,
    descr varchar(256) NOT NULL,
    code varchar(24) NOT NULL
);

CREATE TABLE userrole (
    associationid serial PRIMARY KEY,
    userid int4 NOT NULL REFERENCES vaultuser,
    roleid int4 NOT NULL REFERENCES role
);

CREATE TABLE roleprocess (
    associationid serial PRIMARY KEY,
    roleid int4 NOT NULL REFERENCES role,
    processid int4 NOT NULL REFERENCES process
);

-- Which account history types (events) a role may see and use, with the role's flags for each.
CREATE TABLE roleaccounthistorytype (
    associationid serial PRIMARY KEY,
    roleid int4 NOT NULL REFERENCES role,
    accounthistorytypeid int4 NOT NULL,
    followupshowfl boolean NOT NULL DEFAULT false,
    followupeventselectfl boolean NOT NULL DEFAULT false,
    dispositionselectfl boolean NOT NULL DEFAULT false,
    accounthistoryshowfl boolean NOT NULL DEFAULT false,
    adjustmentselectfl boolean NOT NULL DEFAULT false
);

-- ---------------------------------------------------------------------------------------------
-- Users (User.SetValues reads these columns)

CREATE VIEW vaultuserrow AS
    SELECT u.userid, u.logonuser, u.lastname, u.firstname, u.password, u.logondt, u.bulletindt,
           u.suspendedfl, u.failedlogons, u.ip, u.clientuserid, u.clientpassword,
           u.obvifenmfuserid, u.obvifenmfpassword, u.limitedaccessstartdate,
           u.limitedaccessenddate, u.passwordeffectivestartdate, u.removedfl, u.passwordresetfl
    FROM vaultuser u;

CREATE FUNCTION getuser(userid int4) RETURNS SETOF vaultuserrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM vaultuserrow v WHERE v.userid = getuser.userid
$$;

CREATE FUNCTION getuserbyusername(username varchar) RETURNS SETOF vaultuserrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM vaultuserrow v WHERE v.logonuser = getuserbyusername.username
$$;

CREATE FUNCTION getuserlistall() RETURNS SETOF vaultuserrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM vaultuserrow v ORDER BY v.lastname, v.firstname, v.userid
$$;

-- The users in a role, with their link to it (UserRoleAssociation.SetValues).
CREATE FUNCTION getuserlistbyrole(roleid int4)
RETURNS TABLE (userid int4, logonuser varchar, lastname varchar, firstname varchar, password varchar,
               logondt timestamp, bulletindt timestamp, suspendedfl boolean, failedlogons int4,
               ip varchar, clientuserid varchar, clientpassword varchar, obvifenmfuserid varchar,
               obvifenmfpassword varchar, limitedaccessstartdate timestamp,
               limitedaccessenddate timestamp, passwordeffectivestartdate timestamp,
               removedfl boolean, passwordresetfl boolean, roleid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT v.*, ur.roleid, ur.associationid
    FROM vaultuserrow v JOIN userrole ur ON ur.userid = v.userid
    WHERE ur.roleid = getuserlistbyrole.roleid
    ORDER BY v.lastname, v.firstname, v.userid
$$;

CREATE FUNCTION getuserlistbynotinrole(roleid int4) RETURNS SETOF vaultuserrow
LANGUAGE sql STABLE AS $$
    SELECT * FROM vaultuserrow v
    WHERE NOT EXISTS (SELECT 1 FROM userrole ur WHERE ur.userid = v.userid AND ur.roleid = getuserlistbynotinrole.roleid)
    ORDER BY v.lastname, v.firstname, v.userid
$$;

-- A new user's password starts its effective period and its history.
CREATE FUNCTION savenewuser(logonuser varchar, lastname varchar, firstname varchar, password varchar,
    logondt timestamp, bulletindt timestamp, suspendedfl boolean, failedlogons int4, ip varchar,
    clientuserid varchar, clientpassword varchar, obvifenmfuserid varchar, obvifenmfpassword varchar,
    limitedaccessstartdate timestamp, limitedaccessenddate timestamp, removedfl boolean,
    passwordresetfl boolean, OUT userid int4)
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    INSERT INTO vaultuser (logonuser, lastname, firstname, password, logondt, bulletindt, suspendedfl,
        failedlogons, ip, clientuserid, clientpassword, obvifenmfuserid, obvifenmfpassword,
        limitedaccessstartdate, limitedaccessenddate, passwordeffectivestartdate, removedfl, passwordresetfl)
    VALUES (logonuser, lastname, firstname, password, logondt, bulletindt, coalesce(suspendedfl, false),
        coalesce(failedlogons, 0), ip, clientuserid, clientpassword, obvifenmfuserid, obvifenmfpassword,
        limitedaccessstartdate, limitedaccessenddate, now(), coalesce(removedfl, false), coalesce(passwordresetfl, false))
    RETURNING vaultuser.userid INTO userid;
    INSERT INTO userpasswordhistory (userid, passwordvalue) VALUES (userid, password);
END
$$;

-- A changed password starts a new effective period and is added to the history.
CREATE FUNCTION saveexistinguser(userid int4, logonuser varchar, lastname varchar, firstname varchar,
    password varchar, logondt timestamp, bulletindt timestamp, suspendedfl boolean, failedlogons int4,
    ip varchar, clientuserid varchar, clientpassword varchar, obvifenmfuserid varchar,
    obvifenmfpassword varchar, limitedaccessstartdate timestamp, limitedaccessenddate timestamp,
    removedfl boolean, passwordresetfl boolean) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
DECLARE
    changed boolean;
BEGIN
    SELECT u.password IS DISTINCT FROM password INTO changed FROM vaultuser u WHERE u.userid = userid;
    UPDATE vaultuser u SET logonuser = logonuser, lastname = lastname, firstname = firstname,
        password = password, logondt = logondt, bulletindt = bulletindt,
        suspendedfl = coalesce(suspendedfl, false), failedlogons = coalesce(failedlogons, 0), ip = ip,
        clientuserid = clientuserid, clientpassword = clientpassword, obvifenmfuserid = obvifenmfuserid,
        obvifenmfpassword = obvifenmfpassword, limitedaccessstartdate = limitedaccessstartdate,
        limitedaccessenddate = limitedaccessenddate, removedfl = coalesce(removedfl, false),
        passwordresetfl = coalesce(passwordresetfl, false),
        passwordeffectivestartdate = CASE WHEN changed THEN now() ELSE u.passwordeffectivestartdate END
    WHERE u.userid = userid;
    IF changed THEN
        INSERT INTO userpasswordhistory (userid, passwordvalue) VALUES (userid, password);
    END IF;
END
$$;

-- The user's passwords, newest first (User.IsPasswordUsedRecently checks the first few).
CREATE FUNCTION getuserpasswordhistorylistbyuser(userid int4) RETURNS TABLE (passwordvalue varchar, createdt timestamp)
LANGUAGE sql STABLE AS $$
    SELECT h.passwordvalue, h.createdt FROM userpasswordhistory h
    WHERE h.userid = getuserpasswordhistorylistbyuser.userid
    ORDER BY h.passwordhistoryid DESC
$$;

CREATE FUNCTION suspenduser(suspend boolean, userid int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE vaultuser SET suspendedfl = suspenduser.suspend WHERE vaultuser.userid = suspenduser.userid
$$;

CREATE FUNCTION setuserfailedlogins(logincount int4, userid int4) RETURNS void
LANGUAGE sql AS $$
    UPDATE vaultuser SET failedlogons = setuserfailedlogins.logincount WHERE vaultuser.userid = setuserfailedlogins.userid
$$;

CREATE FUNCTION setuserlogondt(userid int4, logondt timestamp) RETURNS void
LANGUAGE sql AS $$
    UPDATE vaultuser SET logondt = setuserlogondt.logondt WHERE vaultuser.userid = setuserlogondt.userid
$$;

CREATE FUNCTION savenewaccesshistory(accessdt timestamp, username varchar, password varchar,
    successfl boolean, comment varchar, sourcecd char, customerid int4 DEFAULT NULL,
    userid int4 DEFAULT NULL, OUT accesshistoryid int4)
LANGUAGE sql AS $$
    INSERT INTO accesshistory (accessdt, username, password, successfl, comment, sourcecd, customerid, userid)
    VALUES (savenewaccesshistory.accessdt, savenewaccesshistory.username, savenewaccesshistory.password,
        savenewaccesshistory.successfl, savenewaccesshistory.comment, savenewaccesshistory.sourcecd,
        savenewaccesshistory.customerid, savenewaccesshistory.userid)
    RETURNING accesshistory.accesshistoryid
$$;

CREATE FUNCTION savenewuserroleassociation(userid int4, roleid int4, OUT userroleid int4)
LANGUAGE sql AS $$
    INSERT INTO userrole (userid, roleid) VALUES (savenewuserroleassociation.userid, savenewuserroleassociation.roleid)
    RETURNING userrole.associationid
$$;

CREATE FUNCTION deleteuserroleassociation(userroleid int4) RETURNS void
LANGUAGE sql AS $$
    DELETE FROM userrole WHERE userrole.associationid = deleteuserroleassociation.userroleid
$$;

-- ---------------------------------------------------------------------------------------------
-- Roles (Role.SetValues reads roleid, name, code, descr, adjustmentlimit)

CREATE FUNCTION getrole(roleid int4) RETURNS SETOF role
LANGUAGE sql STABLE AS $$
    SELECT * FROM role r WHERE r.roleid = getrole.roleid
$$;

CREATE FUNCTION getrolebycode(code varchar) RETURNS SETOF role
LANGUAGE sql STABLE AS $$
    SELECT * FROM role r WHERE r.code = getrolebycode.code ORDER BY r.roleid
$$;

CREATE FUNCTION getrolelist() RETURNS SETOF role
LANGUAGE sql STABLE AS $$
    SELECT * FROM role r ORDER BY r.name, r.roleid
$$;

CREATE FUNCTION getrolelistbycode(code varchar) RETURNS SETOF role
LANGUAGE sql STABLE AS $$
    SELECT * FROM role r WHERE r.code = getrolelistbycode.code ORDER BY r.name, r.roleid
$$;

CREATE FUNCTION getrolelistbynotincode(code varchar) RETURNS SETOF role
LANGUAGE sql STABLE AS $$
    SELECT * FROM role r WHERE r.code <> getrolelistbynotincode.code ORDER BY r.name, r.roleid
$$;

-- A user's roles, with the user's link to each (UserRoleAssociation.SetValues).
CREATE FUNCTION getrolelistbyuser(userid int4)
RETURNS TABLE (roleid int4, name varchar, code varchar, descr varchar, adjustmentlimit int4, userid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT r.roleid, r.name, r.code, r.descr, r.adjustmentlimit, ur.userid, ur.associationid
    FROM role r JOIN userrole ur ON ur.roleid = r.roleid
    WHERE ur.userid = getrolelistbyuser.userid ORDER BY r.name, r.roleid
$$;

CREATE FUNCTION getrolelistbynotinuser(userid int4) RETURNS SETOF role
LANGUAGE sql STABLE AS $$
    SELECT * FROM role r
    WHERE NOT EXISTS (SELECT 1 FROM userrole ur WHERE ur.roleid = r.roleid AND ur.userid = getrolelistbynotinuser.userid)
    ORDER BY r.name, r.roleid
$$;

-- A process's roles, with the process's link to each (RoleProcessAssociation.SetValues).
CREATE FUNCTION getrolelistbyprocess(processid int4)
RETURNS TABLE (roleid int4, name varchar, code varchar, descr varchar, adjustmentlimit int4, processid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT r.roleid, r.name, r.code, r.descr, r.adjustmentlimit, rp.processid, rp.associationid
    FROM role r JOIN roleprocess rp ON rp.roleid = r.roleid
    WHERE rp.processid = getrolelistbyprocess.processid ORDER BY r.name, r.roleid
$$;

-- An account history type's roles, with the role's link and flags (RoleAccountHistoryTypeAssociation.SetValues).
CREATE FUNCTION getrolelistbyaccounthistorytype(accounthistorytypeid int4)
RETURNS TABLE (roleid int4, name varchar, code varchar, descr varchar, adjustmentlimit int4,
               accounthistorytypeid int4, associationid int4, followupshowfl boolean,
               followupeventselectfl boolean, dispositionselectfl boolean, accounthistoryshowfl boolean,
               adjustmentselectfl boolean)
LANGUAGE sql STABLE AS $$
    SELECT r.roleid, r.name, r.code, r.descr, r.adjustmentlimit, ra.accounthistorytypeid, ra.associationid,
           ra.followupshowfl, ra.followupeventselectfl, ra.dispositionselectfl, ra.accounthistoryshowfl,
           ra.adjustmentselectfl
    FROM role r JOIN roleaccounthistorytype ra ON ra.roleid = r.roleid
    WHERE ra.accounthistorytypeid = getrolelistbyaccounthistorytype.accounthistorytypeid
    ORDER BY r.name, r.roleid
$$;

-- A reward's roles, with the reward's link to each (RewardRoleAssociation.SetValues). The links are
-- the catalogue's awardroleassociation rows (db/catalog.sql, loaded later), so the body is checked
-- when it is called.
SET check_function_bodies = false;
CREATE FUNCTION getrolelistbyaward(awardid int4)
RETURNS TABLE (roleid int4, name varchar, code varchar, descr varchar, adjustmentlimit int4, awardid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT r.roleid, r.name, r.code, r.descr, r.adjustmentlimit, ar.awardid, ar.associationid
    FROM role r JOIN awardroleassociation ar ON ar.roleid = r.roleid
    WHERE ar.awardid = getrolelistbyaward.awardid ORDER BY r.name, r.roleid
$$;
RESET check_function_bodies;

CREATE FUNCTION savenewrole(name varchar, descr varchar, adjustmentlimit int4, code varchar, OUT roleid int4)
LANGUAGE sql AS $$
    INSERT INTO role (name, descr, adjustmentlimit, code)
    VALUES (savenewrole.name, savenewrole.descr, coalesce(savenewrole.adjustmentlimit, 0), savenewrole.code)
    RETURNING role.roleid
$$;

CREATE FUNCTION saveexistingrole(roleid int4, name varchar, descr varchar, adjustmentlimit int4, code varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE role SET name = saveexistingrole.name, descr = saveexistingrole.descr,
        adjustmentlimit = coalesce(saveexistingrole.adjustmentlimit, 0), code = saveexistingrole.code
    WHERE role.roleid = saveexistingrole.roleid
$$;

CREATE FUNCTION savenewaccounthistorytyperoleassociation(roleid int4, accounthistorytypeid int4,
    followupshowfl boolean, followupeventselectfl boolean, dispositionselectfl boolean,
    accounthistoryshowfl boolean, adjustmentselectfl boolean, OUT associationid int4)
LANGUAGE sql AS $$
    INSERT INTO roleaccounthistorytype (roleid, accounthistorytypeid, followupshowfl, followupeventselectfl,
        dispositionselectfl, accounthistoryshowfl, adjustmentselectfl)
    VALUES (savenewaccounthistorytyperoleassociation.roleid, savenewaccounthistorytyperoleassociation.accounthistorytypeid,
        savenewaccounthistorytyperoleassociation.followupshowfl, savenewaccounthistorytyperoleassociation.followupeventselectfl,
        savenewaccounthistorytyperoleassociation.dispositionselectfl, savenewaccounthistorytyperoleassociation.accounthistoryshowfl,
        savenewaccounthistorytyperoleassociation.adjustmentselectfl)
    RETURNING roleaccounthistorytype.associationid
$$;

CREATE FUNCTION saveexistingaccounthistorytyperoleassociation(associationid int4, roleid int4,
    accounthistorytypeid int4, followupshowfl boolean, followupeventselectfl boolean,
    dispositionselectfl boolean, accounthistoryshowfl boolean, adjustmentselectfl boolean) RETURNS void
LANGUAGE plpgsql AS $$
#variable_conflict use_variable
BEGIN
    UPDATE roleaccounthistorytype ra SET roleid = roleid, accounthistorytypeid = accounthistorytypeid,
        followupshowfl = followupshowfl, followupeventselectfl = followupeventselectfl,
        dispositionselectfl = dispositionselectfl, accounthistoryshowfl = accounthistoryshowfl,
        adjustmentselectfl = adjustmentselectfl
    WHERE ra.associationid = associationid;
END
$$;

-- ---------------------------------------------------------------------------------------------
-- Processes (Process.SetValues reads processid, name, descr, code)

CREATE FUNCTION getprocess(processid int4) RETURNS SETOF process
LANGUAGE sql STABLE AS $$
    SELECT * FROM process p WHERE p.processid = getprocess.processid
$$;

CREATE FUNCTION getprocessbycode(code varchar) RETURNS SETOF process
LANGUAGE sql STABLE AS $$
    SELECT * FROM process p WHERE p.code = getprocessbycode.code ORDER BY p.processid
$$;

CREATE FUNCTION getprocesslist() RETURNS SETOF process
LANGUAGE sql STABLE AS $$
    SELECT * FROM process p ORDER BY p.name, p.processid
$$;

-- A role's processes, with the role's link to each (RoleProcessAssociation.SetValues).
CREATE FUNCTION getprocessesbyrole(roleid int4)
RETURNS TABLE (processid int4, name varchar, descr varchar, code varchar, roleid int4, associationid int4)
LANGUAGE sql STABLE AS $$
    SELECT p.processid, p.name, p.descr, p.code, rp.roleid, rp.associationid
    FROM process p JOIN roleprocess rp ON rp.processid = p.processid
    WHERE rp.roleid = getprocessesbyrole.roleid ORDER BY p.name, p.processid
$$;

-- The processes a user has through any of the user's roles.
CREATE FUNCTION getprocessesbyuser(userid int4) RETURNS SETOF process
LANGUAGE sql STABLE AS $$
    SELECT * FROM process p
    WHERE EXISTS (SELECT 1 FROM roleprocess rp JOIN userrole ur ON ur.roleid = rp.roleid
                  WHERE rp.processid = p.processid AND ur.userid = getprocessesbyuser.userid)
    ORDER BY p.name, p.processid
$$;

-- Processes whose code is the given one and whose name and description contain the given text.
CREATE FUNCTION getprocessesbyextendedcriteria(code varchar DEFAULT NULL, name varchar DEFAULT NULL, descr varchar DEFAULT NULL)
RETURNS SETOF process
LANGUAGE sql STABLE AS $$
    SELECT * FROM process p
    WHERE (getprocessesbyextendedcriteria.code IS NULL OR p.code = getprocessesbyextendedcriteria.code)
      AND (getprocessesbyextendedcriteria.name IS NULL OR p.name LIKE '%' || getprocessesbyextendedcriteria.name || '%')
      AND (getprocessesbyextendedcriteria.descr IS NULL OR p.descr LIKE '%' || getprocessesbyextendedcriteria.descr || '%')
    ORDER BY p.name, p.processid
$$;

CREATE FUNCTION savenewprocess(name varchar, descr varchar, code varchar, OUT processid int4)
LANGUAGE sql AS $$
    INSERT INTO process (name, descr, code) VALUES (savenewprocess.name, savenewprocess.descr, savenewprocess.code)
    RETURNING process.processid
$$;

CREATE FUNCTION saveexistingprocess(processid int4, name varchar, descr varchar, code varchar) RETURNS void
LANGUAGE sql AS $$
    UPDATE process SET name = saveexistingprocess.name, descr = saveexistingprocess.descr, code = saveexistingprocess.code
    WHERE process.processid = saveexistingprocess.processid
$$;

CREATE FUNCTION savenewroleprocessassociation(roleid int4, processid int4, OUT associationid int4)
LANGUAGE sql AS $$
    INSERT INTO roleprocess (roleid, processid) VALUES (savenewroleprocessassociation.roleid, savenewroleprocessassociation.processid)
    RETURNING roleprocess.associationid
$$;

CREATE FUNCTION deleteroleprocessassociation(associationid int4) RETURNS void
LANGUAGE sql AS $$
    DELETE FROM roleprocess WHERE roleprocess.associationid = deleteroleprocessassociation.associationid
$$;
