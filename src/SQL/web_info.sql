-- Web database (SQL Server): the version of the web database.
CREATE TABLE Web_Info (
    WebCP int NOT NULL,
    WebVersion nvarchar(50) NOT NULL
);
INSERT INTO Web_Info (WebCP, WebVersion) VALUES (45, '4.5.0');
