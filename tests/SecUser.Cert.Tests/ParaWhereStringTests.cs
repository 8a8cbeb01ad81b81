/*
 * Tests ParaWhereString.GetWhereString, which writes SqlParameter values into a condition as SQL
 * literals; Where builds a new instance for each call.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SecUser.Cert.BLL;
using Xunit;

public class ParaWhereStringTests
{
    static string Where(string condition, params SqlParameter[] parameters)
    {
        return new ParaWhereString().GetWhereString(condition, new List<SqlParameter>(parameters));
    }

    [Fact]
    public void ParametersBecomeQuotedLiteralsOutsideStrings()
    {
        // "Name" matches @name regardless of case and without its @. The single quote in O'Brien
        // is doubled, and the @ inside the quoted 'a@b' is left alone.
        Assert.Equal("UserName = 'O''Brien' and Note = 'a@b' and CertId = 5",
            Where("UserName = @name and Note = 'a@b' and CertId = @CertId",
                new SqlParameter("Name", "O'Brien"), new SqlParameter("CertId", (object)5)));
        // A decimal is written bare, true becomes 1, and a Guid is quoted.
        Assert.Equal("Amount = 1.5 and Flag = 1 and Id = '00000000-0000-0000-0000-000000000000'",
            Where("Amount = @Amount and Flag = @Flag and Id = @Id",
                new SqlParameter("@Amount", 1.5m), new SqlParameter("@Flag", true), new SqlParameter("@Id", Guid.Empty)));
    }

    [Fact]
    public void NullValuesBecomeNullAndUnknownParametersThrow()
    {
        // DBNull becomes NULL; a placeholder with no matching parameter throws
        // ParaWhereStringException.
        Assert.Equal("Identifier is NULL", Where("Identifier is @Id", new SqlParameter("Id", DBNull.Value)));
        Assert.Throws<ParaWhereStringException>(() => Where("UserName = @Name", new SqlParameter("Other", "x")));
    }
}
