-- Head office POS database (PostgreSQL): the patch levels that WebVersionUpdateDataAccess reads.
CREATE SCHEMA IF NOT EXISTS gateway;
CREATE TABLE IF NOT EXISTS gateway.packdef (
    CP integer NOT NULL,
    WebCP integer NOT NULL
);
INSERT INTO gateway.packdef (CP, WebCP) SELECT 120, 45 WHERE NOT EXISTS (SELECT 1 FROM gateway.packdef);
