-- Schema of the certificate server's database (SQL Server T-SQL): the users who hold
-- certificates, their certificates and settings, the global settings, the users who may
-- log on (R_UserBaseInfo) and the view V_UserCert of each user's certificates.

CREATE TABLE [dbo].[R_User] (
	[UserId] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_R_User] PRIMARY KEY,
	[UserName] nvarchar(50) NOT NULL,
	[UserType] int NOT NULL,
	[CertCount] int NOT NULL,
	CONSTRAINT [UK_R_User_UserName_UserType] UNIQUE ([UserName], [UserType])
)
GO

CREATE TABLE [dbo].[R_UserCert] (
	[UserId] int NOT NULL,
	[CertId] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_R_UserCert] PRIMARY KEY,
	[CertState] int NOT NULL,
	[CertData] varchar(max) NULL,
	[PrivateKey] varchar(max) NULL,
	[Identifier] nvarchar(256) NULL,
	CONSTRAINT [FK_R_UserCert_R_User] FOREIGN KEY ([UserId]) REFERENCES [dbo].[R_User] ([UserId])
)
GO

CREATE TABLE [dbo].[R_UserCfg] (
	[UserId] int NOT NULL,
	[FieldName] nvarchar(50) NOT NULL,
	[IntValue] int NULL,
	[StrValue] nvarchar(256) NULL,
	CONSTRAINT [PK_R_UserCfg] PRIMARY KEY ([UserId], [FieldName]),
	CONSTRAINT [FK_R_UserCfg_R_User] FOREIGN KEY ([UserId]) REFERENCES [dbo].[R_User] ([UserId])
)
GO

CREATE TABLE [dbo].[R_GlobalCfg] (
	[FieldName] nvarchar(50) NOT NULL,
	[IntValue] int NULL,
	[StrValue] nvarchar(256) NULL,
	CONSTRAINT [PK_R_GlobalCfg] PRIMARY KEY ([FieldName])
)
GO

CREATE TABLE [dbo].[R_UserBaseInfo] (
	[UserId] int IDENTITY(1,1) NOT NULL CONSTRAINT [PK_R_UserBaseInfo] PRIMARY KEY,
	[UserName] nvarchar(50) NOT NULL,
	[Password] nvarchar(50) NOT NULL,
	CONSTRAINT [UK_R_UserBaseInfo_UserName] UNIQUE ([UserName])
)
GO

CREATE VIEW [dbo].[V_UserCert]
AS
SELECT u.[UserId], u.[UserName], u.[UserType], u.[CertCount],
	c.[CertId], c.[CertState], c.[CertData], c.[PrivateKey], c.[Identifier]
FROM [dbo].[R_User] u INNER JOIN [dbo].[R_UserCert] c ON u.[UserId] = c.[UserId]
GO
