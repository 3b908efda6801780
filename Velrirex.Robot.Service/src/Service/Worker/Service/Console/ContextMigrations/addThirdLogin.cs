/*
 * Entity Framework Core migration that adds a required IsThirdLogin boolean column to ConsoleUsers
 * and removes it again on rollback. BuildTargetModel records the full model after this step, and
 * it is identical to the model snapshot in this folder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Worker.Service.Console;

namespace Velrirex.Robot.Service.Worker.Service.Console.ContextMigrations
{
    /// <summary>
    /// DbContext ties the migration to ConsoleCommunicationContext. The Migration id sets its place
    /// among that context's migrations, and it is what the history table records once the migration
    /// is applied.
    /// </summary>
    [DbContext(typeof(ConsoleCommunicationContext))]
    [Migration("20220601072410_addThirdLogin")]
    public class addThirdLogin : Migration
    {
        /// <summary>
        /// nullable false with defaultValue false gives existing rows false instead of failing the
        /// not-null constraint.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<bool>(
                name: "IsThirdLogin",
                table: "ConsoleUsers",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Reverses Up by dropping the column; any stored IsThirdLogin values are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "IsThirdLogin",
                table: "ConsoleUsers");
        }
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.ConsoleUser", b =>
                {
                    // Key properties are marked as generated on add in all three entities, as in
                    // the snapshot.
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Account");

                    b.Property<System.DateTime>("AcquireTime");

                    b.Property<string>("ApiUrl");

                    b.Property<string>("AuthenticationUrl");

                    b.Property<string>("AvatarUrl");

                    b.Property<string>("Email");

                    // The property created by Up; its bool type and non-null mapping match the
                    // AddColumn call.
                    b.Property<bool>("IsThirdLogin");

                    b.Property<string>("Password");

                    b.Property<string>("PhoneNumber");

                    b.Property<string>("Properties");

                    b.Property<string>("RefreshToken");

                    b.Property<string>("Token");

                    b.Property<int>("TokenExpireIn");

                    b.Property<string>("UserId");

                    b.Property<string>("UserName");

                    b.HasKey("Id");

                    b.ToTable("ConsoleUsers");
                });

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.HistoryConsoleUser", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Account");

                    b.Property<string>("ApiUrl");

                    b.Property<string>("AuthenticationUrl");

                    b.Property<System.DateTime>("LoginTime");

                    b.Property<string>("Password");

                    b.Property<string>("Properties");

                    b.Property<string>("UserId");

                    b.HasKey("Id");

                    b.ToTable("HistoryConsoleUsers");
                });

            modelBuilder.Entity("Velrirex.Robot.Service.Worker.Service.Console.ConsoleRequestRecord", b =>
                {
                    // ConsoleRequestRecords keeps its Guid key and its single nullable date
                    // column, LastRetryTime.
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ConsoleRobotSku");

                    b.Property<int>("ConsoleVersion");

                    b.Property<System.DateTime?>("LastRetryTime");

                    b.Property<string>("RequestJson");

                    b.Property<int>("RetryApi");

                    b.Property<int>("RetryCount");

                    b.Property<string>("RobotId");

                    b.HasKey("Id");

                    b.ToTable("ConsoleRequestRecords");
                });
#pragma warning restore 612, 618
        }
    }
}
