-- Schema of a configuration file read by ConfigurationAccess.
-- valueTypes ids are the indexes of ParameterTableHelper.ValidTypes.
CREATE TABLE valueTypes (id INTEGER PRIMARY KEY, type TEXT NOT NULL);
INSERT INTO valueTypes (id, type) VALUES
    (0, 'Int32'), (1, 'UInt32'), (2, 'Int64'), (3, 'UInt64'), (4, 'Double'),
    (5, 'Float'), (6, 'Bool'), (7, 'String'), (8, 'Byte'), (9, 'SByte');

-- editable holds 'true' or 'false'.
CREATE TABLE parameters (
    name TEXT PRIMARY KEY,
    value TEXT,
    defaultValue TEXT,
    valueType INTEGER NOT NULL REFERENCES valueTypes (id),
    editable BOOLEAN NOT NULL DEFAULT 'true',
    description TEXT
);

CREATE TABLE information (name TEXT PRIMARY KEY, value TEXT);

CREATE TABLE history (name TEXT, value TEXT);

CREATE VIEW parametersView AS
    SELECT p.name AS "Name", p.value AS "Value", p.defaultValue AS "Default Value",
           v.type AS "Data Type", p.valueType AS "Data Type Index", p.editable AS "Editable",
           p.description AS "Description"
    FROM parameters p JOIN valueTypes v ON p.valueType = v.id;

CREATE VIEW informationView AS SELECT name AS "Name", value AS "Value" FROM information;

CREATE VIEW historyView AS SELECT name AS "Name", value AS "Value" FROM history;
