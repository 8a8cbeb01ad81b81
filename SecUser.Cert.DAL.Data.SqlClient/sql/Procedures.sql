-- The procedures that the SqlClient providers call by name (SQL Server T-SQL). With
-- UseStoredProcedure false, StoredProcedureProvider runs the body of each (after AS) as text.

CREATE PROCEDURE dbo.R_User_GetByUserId
	@UserId int
AS
	SELECT [UserId], [UserName], [UserType], [CertCount] FROM [dbo].[R_User]
	WHERE [UserId] = @UserId;
GO

CREATE PROCEDURE dbo.R_User_GetByUserNameUserType
	@UserName nvarchar(50),
	@UserType int
AS
	SELECT [UserId], [UserName], [UserType], [CertCount] FROM [dbo].[R_User]
	WHERE [UserName] = @UserName AND [UserType] = @UserType;
GO

CREATE PROCEDURE dbo.R_User_Insert
	@UserId int OUTPUT,
	@UserName nvarchar(50),
	@UserType int,
	@CertCount int
AS
	INSERT INTO [dbo].[R_User] ([UserName], [UserType], [CertCount])
	VALUES (@UserName, @UserType, @CertCount);
	SET @UserId = SCOPE_IDENTITY();
GO

CREATE PROCEDURE dbo.R_User_Update
	@UserId int,
	@UserName nvarchar(50),
	@UserType int,
	@CertCount int
AS
	UPDATE [dbo].[R_User] SET [UserName] = @UserName, [UserType] = @UserType, [CertCount] = @CertCount
	WHERE [UserId] = @UserId;
GO

CREATE PROCEDURE dbo.R_UserCert_GetByCertId
	@CertId int
AS
	SELECT [UserId], [CertId], [CertState], [CertData], [PrivateKey], [Identifier] FROM [dbo].[R_UserCert]
	WHERE [CertId] = @CertId;
GO

CREATE PROCEDURE dbo.R_UserCert_GetByUserId
	@UserId int
AS
	SELECT [UserId], [CertId], [CertState], [CertData], [PrivateKey], [Identifier] FROM [dbo].[R_UserCert]
	WHERE [UserId] = @UserId;
GO

CREATE PROCEDURE dbo.R_UserCert_Insert
	@UserId int,
	@CertId int OUTPUT,
	@CertState int,
	@CertData varchar(max),
	@PrivateKey varchar(max),
	@Identifier nvarchar(256)
AS
	INSERT INTO [dbo].[R_UserCert] ([UserId], [CertState], [CertData], [PrivateKey], [Identifier])
	VALUES (@UserId, @CertState, @CertData, @PrivateKey, @Identifier);
	SET @CertId = SCOPE_IDENTITY();
GO

CREATE PROCEDURE dbo.R_UserCert_Update
	@UserId int,
	@CertId int,
	@CertState int,
	@CertData varchar(max),
	@PrivateKey varchar(max),
	@Identifier nvarchar(256)
AS
	UPDATE [dbo].[R_UserCert] SET [UserId] = @UserId, [CertState] = @CertState, [CertData] = @CertData,
		[PrivateKey] = @PrivateKey, [Identifier] = @Identifier
	WHERE [CertId] = @CertId;
GO

CREATE PROCEDURE dbo.R_UserCfg_GetByUserIdFieldName
	@UserId int,
	@FieldName nvarchar(50)
AS
	SELECT [UserId], [FieldName], [IntValue], [StrValue] FROM [dbo].[R_UserCfg]
	WHERE [UserId] = @UserId AND [FieldName] = @FieldName;
GO

CREATE PROCEDURE dbo.R_UserCfg_Insert
	@UserId int,
	@FieldName nvarchar(50),
	@IntValue int,
	@StrValue nvarchar(256)
AS
	INSERT INTO [dbo].[R_UserCfg] ([UserId], [FieldName], [IntValue], [StrValue])
	VALUES (@UserId, @FieldName, @IntValue, @StrValue);
GO

CREATE PROCEDURE dbo.R_UserCfg_Update
	@UserId int,
	@OriginalUserId int,
	@FieldName nvarchar(50),
	@OriginalFieldName nvarchar(50),
	@IntValue int,
	@StrValue nvarchar(256)
AS
	UPDATE [dbo].[R_UserCfg] SET [UserId] = @UserId, [FieldName] = @FieldName, [IntValue] = @IntValue, [StrValue] = @StrValue
	WHERE [UserId] = @OriginalUserId AND [FieldName] = @OriginalFieldName;
GO

CREATE PROCEDURE dbo.R_GlobalCfg_GetByFieldName
	@FieldName nvarchar(50)
AS
	SELECT [FieldName], [IntValue], [StrValue] FROM [dbo].[R_GlobalCfg]
	WHERE [FieldName] = @FieldName;
GO

CREATE PROCEDURE dbo.R_GlobalCfg_Insert
	@FieldName nvarchar(50),
	@IntValue int,
	@StrValue nvarchar(256)
AS
	INSERT INTO [dbo].[R_GlobalCfg] ([FieldName], [IntValue], [StrValue])
	VALUES (@FieldName, @IntValue, @StrValue);
GO

CREATE PROCEDURE dbo.R_GlobalCfg_Update
	@FieldName nvarchar(50),
	@IntValue int,
	@StrValue nvarchar(256)
AS
	UPDATE [dbo].[R_GlobalCfg] SET [IntValue] = @IntValue, [StrValue] = @StrValue
	WHERE [FieldName] = @FieldName;
GO
