/*
 * Migration whose Up adds a string PostID column to Dermatology, and whose Down drops that column
 * again.
 */
namespace FormPlugin_Dermatology.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PostID : DbMigration
    {
        public override void Up()
        {
            AddColumn("Dermatology", "PostID", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("Dermatology", "PostID");
        }
    }
}
