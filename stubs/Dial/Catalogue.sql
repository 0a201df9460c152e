-- Schema of Catalogue.dxb for the stand-in DBA (stubs/Dial): a SQLite database.
-- The first three tables are the ones that DatabaseAccess's own SQL reads; the others hold the
-- rows from which DBA builds the Structure objects. Booleans are 0 or 1.

CREATE TABLE SearchTable (ArticleNodeId INTEGER NOT NULL, LanguageId INTEGER NOT NULL);
-- One row per accessory of a combination.
CREATE TABLE AccessoryCombinations (ID INTEGER NOT NULL, AccessoryNodeId INTEGER NOT NULL);
CREATE TABLE ArticleAccessoryModifications (ArticleNodeId INTEGER NOT NULL, AccessoryCombinationId INTEGER NOT NULL, ModificationId INTEGER);

CREATE TABLE Files (ID INTEGER PRIMARY KEY, ParentNodeId INTEGER, FileName TEXT, InternalName TEXT, NodeSubType INTEGER, LanguageId INTEGER, Content BLOB);
CREATE TABLE Groups (ID INTEGER PRIMARY KEY, Picture1FileId INTEGER);
CREATE TABLE LanguageTexts (ID INTEGER NOT NULL, LanguageId INTEGER NOT NULL, Text TEXT);
CREATE TABLE Articles (ID INTEGER PRIMARY KEY);
CREATE TABLE LightEmittingSurfaces (ID INTEGER PRIMARY KEY, ArticleNodeId INTEGER NOT NULL, LampCanOverridePhotometry INTEGER NOT NULL, LdcFileId INTEGER);
CREATE TABLE LampData (SurfaceId INTEGER NOT NULL, LampId INTEGER NOT NULL, EquipmentId INTEGER NOT NULL, Selected INTEGER NOT NULL);
CREATE TABLE Lamps (ID INTEGER PRIMARY KEY, PhotometryFileId INTEGER);
CREATE TABLE Equipment (ID INTEGER PRIMARY KEY, SortNo INTEGER NOT NULL, LampCanOverridePhotometry INTEGER NOT NULL, PhotometryFileId INTEGER);
CREATE TABLE Modifications (ID INTEGER PRIMARY KEY, PhotometryIncomplete INTEGER NOT NULL);
CREATE TABLE ModificationCombis (ID INTEGER PRIMARY KEY);
CREATE TABLE Accessories (ID INTEGER PRIMARY KEY);
