-- Base tables of the SQL Server database: the tables the code expects to exist and creates nowhere.
-- Run once on an empty database. Then updateDatabaseDefinitionSQL of TVToolsLocalDatabase and of
-- TVToolsEveryWhereDatabase creates the other tables and adds the later columns after these.
-- Columns stand in the order the positional readers (SELECT *) read them.

CREATE TABLE [databaseVersion] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [version] INT);

CREATE TABLE [Companies] ([companyID] INTEGER IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(255), [password] NVARCHAR(255),
  [level] INT, [passwordforRegister] NVARCHAR(255), [master_companyID] INT, [key] NVARCHAR(255));

CREATE TABLE [users] ([Compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(255), [Password] NVARCHAR(255), [Groupe] INT,
  [email] NVARCHAR(255), [info] NVARCHAR(4000), [company_ID] INT, [startingLevel] INT, [rightString] NVARCHAR(4000),
  [startingLevelDesigns] INT, [startingLevelVideos] INT, [startingLevelGroups] INT, [startingLevelTemplates] INT);

CREATE TABLE [usersgroups] ([Compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [Name] NVARCHAR(255), [description] NVARCHAR(255), [log] INT);

CREATE TABLE [mainOptions] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [company_ID] INT, [tvtoolsLocalDir] NVARCHAR(255),
  [bufSX1] NVARCHAR(4000), [bufSX2] NVARCHAR(4000), [bufSX3] NVARCHAR(4000), [bufSX4] NVARCHAR(4000), [bufSX5] NVARCHAR(4000),
  [bufSX6] NVARCHAR(4000), [bufSX7] NVARCHAR(4000), [bufSX8] NVARCHAR(4000), [bufSX9] NVARCHAR(4000), [bufSX10] NVARCHAR(4000),
  [bufSX11] NVARCHAR(4000), [bufSX12] NVARCHAR(4000), [bufSX13] NVARCHAR(4000), [bufSX14] NVARCHAR(4000), [bufSX15] NVARCHAR(4000),
  [bufSX16] NVARCHAR(4000), [bufSX17] NVARCHAR(4000), [bufSX18] NVARCHAR(4000), [bufSX19] NVARCHAR(4000), [bufSX20] NVARCHAR(4000),
  [bufSX21] NVARCHAR(4000), [bufSX22] NVARCHAR(4000), [bufSX23] NVARCHAR(4000), [bufSX24] NVARCHAR(4000), [bufSX25] NVARCHAR(4000),
  [bufSX26] NVARCHAR(4000), [bufSX27] NVARCHAR(4000), [bufSX28] NVARCHAR(4000), [bufSX29] NVARCHAR(4000), [bufSX30] NVARCHAR(4000),
  [bufVX1] INT, [bufVX2] INT, [bufVX3] INT, [bufVX4] INT, [bufVX5] INT, [bufVX6] INT, [bufVX7] INT, [bufVX8] INT, [bufVX9] INT, [bufVX10] INT,
  [bufVX11] INT, [bufVX12] INT, [bufVX13] INT, [bufVX14] INT, [bufVX15] INT, [bufVX16] INT, [bufVX17] INT, [bufVX18] INT, [bufVX19] INT, [bufVX20] INT,
  [bufVX21] INT, [bufVX22] INT, [bufVX23] INT, [bufVX24] INT, [bufVX25] INT, [bufVX26] INT, [bufVX27] INT, [bufVX28] INT, [bufVX29] INT, [bufVX30] INT,
  [bufMemo1] NTEXT, [bufMemo2] NTEXT);

CREATE TABLE [usersOptions] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [userNum] INT,
  [bufSX1] NVARCHAR(4000), [bufSX2] NVARCHAR(4000), [bufSX3] NVARCHAR(4000), [bufSX4] NVARCHAR(4000), [bufSX5] NVARCHAR(4000),
  [bufSX6] NVARCHAR(4000), [bufSX7] NVARCHAR(4000), [bufSX8] NVARCHAR(4000), [bufSX9] NVARCHAR(4000), [bufSX10] NVARCHAR(4000),
  [bufSX11] NVARCHAR(4000), [bufSX12] NVARCHAR(4000), [bufSX13] NVARCHAR(4000), [bufSX14] NVARCHAR(4000), [bufSX15] NVARCHAR(4000),
  [bufSX16] NVARCHAR(4000), [bufSX17] NVARCHAR(4000), [bufSX18] NVARCHAR(4000), [bufSX19] NVARCHAR(4000), [bufSX20] NVARCHAR(4000),
  [bufSX21] NVARCHAR(4000), [bufSX22] NVARCHAR(4000), [bufSX23] NVARCHAR(4000), [bufSX24] NVARCHAR(4000), [bufSX25] NVARCHAR(4000),
  [bufSX26] NVARCHAR(4000), [bufSX27] NVARCHAR(4000), [bufSX28] NVARCHAR(4000), [bufSX29] NVARCHAR(4000), [bufSX30] NVARCHAR(4000),
  [bufVX1] INT, [bufVX2] INT, [bufVX3] INT, [bufVX4] INT, [bufVX5] INT, [bufVX6] INT, [bufVX7] INT, [bufVX8] INT, [bufVX9] INT, [bufVX10] INT,
  [bufVX11] INT, [bufVX12] INT, [bufVX13] INT, [bufVX14] INT, [bufVX15] INT, [bufVX16] INT, [bufVX17] INT, [bufVX18] INT, [bufVX19] INT, [bufVX20] INT,
  [bufVX21] INT, [bufVX22] INT, [bufVX23] INT, [bufVX24] INT, [bufVX25] INT, [bufVX26] INT, [bufVX27] INT, [bufVX28] INT, [bufVX29] INT, [bufVX30] INT,
  [bufMemo1] NTEXT, [bufMemo2] NTEXT);

