/*
 * Entity Framework code-first migration that builds and removes the storage for Dermatology
 * records. Up creates the dbo.Dermatology table, and Down drops it. The partial class counterpart
 * implements IMigrationMetadata, supplying the migration Id and the Target model read from the
 * class's resources, so the migrations runner can order and track this step.
 */
namespace FormPlugin_Dermatology.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        /// <summary>
        /// Applied when migrating forward. It creates a single table and no indexes or foreign
        /// keys, so VisitID is stored as a plain integer with no relation enforced at the database
        /// level.
        /// </summary>
        public override void Up()
        {
            // DermatologyID is an identity column, so the database assigns its values on insert.
            // Every other column is declared nullable:false, the strings included, so each insert
            // must supply a value for all of them. An empty string is accepted, but a null fails
            // the NOT NULL constraint.
            CreateTable(
                "dbo.Dermatology",
                c => new
                    {
                        DermatologyID = c.Int(nullable: false, identity: true),
                        VisitID = c.Int(nullable: false),
                        mole = c.String(nullable: false),
                        rashes = c.String(nullable: false),
                        others = c.String(nullable: false),
                        nodularLesion = c.String(nullable: false),
                        annularLesion = c.String(nullable: false),
                        plaqueLesion = c.String(nullable: false),
                        erythematousLesion = c.String(nullable: false),
                        Ha = c.String(nullable: false),
                        maculopapularRash = c.String(nullable: false),
                        scalingpatch = c.String(nullable: false),
                        alopecia = c.String(nullable: false),
                        iHirsutism = c.String(nullable: false),
                        heloma = c.String(nullable: false),
                        ulcer = c.String(nullable: false),
                        bullae = c.String(nullable: false),
                        vesicles = c.String(nullable: false),
                        papule = c.String(nullable: false),
                        verruca = c.String(nullable: false),
                        wheal = c.String(nullable: false),
                        notesOnMole = c.String(nullable: false),
                        notesOnRashes = c.String(nullable: false),
                        notesOnOthers = c.String(nullable: false),
                        ScalpHair = c.String(nullable: false),
                        earFace = c.String(nullable: false),
                        lipCheek = c.String(nullable: false),
                        nose = c.String(nullable: false),
                        palm = c.String(nullable: false),
                        hand = c.String(nullable: false),
                        wrist = c.String(nullable: false),
                        arm = c.String(nullable: false),
                        chest = c.String(nullable: false),
                        breast = c.String(nullable: false),
                        abdomen = c.String(nullable: false),
                        ribs = c.String(nullable: false),
                        nail = c.String(nullable: false),
                        thing = c.String(nullable: false),
                        scrotum = c.String(nullable: false),
                        novel = c.String(nullable: false),
                        anus = c.String(nullable: false),
                        waist = c.String(nullable: false),
                        hip = c.String(nullable: false),
                        thigh = c.String(nullable: false),
                        knee = c.String(nullable: false),
                        lower_leg = c.String(nullable: false),
                        Foot = c.String(nullable: false),
                    })
                .PrimaryKey(t => t.DermatologyID);
            
        }
        
        /// <summary>
        /// Reverses Up when migrating back below this migration, and must stay its exact inverse.
        /// </summary>
        public override void Down()
        {
            // Dropping the table discards every stored Dermatology row along with the schema.
            DropTable("dbo.Dermatology");
        }
    }
}
