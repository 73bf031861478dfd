-- Sample data for the SQL Server stand-in: practice 1 with two databases (PRODUCTION has a Primary
-- child), an INSTRUMENTATIONDATABASE that is never listed, and a few documents. The values are
-- encrypted with EncrypDecrypt's scheme under App.config's SecurityKey.
INSERT INTO dbo.CONFIG (ID, MODULENAME, APPTYPE, CUSTOMERID, ISACTIVE) VALUES (1, 'DATABASES', 'Windows', 1, 1);
INSERT INTO dbo.CONFIGKEY (ID, CONFIGID, CONFIGKEY, CONFIGVALUE, ISENCRYPTED, PARENTID, ISACTIVE) VALUES
    (1, 1, 'PRODUCTION', 'aXuMlHGyfMBxa1b860BrqRk1k97Pi6ExZW5LkInjl0uzyHq0rFgvEIy7ZoN6Ow3bgVcRpnQfwicUKXMC7KgFf1VOiqR7q6p2PVqyq4QZASQWcbE0DWB/qg==', 1, NULL, 1),
    (2, 1, 'Primary', '1', 0, 1, 1),
    (3, 1, 'TRAINING', 'aXuMlHGyfMBxa1b860BrqRk1k97Pi6ExZW5LkInjl0uzyHq0rFgvEO82QJYeDZAbl1Z05CSHAWapgSgkDfvbStmlHgFYCGt7TxB5GCgKEiAFVwunH3L0zg==', 1, NULL, 1),
    (4, 1, 'INSTRUMENTATIONDATABASE', 'aXuMlHGyfMBxa1b860BrqRk1k97Pi6ExZW5LkInjl0uzyHq0rFgvEP2VgNLfeAS5WwNCFlpkM9oL7SU4iyJvQ/kOqSdwyjWRp83xu2sYkMJ8cR/3DQ5TiA==', 1, NULL, 1);
INSERT INTO dbo.DOCUMENT (NAME, DOCTYPE, FACTIVE) VALUES
    ('Referral letter', 'OUTBOX', 1),
    ('Discharge summary', 'OUTBOX', 1),
    ('Lab result', 'INBOX', 1),
    ('Scanned consent', 'SCANNED', 1);
GO