CREATE TABLE [Journal] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [IDMachine] INT, [user] NVARCHAR(255), [connexionDate] DATETIME, [exitDate] DATETIME);

CREATE TABLE [JournalModif] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [IDMachine] INT, [type] INT, [numID] INT,
  [lockDate] DATETIME, [unlockDate] DATETIME, [done] INT, [user] NVARCHAR(255));

CREATE TABLE [jobs] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [typeJob] INT, [doneJob] INT, [errorJob] NVARCHAR(4000), [numID] INT,
  [creationDate] DATETIME, [effectiveDate] DATETIME, [s1] NVARCHAR(4000), [s2] NVARCHAR(4000), [s3] NVARCHAR(4000), [s4] NVARCHAR(4000),
  [s5] NVARCHAR(4000), [s6] NVARCHAR(4000), [s7] NVARCHAR(4000), [s8] NVARCHAR(4000),
  [v1] INT, [v2] INT, [v3] INT, [v4] INT, [v5] INT, [v6] INT, [v7] INT, [v8] INT);

CREATE TABLE [MediaItems] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [type] INT, [level] INT, [name] NVARCHAR(255), [dirType] INT,
  [title] NVARCHAR(255), [description] NVARCHAR(255), [subtype] NVARCHAR(255), [sizex] INT, [sizey] INT, [lastModified] DATETIME,
  [company_ID] INT, [flag] BIT, [Duration] INT, [paramSEI] NVARCHAR(4000), [condSEI] NVARCHAR(4000), [descriptionRTF] NTEXT,
  [typeIDRens] INT, [realName] NVARCHAR(255), [created] DATETIME);

CREATE TABLE [ScheduleLevels] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [level] INT, [name] NVARCHAR(255), [description] NVARCHAR(255),
  [company_ID] INT, [paramSL] NVARCHAR(4000));

CREATE TABLE [Schedules] ([CompteurS] INTEGER IDENTITY(1,1) PRIMARY KEY, [SName] NVARCHAR(255), [SDay] DATETIME, [SDefaultSchedule] INT,
  [SType] INT, [SDValid] DATETIME, [SLevel] INT);

CREATE TABLE [ScheduleElements] ([CompteurSE] INTEGER IDENTITY(1,1) PRIMARY KEY, [SEName] NVARCHAR(255), [StartTime] DATETIME,
  [EndTime] DATETIME, [ScheduleID] INT, [paramSE] NVARCHAR(4000));

CREATE TABLE [ScheduleElementItems] ([CompteurSEI] INTEGER IDENTITY(1,1) PRIMARY KEY, [SEID] INT, [MediaItemID] INT, [typeSEI] INT,
  [order1] INT, [condSEI] NVARCHAR(4000), [duration] INT, [paramSEI] NVARCHAR(4000));

CREATE TABLE [ScheduleGroups] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [level] INT, [name] NVARCHAR(255), [company_ID] INT,
  [dirType] INT, [Duration] INT, [title] NVARCHAR(255), [description] NVARCHAR(255), [paramSEI] NVARCHAR(4000), [condSEI] NVARCHAR(4000));

CREATE TABLE [RensCategory] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [catNum] INT, [catName] NVARCHAR(255), [catOrder] INT,
  [catColor] INT, [bufVX0] INT, [bufVX1] INT, [bufVX2] INT, [bufVX3] INT, [bufVX4] INT, [bufVX5] INT, [bufVX6] INT, [bufVX7] INT,
  [bufVX8] INT, [bufVX9] INT);

CREATE TABLE [RensFields] ([CompteurNomsChamps] INTEGER IDENTITY(1,1) PRIMARY KEY, [typeChamp] INT, [ordreChamp] INT,
  [descriptionChamp] NVARCHAR(255), [nomChamp] NVARCHAR(255), [recherche] INT, [dupliquer] INT, [typeCategorieID] INT, [format] INT,
  [paramSEI] NVARCHAR(4000));

CREATE TABLE [RensListeDef] ([CompteurLRD] INTEGER IDENTITY(1,1) PRIMARY KEY, [numeroListe] INT, [type] INT, [classement] INT,
  [designation] NVARCHAR(255), [defaultValue] INT);

CREATE TABLE [RensListeTable] ([CompteurLR] INTEGER IDENTITY(1,1) PRIMARY KEY, [numeroListe] INT, [ordre] INT, [Nom] NVARCHAR(255));

CREATE TABLE [RensString] ([CompteurRens] INTEGER IDENTITY(1,1) PRIMARY KEY, [numId] INT, [numeroChamp] INT, [datas] NVARCHAR(4000));

CREATE TABLE [RensMemo] ([compteur] INTEGER IDENTITY(1,1) PRIMARY KEY, [numId] INT, [numeroChamp] INT, [val] NTEXT);

CREATE TABLE [RensNum] ([CompteurRensNum] INTEGER IDENTITY(1,1) PRIMARY KEY, [numId] INT, [numeroChamp] INT, [val] INT);

CREATE TABLE [RensDate] ([CompteurRensDate] INTEGER IDENTITY(1,1) PRIMARY KEY, [numId] INT, [numeroChamp] INT, [val] DATETIME);
