-- Tables of the archive server that no code creates, in the database of the default archive:
-- users (FindUserByName/FindUserById), annotation rights per user group and stamps per user group.
-- allwrite/denywrite hold Permissions bits, the effective rights are allwrite without denywrite.
CREATE TABLE users (id NUMBER(10) NOT NULL PRIMARY KEY, username VARCHAR2(100) NOT NULL UNIQUE, tenant_id NUMBER(10) DEFAULT 0 NOT NULL);
CREATE TABLE annotation_gruppe (group_id NUMBER(10) NOT NULL, id NUMBER(10) NOT NULL);
CREATE TABLE annotation_permissions (group_id NUMBER(10) NOT NULL, archive NUMBER(5) NOT NULL, archivalunit NUMBER(5) NOT NULL, annotationtype NUMBER(5) NOT NULL, allwrite NUMBER(10) NOT NULL, denywrite NUMBER(10) NOT NULL);
CREATE TABLE stempel (stampid NUMBER(10) NOT NULL PRIMARY KEY, displayname VARCHAR2(100) NOT NULL);
CREATE TABLE stempel_gruppe (group_id NUMBER(10) NOT NULL, id NUMBER(10) NOT NULL);
CREATE TABLE stempel_permissions (group_id NUMBER(10) NOT NULL, archive NUMBER(5) NOT NULL, archivalunit NUMBER(5) NOT NULL, stampid NUMBER(10) NOT NULL, allwrite NUMBER(10) NOT NULL, denywrite NUMBER(10) NOT NULL);
