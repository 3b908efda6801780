/*
 * Schema migration that creates the LocalPackages table and the LocalPackageFiles table, linked
 * one to one through LocalPackageId. Up creates the parent table before the child that references
 * it, and Down drops them in the opposite order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velrirex.Robot.Service.Worker.Service.LocalPackages.ContextMigrations
{
    /// <summary>
    /// Creates both tables; isadminv2 and addType add their columns afterwards.
    /// </summary>
    [DbContext(typeof(LocalPackageContext))]
    [Migration("20211015000000_init")]
    public class init : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each package version is one row keyed by a string Id; File can hold the package
            // bytes inline, and IsRunAsAdmin defaults to false.
            migrationBuilder.CreateTable(
                name: "LocalPackages",
                columns: table => new
                {
                    Id = table.Column<string>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Version = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    File = table.Column<byte[]>(nullable: true),
                    UploadTime = table.Column<DateTime>(nullable: false),
                    Parameters = table.Column<string>(nullable: true),
                    PublishUser = table.Column<string>(nullable: true),
                    ReleaseLog = table.Column<string>(nullable: true),
                    IsRunAsAdmin = table.Column<bool>(nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LocalPackages", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LocalPackageFiles",
                columns: table => new
                {
                    Id = table.Column<string>(nullable: false),
                    LocalPackageId = table.Column<string>(nullable: true),
                    FileSize = table.Column<long>(nullable: false),
                    FileData = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LocalPackageFiles", x => x.Id);
                    // Deleting a package deletes its file row through the cascade.
                    table.ForeignKey(
                        name: "FK_LocalPackageFiles_LocalPackages_LocalPackageId",
                        column: x => x.LocalPackageId,
                        principalTable: "LocalPackages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The unique index allows at most one file row per package.
            migrationBuilder.CreateIndex(
                name: "IX_LocalPackageFiles_LocalPackageId",
                table: "LocalPackageFiles",
                column: "LocalPackageId",
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The child table goes first, since its foreign key references LocalPackages.
            migrationBuilder.DropTable(
                name: "LocalPackageFiles");

            migrationBuilder.DropTable(
                name: "LocalPackages");
        }
    }
}
