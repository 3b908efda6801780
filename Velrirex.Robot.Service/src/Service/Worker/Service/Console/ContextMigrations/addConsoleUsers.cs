/*
 * An Entity Framework Core migration on the console communication context that adds two tables:
 * one for the console logins kept now, with their tokens, and one for past logins. Up creates both
 * tables, each keyed by a required string Id. Down drops them in the reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velrirex.Robot.Service.Worker.Service.Console.ContextMigrations
{
    /// <summary>
    /// Creates the two console user tables between init (the retry queue) and addThirdLogin, which
    /// adds IsThirdLogin to ConsoleUsers.
    /// </summary>
    [DbContext(typeof(ConsoleCommunicationContext))]
    [Migration("20211201000000_addConsoleUsers")]
    public class addConsoleUsers : Migration
    {
        /// <summary>
        /// Only Id, AcquireTime and TokenExpireIn are non-nullable in ConsoleUsers, so every row
        /// must supply a token acquire time and a token lifetime, even when it has no token. Every
        /// other column may be null.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ConsoleUsers",
                columns: table => new
                {
                    Id = table.Column<string>(nullable: false),
                    UserId = table.Column<string>(nullable: true),
                    ApiUrl = table.Column<string>(nullable: true),
                    AuthenticationUrl = table.Column<string>(nullable: true),
                    Account = table.Column<string>(nullable: true),
                    UserName = table.Column<string>(nullable: true),
                    Password = table.Column<string>(nullable: true),
                    Email = table.Column<string>(nullable: true),
                    PhoneNumber = table.Column<string>(nullable: true),
                    AvatarUrl = table.Column<string>(nullable: true),
                    Token = table.Column<string>(nullable: true),
                    RefreshToken = table.Column<string>(nullable: true),
                    AcquireTime = table.Column<DateTime>(nullable: false),
                    TokenExpireIn = table.Column<int>(nullable: false),
                    Properties = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Id is the primary key, so the database rejects a second user row with an Id
                    // that is already stored.
                    table.PrimaryKey("PK_ConsoleUsers", x => x.Id);
                });

            // The history table keeps the account, its URLs, password and properties, plus a
            // required LoginTime. It has none of the token, profile or contact columns of
            // ConsoleUsers.
            migrationBuilder.CreateTable(
                name: "HistoryConsoleUsers",
                columns: table => new
                {
                    Id = table.Column<string>(nullable: false),
                    UserId = table.Column<string>(nullable: true),
                    ApiUrl = table.Column<string>(nullable: true),
                    AuthenticationUrl = table.Column<string>(nullable: true),
                    Account = table.Column<string>(nullable: true),
                    Password = table.Column<string>(nullable: true),
                    Properties = table.Column<string>(nullable: true),
                    LoginTime = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HistoryConsoleUsers", x => x.Id);
                });
        }

        /// <summary>
        /// Neither table references the other here, so the drop order only mirrors Up and does not
        /// enforce a dependency.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "HistoryConsoleUsers");

            migrationBuilder.DropTable(
                name: "ConsoleUsers");
        }
    }
}
