-- Tables of the practice and config databases that the program reads and writes.
CREATE TABLE dbo.CONFIG (
    ID bigint PRIMARY KEY,
    MODULENAME nvarchar(100) NOT NULL,
    APPTYPE nvarchar(50) NOT NULL,
    CUSTOMERID bigint NOT NULL,
    ISACTIVE bit NOT NULL
)
GO
CREATE TABLE dbo.CONFIGKEY (
    ID bigint PRIMARY KEY,
    CONFIGID bigint NOT NULL,
    CONFIGKEY nvarchar(100) NOT NULL,
    CONFIGVALUE nvarchar(max) NOT NULL,
    ISENCRYPTED smallint NOT NULL,
    PARENTID bigint NULL,
    ISACTIVE bit NOT NULL
)
GO
CREATE TABLE dbo.ICONS (
    ICONKEY int IDENTITY(1,1) PRIMARY KEY,
    NAME nvarchar(100) NOT NULL,
    IMAGE varbinary(max) NOT NULL,
    FACTIVE bit NOT NULL
)
GO
CREATE TABLE dbo.DYNAMICLAUNCH (
    ID int IDENTITY(1,1) PRIMARY KEY,
    LAUNCHPAGE nvarchar(50) NOT NULL,
    GROUPNUMBER int NOT NULL,
    SUBGROUPNUMBER int NOT NULL,
    GROUPSEQ int NOT NULL,
    SUBGROUPSEQ int NOT NULL,
    SECURITYKEY nvarchar(10) NOT NULL,
    CATEGORY int NOT NULL,
    DISPLAYTEXT nvarchar(100) NOT NULL,
    ICONSIZE int NOT NULL,
    ICONKEY nvarchar(100) NOT NULL,
    ACTION nvarchar(100) NOT NULL,
    NAVIGATETYPE nvarchar(50) NOT NULL,
    HINT nvarchar(200) NOT NULL,
    TRANSEQ int NOT NULL,
    TRANCODE nvarchar(10) NOT NULL,
    CREATEDTIME datetime NOT NULL,
    USERNAME nvarchar(50) NOT NULL,
    FACTIVE bit NOT NULL,
    ISFAVORITE bit NOT NULL
)
GO
CREATE TABLE dbo.DOCUMENT (
    ID int IDENTITY(1,1) PRIMARY KEY,
    NAME nvarchar(100) NOT NULL,
    DOCTYPE nvarchar(50) NOT NULL,
    FACTIVE bit NOT NULL
)
GO
