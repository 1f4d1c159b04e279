-- Tables the OBVITIX models use (auth: 004/007, acl: 002, serialized objects: 005 DbDscnSerializeWriter).
-- Plain SQL that SQL Server and MariaDB (sql_mode MSSQL) both take; statements end with ';'.

CREATE TABLE auth_users (
    login_id varchar(64) NOT NULL,
    name varchar(100) NOT NULL,
    password varchar(100) NOT NULL,
    description varchar(500) NULL,
    PRIMARY KEY (login_id)
);

CREATE TABLE auth_auto_login (
    login_id varchar(64) NOT NULL,
    random_key varchar(100) NOT NULL,
    identity_data_type varchar(100) NOT NULL,
    identity_data varchar(4000) NOT NULL,
    expire_date datetime NOT NULL,
    PRIMARY KEY (login_id, random_key)
);

CREATE TABLE acl_roles (
    id int NOT NULL,
    name varchar(100) NOT NULL,
    left_side int NULL,
    right_side int NULL,
    description varchar(500) NULL,
    deleted int NOT NULL DEFAULT 0,
    created_at datetime NULL,
    modified_at datetime NULL,
    PRIMARY KEY (id)
);

CREATE TABLE acl_resources (
    id int NOT NULL,
    name varchar(255) NULL,
    left_side int NULL,
    right_side int NULL,
    description varchar(255) NULL,
    deleted int NOT NULL DEFAULT 0,
    created_at datetime NULL,
    modified_at datetime NULL,
    PRIMARY KEY (id)
);

CREATE TABLE acl_rules (
    id int NOT NULL,
    resource_id int NOT NULL,
    role_id int NOT NULL,
    allow_create int NOT NULL DEFAULT 0,
    allow_read int NOT NULL DEFAULT 0,
    allow_update int NOT NULL DEFAULT 0,
    allow_delete int NOT NULL DEFAULT 0,
    description varchar(255) NULL,
    deleted int NOT NULL DEFAULT 0,
    created_at datetime NULL,
    modified_at datetime NULL,
    PRIMARY KEY (id)
);

CREATE TABLE auth_users_roles (
    login_id varchar(64) NOT NULL,
    acl_roles_id int NOT NULL,
    PRIMARY KEY (login_id, acl_roles_id)
);

CREATE TABLE ObjectSerialize (
    id varchar(255) NOT NULL,
    seq int NOT NULL,
    objectValue varchar(4000) NULL,
    PRIMARY KEY (id, seq)
);
